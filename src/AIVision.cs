using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Perception of an AI: finds the closest active target of the chosen side within viewDistance
/// that is in line of sight from the eye. For awareTimeAfterDamage seconds after being hit, targets
/// out of sight are known too.
/// </summary>
public class AIVision : MonoBehaviour
{
	public AITargetsEnum targets = AITargetsEnum.PLAYER;
	public Transform eyeLocation;
	public float viewDistance = 40f;
	public LayerMask sightBlockers;
	public float awareTimeAfterDamage = 5f;

	[HideInInspector]
	public float timeSinceDamaged = Mathf.Infinity;

	void Awake()
	{
		if (eyeLocation == null) eyeLocation = transform;
	}

	void Update()
	{
		timeSinceDamaged += Time.deltaTime;
	}

	public PotentialTarget GetClosestActiveTarget()
	{
		AITargetManager manager = AITargetManager.instance;
		if (!enabled || manager == null) return null;

		Vector3 eye = eyeLocation.position;
		bool aware = timeSinceDamaged <= awareTimeAfterDamage;
		PotentialTarget best = null;
		float bestDist = viewDistance;
		List<AITarget> all = manager.targets;
		for (int i = 0; i < all.Count; i++)
		{
			AITarget t = all[i];
			if (!AITargetManager.Matches(t, targets)) continue;
			Vector3 dir = t.targetTransform.position - eye;
			float dist = dir.magnitude;
			if (dist > bestDist) continue;
			bool visible = CanSee(t, eye, dir, dist);
			if (!visible && !aware) continue;
			best = new PotentialTarget(t, visible, dir);
			bestDist = dist;
		}
		return best;
	}

	/// <summary>
	/// Line of sight: nothing on the blocking layers between the eye and the aim point, other than
	/// the target's own colliders.
	/// </summary>
	bool CanSee(AITarget t, Vector3 eye, Vector3 dir, float dist)
	{
		RaycastHit hit;
		if (dist <= 0f || !Physics.Raycast(eye, dir / dist, out hit, dist, sightBlockers)) return true;
		return System.Array.IndexOf(t.colliders, hit.collider) >= 0;
	}
}
