using UnityEngine;

/// <summary>
/// Turns this object toward target, or toward altTarget when target is null, while lookAt is set,
/// and back to its starting pose otherwise.
/// </summary>
public class SmoothLookAt : MonoBehaviour
{
	public Transform target;
	public Vector3 altTarget;
	public bool lookAt = false;
	public bool limitAngle = true;
	public float angleLimit = 75.0f;
	public float lookSpeed = 100.0f;
	private float lookAmount = 0f;
	private float tgtLookAmount = 0f;
	private Vector3 aim;
	private Quaternion lookRot;
	private Quaternion tgtRot;
	private Transform reference;

	void Start ()
	{
		lookAmount = lookAt ? 1.0f : 0.0f;//set up current amount to final amount, if on start

		//record starting orientation and copy it to a new object
		GameObject go = new GameObject("look_at_ref");
		reference = go.transform;
		// A sibling with the same local pose keeps the rest orientation moving with the parent, so
		// the return pose stays correct after the parent turns.
		reference.parent = transform.parent;//set reference to be sibling of this object
		reference.localPosition = transform.localPosition;
		reference.localRotation = transform.localRotation;
	}

	/// <summary>
	/// RotateTowards caps turning at lookSpeed degrees per second; at 100 and 60 fps that is about
	/// 1.67 degrees per frame.
	/// </summary>
	void Update ()
	{
		tgtLookAmount = (lookAt ? 1.0f : 0.0f);
		lookAmount = Mathf.MoveTowards (lookAmount, tgtLookAmount, Time.deltaTime * lookSpeed);

		if (lookAt)
		{
			if (target == null)
			{
				aim = altTarget - transform.position;
			}
			else
			{
				aim = target.position - transform.position;
			}
			if (limitAngle)
			{
				// The limit is measured from the rest orientation, not the current one.
				aim = ClampVector (aim, reference.forward, angleLimit);
			}
		}

		//target is either the lookAt direction or the reference orientation
		tgtRot = lookAt ? Quaternion.LookRotation (aim, Vector3.up) : reference.rotation;

		//interp from current orientation to the reference or lookAt, by distance and speed
		transform.rotation = Quaternion.RotateTowards (transform.rotation, tgtRot, Time.deltaTime * lookSpeed);
	}

	Vector3 ClampVector (Vector3 vector, Vector3 center, float maxAngle)
	{
		float _angle = Vector3.Angle (center, vector);

		// Directions already within maxAngle are returned unchanged, keeping their length.
		if (_angle <= maxAngle)
			return vector;

		vector.Normalize ();
		center.Normalize ();

		Vector3 _axis = (vector - center) / _angle; //Rotation axis

		return (_axis * maxAngle) + center;
	}
}
