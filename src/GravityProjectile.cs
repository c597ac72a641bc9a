/*
 * Ballistic projectile moved by hand in FixedUpdate. Fire solves a launch velocity toward the
 * target, clamped to the projectile's range, under a gravity of 13. Each physics step casts a ray
 * along the coming move through the terrain and physics world and impacts on a hit; otherwise it
 * applies gravity and moves. The fired and impacted flags are read from BaseProjectile.
 */
using UnityEngine;

/// <summary>
/// Projectile that has a constant gravity modifier applied.
/// </summary>
public class GravityProjectile : MonoBehaviour, IProjectile {

    [Header("Basic Settings")]
    public BaseProjectile baseProjectile;

    [Header("Override HitMask (uses layer mask default)")]
    public bool useOverrideMask;
    public LayerMask overrideHitMask;
    public Collider colliderToIgnore;
    private int hitMask;
    private TotalRayCastHit hit;
    private TerrainManager terrain;

    private Rigidbody body;
    private Vector3 velocity;
    private Vector3 gravityVec;
    public float speed = 20;
    private float gravity = 13;

    void Awake() {
        terrain = TerrainManager.instance;
        gravityVec.Set(0f, -gravity, 0f);
        if (useOverrideMask) {
            hitMask = (int)overrideHitMask;
        }
        else {
            hitMask = 0;
            // Without an override, the mask holds each of the 32 layers that this object's layer
            // is set to collide with in the physics settings.
            for (int i = 0; i < 32; i++) {
                if (!Physics.GetIgnoreLayerCollision(gameObject.layer, i)) {
                    hitMask |= 1 << i;
                }
            }
        }
    }

    void FixedUpdate () {
        if (baseProjectile.impacted) {
            return;
        }
        if (!baseProjectile.fired) {
            return;
        }
        // The ray is exactly as long as this step's move, so a surface is found before the
        // projectile would pass through it.
        if (terrain.TotalRayCast(transform.position, velocity.normalized, ((velocity.magnitude * Time.fixedDeltaTime)), out hit, hitMask)) {
            // A hit is skipped only when it is a physics hit on colliderToIgnore; in that case the
            // projectile keeps moving this step.
            if (!hit.touchedPhysx || hit.physxHit.collider != colliderToIgnore) {
                baseProjectile.Impact(hit.point, hit.normal, false, null);
                return;
            }
        }
        // Velocity is updated before position, so each move already includes this step's gravity.
        velocity = velocity + gravityVec * Time.fixedDeltaTime;
        transform.position = transform.position + velocity * Time.fixedDeltaTime;
    }

    public void Fire(Vector3 origin, Vector3 targetPos, Transform target, Vector3 inSpread, bool autoTrajectory) {
        baseProjectile.Fire(origin, targetPos, target, inSpread, autoTrajectory);
        transform.position = origin;
        // Example: with range 30 and a target 50 units away, the aim point becomes the point 30
        // units along the same line.
        Vector3 clampedTarget = origin + Vector3.ClampMagnitude(targetPos - origin, baseProjectile.range);
        velocity = TrajectoryCalculator.CalcLaunchVelocity(origin, clampedTarget, gravity, speed);
        // Spread is added after the trajectory is solved, so it moves the actual landing point.
        velocity += inSpread;
    }

    public void ResetPoolState() {
        colliderToIgnore = null;
    }

}
