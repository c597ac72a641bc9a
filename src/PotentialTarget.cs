using UnityEngine;

/// <summary>
/// A target as one AIVision sees it: whether it is in line of sight and where it lies from the eye.
/// </summary>
public class PotentialTarget
{
	public AITarget target;
	public bool isVisible;
	public Vector3 direction;

	public PotentialTarget(AITarget t, bool visible, Vector3 dir)
	{
		target = t;
		isVisible = visible;
		direction = dir;
	}
}
