using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Boids steering of the actor transforms around this transform: each actor is pulled toward the
/// flock's centre, kept apart from its neighbours and matched to the flock's average heading.
/// </summary>
public class Flock : MonoBehaviour
{
	public float maxSpeed = 8f;
	public float maxForce = 30f;
	public float cohesion = 4f;
	public float separationDistance = 1f;
	public float separation = 20f;
	public float alignment = 1f;
	public float wander = 5f;

	[HideInInspector]
	public List<Transform> actors = new List<Transform>();
	List<Vector3> velocities = new List<Vector3>();

	public void AddActor(Transform actor)
	{
		if (actors.Contains(actor)) return;
		actors.Add(actor);
		velocities.Add(Vector3.zero);
	}

	public void RemoveActor(Transform actor)
	{
		int i = actors.IndexOf(actor);
		if (i < 0) return;
		actors.RemoveAt(i);
		velocities.RemoveAt(i);
	}

	/// <summary>
	/// Scatters the actors at rest within radius of the flock's centre.
	/// </summary>
	public void InitializeActorPositions(float radius)
	{
		for (int i = 0; i < actors.Count; i++)
		{
			actors[i].position = transform.position + Random.insideUnitSphere * radius;
			velocities[i] = Vector3.zero;
		}
	}

	void Update()
	{
		for (int i = actors.Count - 1; i >= 0; i--)
			if (actors[i] == null)
			{
				actors.RemoveAt(i);
				velocities.RemoveAt(i);
			}
		if (actors.Count == 0) return;

		float dt = Time.deltaTime;
		Vector3 center = transform.position;
		Vector3 heading = Vector3.zero;
		for (int i = 0; i < velocities.Count; i++) heading += velocities[i];
		heading /= velocities.Count;

		for (int i = 0; i < actors.Count; i++)
		{
			Vector3 pos = actors[i].position;
			Vector3 steer = (center - pos) * cohesion + (heading - velocities[i]) * alignment + Random.insideUnitSphere * wander;
			for (int j = 0; j < actors.Count; j++)
			{
				Vector3 away = pos - actors[j].position;
				float d = away.magnitude;
				if (j != i && d > 0f && d < separationDistance)
					steer += away / d * (separation * (1f - d / separationDistance));
			}
			Vector3 v = Vector3.ClampMagnitude(velocities[i] + Vector3.ClampMagnitude(steer, maxForce) * dt, maxSpeed);
			velocities[i] = v;
			actors[i].position = pos + v * dt;
			if (v.sqrMagnitude > 0.01f) actors[i].rotation = Quaternion.LookRotation(v);
		}
	}
}
