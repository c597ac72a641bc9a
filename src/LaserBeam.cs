/*
 * Draws a two-point line from this transform along its forward axis, ending at the first terrain
 * hit within maxLength or at full length, and shows a marker object at the hit.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LaserBeam : MonoBehaviour 
{
	public GameObject laserHitObject;
	public float noise = 1f;
	public float maxLength = 50f;
	public Color color = Color.red;
	public LayerMask collisionMask;

	private TerrainManager terrain;
	private TotalRayCastHit ray_hit;
	private Vector2 uv_offset;
	private LineRenderer lineRenderer;
	private Transform myTransform;

	void Start()
	{
		terrain = TerrainManager.instance;
		lineRenderer = GetComponent<LineRenderer>();
		lineRenderer.SetColors(color, color);

		myTransform = transform;
	}

	/// <summary>
	/// LateUpdate runs after every Update, so the beam uses this frame's final transform.
	/// </summary>
	void LateUpdate()
	{
		Vector3 endPos;
		if(terrain.TotalRayCast(myTransform.position, myTransform.forward, maxLength, out ray_hit, collisionMask))
		{
			endPos = ray_hit.point;
			laserHitObject.transform.position = endPos;
			laserHitObject.SetActive(true);
		}
		else
		{
			endPos = myTransform.position + myTransform.forward * maxLength;
			laserHitObject.SetActive(false);
		}

		lineRenderer.SetPosition(0, myTransform.position);
		lineRenderer.SetPosition(1, endPos);
	}
}
