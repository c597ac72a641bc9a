using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registry of the AITargets in the scene, for vision and auto aim.
/// </summary>
public class AITargetManager : MonoBehaviour
{
	public static AITargetManager instance;

	[HideInInspector]
	public List<AITarget> targets = new List<AITarget>();

	void Awake()
	{
		instance = this;
	}

	public void AddTarget(AITarget t)
	{
		if (!targets.Contains(t)) targets.Add(t);
	}

	public void RemoveTarget(AITarget t)
	{
		targets.Remove(t);
	}

	/// <summary>
	/// True when the target is live, active and on a side that side asks for.
	/// </summary>
	public static bool Matches(AITarget t, AITargetsEnum side)
	{
		if (t == null || !t.targetActive) return false;
		return side == AITargetsEnum.ALL || (side == AITargetsEnum.PLAYER) == (t.targetType == TargetType.PLAYER);
	}

	/// <summary>
	/// Fills the list (cleared first) with the matching targets whose aim point is within dist.
	/// </summary>
	public void GetTargetsNearPosition(AITargetsEnum side, Vector3 pos, float dist, ref List<AITarget> result)
	{
		result.Clear();
		float distSq = dist * dist;
		for (int i = 0; i < targets.Count; i++)
		{
			AITarget t = targets[i];
			if (Matches(t, side) && (t.targetTransform.position - pos).sqrMagnitude <= distSq)
				result.Add(t);
		}
	}
}
