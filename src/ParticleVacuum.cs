/*
 * Each frame, pulls this system's live particles toward the attractor by adding velocity along
 * their offset to it. Particles that come close are expired. The particle buffer is sized to
 * maxParticles in Start and reused.
 */
using UnityEngine;
 
public class ParticleVacuum : MonoBehaviour
{
	public ParticleSystem system;
	public Transform attractor;

	public ParticleSystem.Particle[] particles;
  
	public float attraction = 5f;
	public float killDistance = .2f;
    
	void Start()
	{
		if(system == null) system = GetComponent<ParticleSystem>();
		if(particles == null || particles.Length < system.maxParticles)
			particles = new ParticleSystem.Particle[system.maxParticles];

		if (system == null)
		{
			throw new UnityException("ParticleVacuum: missing particle system. ");
		}
	}
    
	void Update()
	{
		int num = system.GetParticles(particles);
		
		// Brought into this transform's local space so it can be compared with particle positions.
		Vector3 attractorPos = transform.InverseTransformPoint( attractor.position );
		float t = Time.deltaTime * attraction;
		
		for (int i = 0; i < particles.GetUpperBound(0); i++)
		{
			Vector3 attraction = attractorPos - particles[i].position;
			particles[i].velocity += attraction * t;
			
			// A squared distance under 0.2 is about 0.45 units; a negative lifetime expires the
			// particle.
			if (attraction.sqrMagnitude < 0.2f)
			{
				particles[i].lifetime = -1f;
			}
		}

		system.SetParticles( particles, num );
	}
}
