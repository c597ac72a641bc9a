using UnityEngine;

// Buoyant object that seeks to be right-side up
public class ShipGyro : MonoBehaviour {

	[HeaderAttribute("Rotation Stabilization")]
	public bool flying = false;
	private Rigidbody body;
	private float stability;
	private float speed;
	private float gyroStability = 6f;
	private float gyroSpeed = 8f;
	private Vector3 rand_hover_force;
	private Vector3 rand_torque_force;
	private Vector3 hover_force;

	[HeaderAttribute("Sea Floor")]
	public float minAltitude = 11f;
	
	void Start () {
		body = GetComponent<Rigidbody>();
		hover_force = new Vector3(0, 150, 0);
	}
	
	void Update () {
		// stability brings the gyro to upright position
		if (!flying) {
			stability = 10f;
			speed = 10f;
		}
		else {
			stability = gyroStability;
			speed = gyroSpeed;
		}

		// random buoyancy force
		float rand = Mathf.PerlinNoise(Time.timeSinceLevelLoad * 0.5f, 0) * 2 - 1;
		float rand_hover = Mathf.Sin(Time.timeSinceLevelLoad * 2.5f) * 5f;
		rand_torque_force.Set(rand * 10.1f, 0, rand * 10.1f); // Affects torque when not moving
		rand_hover_force.Set(0, rand_hover, 0); // Affects buoyant force at minaltitude
	}

	void FixedUpdate () {
		// Angle between the normal and our vector
		float angle = base.GetComponent<Rigidbody>().angularVelocity.magnitude * 57.29578f * stability / speed;

		// Axis we need to rotate around
		Vector3 axis = Quaternion.AngleAxis(angle, base.GetComponent<Rigidbody>().angularVelocity) * transform.up;
		
		// Vector from actual position of our ship to the position where it should be (perpendicular to ocean floor)
		Vector3 torqueVector = Vector3.Cross(axis, Vector3.up);
		
		// Apply force to ship to get it back in a position where it should be
		Vector3 finalVector = (torqueVector * speed * speed) + rand_torque_force;
		body.AddTorque(finalVector);

		// Hover force
		if (transform.position.y <= minAltitude) {
			body.AddForce(hover_force+rand_hover_force); 
		}
	}
}
