/*
 * Spins this object about its own Y axis by mprSpeed degrees per second.
 */
using UnityEngine;

public class RotateParticles : MonoBehaviour
{
	public float mprSpeed = 1.75f;
	
	void Update ()
	{
		transform.Rotate(0f, Time.deltaTime * mprSpeed, 0f);
	}
}
