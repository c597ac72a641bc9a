/*
 * Moves this object in a circle of the given radius around the world origin at a fixed height,
 * turning it to face the centre.
 */
using UnityEngine;

public class TurntableAnim : MonoBehaviour {

	public GameObject target;
	public float speed = 0.1f;
	public float radius = 95f;
	
	float angle;
	float height = 17;
	
	void Start () {
		// Replaces the default of 17 with the starting height.
		height = transform.position.y;
	}

	void Update () {
		// The angle is in radians, so a speed of 0.1 completes a lap in about 63 seconds.
		angle += Time.deltaTime * speed;
		Vector2 targetPosition = GetXYDirection(angle, radius);
		Vector3 p = new Vector3(targetPosition.x, height, targetPosition.y);
		transform.position = p;
		p.Normalize();
		// The negated, normalized position points back toward the origin.
		transform.rotation = Quaternion.LookRotation(-p);
	}
	
	Vector2 GetXYDirection(float radians, float magnitude) {
		
		return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians))*magnitude;
		
	}
	
}
