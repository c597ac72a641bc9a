/*
 * Forwards its two parameterless methods to a projectile UnityEvent and AIAudio footsteps.
 */
using UnityEngine;
using UnityEngine.Events;

public class AIEvents : MonoBehaviour 
{
	public AIAudio aiAudio;

	public UnityEvent triggerProjectile;

	void TriggerProjectile()
	{
		triggerProjectile.Invoke();
	}

	void PlayFootstep()
	{
		aiAudio.PlayFootstep();
	}
}
