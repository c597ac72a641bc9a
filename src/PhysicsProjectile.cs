/*
 * Rigidbody-driven projectile. Without homing or a target, Fire launches it once with a velocity
 * change, which is ballistic when gravity is on and autoTrajectory is set. A homing projectile
 * with a target gets no launch force; FixedUpdate sets its velocity along forward every step and
 * turns it toward the target. Collisions call Impact unless explodeOnImpact is off. Impact freezes
 * the body, disables the collider and passes the hit to BaseProjectile.
 */
using UnityEngine;

/// <summary>
/// Projectile that acts as a rigidbody, collides with objects and the terrian.
/// </summary>
public class PhysicsProjectile : MonoBehaviour, IProjectile {

    public BaseProjectile baseProjectile;
    [HideInInspector]
    public Transform targetObj;

    private Collider thisCollider;
    private Rigidbody thisBody;
    private bool impacted;
    private bool fired;
    private Vector3 hitNormal;
    private Vector3 hitPoint;
    private Vector3 spread;
    private float waterLevel;

    [Header("Basic Settings")]
    public float speed = 20f;
    public bool explodeOnImpact = true;

    public bool homeOnTarget = true;
    public float homingTorque = 10f;

    void Awake() {
        thisCollider = GetComponent<Collider>();
        thisBody = GetComponent<Rigidbody>();
    }

    void FixedUpdate() {
        if (impacted) {
            return;
        }
        if (!fired) {
            return;
        }
        if (!homeOnTarget) {
            return;
        }
        if (targetObj == null) {
            return;
        }

        //Adjust forward velocity
        Vector3 targetVector = targetObj.position - transform.position;
        // Once the target is behind, steering stops and the last velocity is kept; the timeout
        // check below is skipped as well.
        if (Vector3.Dot(targetVector.normalized, transform.forward) < 0) {
            return;
        }
        // Velocity is overwritten every step, so while homing, gravity and collision changes do
        // not build up.
        thisBody.velocity = (transform.forward + spread).normalized * speed;

        //Adjust rotation to turn towards target
        float maxDelta = homingTorque * Time.fixedDeltaTime;
        Quaternion targetRot = Quaternion.LookRotation(targetVector);
        thisBody.MoveRotation(Quaternion.RotateTowards(transform.rotation, targetRot, maxDelta));

        // With explodeOnImpact off, the projectile impacts itself 0.1 seconds before
        // BaseProjectile's timeout, but only on the homing path above.
        if (!explodeOnImpact && (baseProjectile.timeSinceFired + 0.1 > baseProjectile.timeOutTime)) {
            Impact(transform.position, Vector3.up, null);
        }
    }

    public void ResetPoolState() {
        impacted = false;
        fired = false;
        targetObj = null;
        // The collider is re-enabled here because Impact disables it.
        thisCollider.enabled = true;
        thisBody.velocity = Vector3.zero;
        thisBody.angularVelocity = Vector3.zero;
    }

    public void Fire(Vector3 origin, Vector3 targetPos, Transform target, Vector3 inSpread, bool autoTrajectory) {
        spread = inSpread;
        Vector3 targetVelocity;
        if (autoTrajectory && thisBody.useGravity) {
            // Example: a target 40 units away at speed 20 gives a 2-second flight time for the
            // solver.
            float time = (origin - targetPos).magnitude / speed;
            targetVelocity = TrajectoryCalculator.CalcLaunchVelocity(origin, targetPos, time);
        }
        else {
            targetVelocity = (targetPos - origin).normalized * speed;
        }
        // The rotation faces the target; spread is not applied to it.
        transform.rotation = Quaternion.LookRotation((targetPos - origin).normalized);
        targetObj = target;
        gameObject.transform.position = origin;
        //use regular transform alteration for homing things
        if (!homeOnTarget || !targetObj) {
            GetComponent<Rigidbody>().AddForce(targetVelocity + spread, ForceMode.VelocityChange);
        }
        fired = true;
    }

    void Impact(Vector3 hitPoint, Vector3 hitNormal, Rigidbody wasHit) {
        thisBody.velocity = Vector3.zero;
        thisBody.angularVelocity = Vector3.zero;
        thisCollider.enabled = false;
        impacted = true;
        baseProjectile.Impact(hitPoint, hitNormal, false, wasHit);
    }

    void OnCollisionEnter(Collision collision) {
        if (!explodeOnImpact) {
            return;
        }
        // Only the first contact point is used, and the other collider's rigidbody, if any, is
        // passed on with it.
        hitNormal = collision.contacts[0].normal;
        hitPoint = collision.contacts[0].point;
        Impact(hitPoint, hitNormal, collision.collider.attachedRigidbody);
    }

}
