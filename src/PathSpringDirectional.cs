using UnityEngine;

/// <summary>
/// A PathSpring that also reports its motion in its own frame, for walk blend trees.
/// </summary>
public class PathSpringDirectional : PathSpring
{
	/// <summary>
	/// The spring's velocity in local space (z forward, x sideways), at most length 1.
	/// </summary>
	public Vector3 GetFacingVectorRelativeToForward()
	{
		Vector3 local = new Vector3(Vector3.Dot(velocity, transform.right), Vector3.Dot(velocity, transform.up), Vector3.Dot(velocity, transform.forward));
		return Vector3.ClampMagnitude(local, 1f);
	}
}
