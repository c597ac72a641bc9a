using UnityEngine;

/// <summary>
/// Spins its transform about a local axis at speed degrees per second.
/// </summary>
public class ProceduralAnim : MonoBehaviour
{
	public Vector3 axis = Vector3.up;
	public float speed = 45f;

	void Update()
	{
		transform.localRotation = transform.localRotation * Quaternion.AngleAxis(speed * Time.unscaledDeltaTime, axis);
	}
}
