/*
 * Computes launch velocities that land on a target under constant gravity. Horizontal speed is
 * distance over flight time, and vertical speed solves rise = vy·t − ½·g·t². The first overload is
 * given the time and uses the magnitude of Physics.gravity; the second derives the time from
 * horizontal distance and speed.
 */
using UnityEngine;

public static class TrajectoryCalculator {
	

	public static Vector3 CalcLaunchVelocity(Vector3 origin, Vector3 target, float timeToTarget){

		Vector3 toTarget = target - origin;
		Vector3 horzTarget = toTarget;
		horzTarget.y = 0f;
		
		float verticalOffsetDistance = toTarget.y;
		float horizontalOffsetDistance = horzTarget.magnitude;
		// Example: 10 units up over 2 s with g 9.81 gives 5 + 9.81 = 14.81.
		float velY = verticalOffsetDistance / timeToTarget + 0.5f * Physics.gravity.magnitude * timeToTarget;
		float velH = horizontalOffsetDistance / timeToTarget;
		
		Vector3 velocity = horzTarget.normalized;
		velocity *= velH;
		velocity.y = velY;
		
		return velocity;
	}

	public static Vector3 CalcLaunchVelocity(Vector3 origin, Vector3 target, float gravity, float speed){
		Vector3 toTarget = target - origin;
		Vector3 horzTarget = toTarget;
		horzTarget.y = 0f;
		
		float verticalOffsetDistance = toTarget.y;
		float horizontalOffsetDistance = horzTarget.magnitude;
		float flightTime = horizontalOffsetDistance / speed;

		float velY = verticalOffsetDistance / flightTime + 0.5f * gravity * flightTime;
		float velH = horizontalOffsetDistance / flightTime;
		
		Vector3 velocity = horzTarget.normalized;
		velocity *= velH;
		velocity.y = velY;
		
		return velocity;
	}

}
