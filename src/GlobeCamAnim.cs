/*
 * Eases this object's transform between two marker transforms, blending position and rotation by
 * one smoothed 0-to-1 parameter. StartLevel runs startLocation to endLocation, LeaveLevel the
 * reverse, and Start begins the inbound run.
 */
using UnityEngine;
using System.Collections;

public class GlobeCamAnim : MonoBehaviour 
{
	public Transform startLocation;
	public Transform endLocation;

	private float pVel = 0.0f;
	private float param;
	private Transform start;
	private Transform target;

	// Use this for initialization
	void Start () {
		StartLevel();
	}

	public void StartLevel()
	{
		this.start = this.startLocation;
		this.target = this.endLocation;
		StartCoroutine(Zoom());
	}

	public void LeaveLevel()
	{
		this.start = this.endLocation;
		this.target = this.startLocation;
		StartCoroutine(Zoom());
	}

	IEnumerator Zoom()
	{ 
		transform.position = startLocation.position;
		transform.rotation = startLocation.rotation;

		float blendTime = 1.0f;
		float timeBlending = 0.0f;
		pVel = 0.0f;
		param = 0.0f;
		
		while(true){
			timeBlending += Time.deltaTime;
			// A smooth time of 1 second lets param approach 1 without quite reaching it, so the
			// loop stops after 5 seconds instead.
			param = Mathf.SmoothDamp(param, 1.0f, ref pVel, (blendTime) );
			
			transform.position = Vector3.Lerp(start.position, target.position, param);
			transform.rotation = Quaternion.Slerp(start.rotation, target.rotation, param);
			
			if (timeBlending >= 5.0f){
				yield break;
			}
			
			yield return null;
		}
	}
}
