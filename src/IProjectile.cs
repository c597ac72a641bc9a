/*
 * Declares a single Fire call that launches a projectile from an origin toward a target.
 */
using UnityEngine;

internal interface IProjectile {
	void Fire(Vector3 origin, Vector3 target, Transform targetObj, Vector3 spread, bool autoTrajectory);
}
