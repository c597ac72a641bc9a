/*
 * Turns input into a force and torque each Update and applies them to the Rigidbody in
 * FixedUpdate, so physics steps use the latest input.
 */
using UnityEngine;

// Controls ship movement
public class ShipController : MonoBehaviour 
{
	InputControl input;
	private Rigidbody body;

	private float lift = 40f;
	private float strafe = 40f;
	private float forward = 40f;
	private float turn = 12f;
	private float pitch = 0.2f;
	private float bank = 0.2f;

	private Vector3 force;
	private Vector3 torque;

	void Start()
	{
		input = InputControl.instance;
		body = GetComponent<Rigidbody>();
	}
	
	void Update()
	{
		float shipLift        = input.lookY * lift;
		float shipTurn        = input.lookX * turn;
		float shipStrafe      = input.moveX * strafe;
		float shipForward     = input.moveY * forward;
		
		// Full forward input gives 40 force and 8 pitch torque about the flattened right axis;
		// strafing banks the opposite way about the flattened forward axis.
		float shipPitch       = shipForward * pitch;
		float shipBank        = shipStrafe * -bank;
		
		Vector3 localForward    = body.transform.localToWorldMatrix.GetColumn(2);
		// Flattening to the horizontal plane keeps forward and strafe thrust level however the
		// ship is tilted.
		localForward.y = 0;
		localForward.Normalize();
		Vector3 fwdVec          = localForward * shipForward;
		
		Vector3 localRight      = body.transform.localToWorldMatrix.GetColumn(0);
		localRight.y = 0;
		localRight.Normalize();
		Vector3 rightVec        = localRight * shipStrafe;
		
		Vector3 liftVec         = Vector3.up * shipLift;
		force = fwdVec + rightVec + liftVec;
		
		Vector3 rollTorque   = localForward * shipBank;
		Vector3 pitchTorque  = localRight * shipPitch;
		Vector3 turnTorque   = Vector3.up * shipTurn;
		torque = rollTorque + pitchTorque + turnTorque;
	}

	void FixedUpdate()
	{
		body.AddForce(force, ForceMode.Force);
		body.AddTorque(torque, ForceMode.Force); 
	}
}
