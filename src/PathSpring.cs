using UnityEngine;

/// <summary>
/// Springs this transform after the path point that VoxelMovement moves (pathTransform), easing
/// its rotation toward the point's, so bodies trail their path smoothly.
/// </summary>
public class PathSpring : MonoBehaviour
{
	public Transform pathTransform;
	public float maxSpringLength = 3f;
	public float springSpeed = 2f;
	public float damping = 0.8f;
	public float turnSpeed = 8f;

	protected Vector3 velocity;

	protected void Start()
	{
		if (pathTransform == null) pathTransform = GetComponent<VoxelMovement>().root;
	}

	protected void Update()
	{
		Vector3 force = Vector3.ClampMagnitude(pathTransform.position - transform.position, maxSpringLength) * springSpeed;
		velocity = (velocity + force) * damping;
		transform.position += velocity * Time.deltaTime;
		transform.rotation = Quaternion.Slerp(transform.rotation, pathTransform.rotation, Time.deltaTime * turnSpeed);
	}
}
