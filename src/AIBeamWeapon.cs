/*
 * Drives a beam's visible length each frame: after BeamOn it grows toward the generator's maximum
 * length, once its timer runs out it shrinks to zero, and a terrain raycast cuts it short where it
 * hits something.
 */
using UnityEngine;
using radium;

public class AIBeamWeapon : MonoBehaviour 
{
	public bool on;
	public BeamGenerator beam;
	public GameObject impact;
	public LayerMask hitMask;

	TerrainManager terrain;
	TotalRayCastHit hit;

	Transform beamTransform;

	float timeTillOff = 0f;
	float fullLength;
	float length;
	float hitLength;
	public float onSpeed = 1f;
	public float offSpeed = 1f;

	void Start()
	{
		terrain = TerrainManager.instance;
		beamTransform = beam.gameObject.transform;

		fullLength = beam.maxLength;
		beam.beamLength = 0f;
	}
	
	void Update()
	{
		timeTillOff -= Time.deltaTime;
		if(on && timeTillOff <= 0f)
		{
			on = false;
		}
		
		
		// Once off and fully retracted, the impact object is hidden and no raycast is made.
		if(!on && beam.beamLength <= 0f)
		{
			impact.SetActive(false);
			return;
		}
		
		length = Mathf.MoveTowards(length, on? fullLength : 0f, on? onSpeed : offSpeed);
		
		if(terrain.TotalRayCast(beamTransform.position, beamTransform.forward, length, out hit, hitMask))
		{
			hitLength = (beamTransform.position - hit.point).magnitude;
		}
		else
		{
			hitLength = length;
		}
		beam.beamLength = hitLength;
	}

	public void BeamOn(float time)
	{
		timeTillOff = time;

		on = true;
		impact.SetActive(true);
	}

	public void BeamOff()
	{
		// A zero timer lets the next Update switch the beam off and start retracting it.
		timeTillOff = 0f;
	}
}
