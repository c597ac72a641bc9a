// Stand-in for UnityEngine's Animator and state machine behaviours: the Animator holds the parameters
// the game sets (floats read back by GetFloat, triggers set until reset); no state machine runs.
using System.Collections.Generic;
namespace UnityEngine
{
    public struct AnimatorStateInfo { }
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? v : 0f;
        public void SetTrigger(string name) => parameters[name] = 1f;
        public void ResetTrigger(string name) => parameters.Remove(name);
    }
    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
