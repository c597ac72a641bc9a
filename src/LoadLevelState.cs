using UnityEngine;

/// <summary>
/// Simple load procedural level behaviour.
/// </summary>
public class LoadLevelState : StateMachineBehaviour
{

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Entering this animator state loads the level straight away, with no save step.
		Application.LoadLevel("procedural_level");
	}
}
