/*
 * Projectile that flies straight, can weave in a spiral around its flight line, and can turn
 * toward a target. Fire points it at targetPos plus spread and picks random spiral settings. Each
 * FixedUpdate casts a ray ahead, applies the homing turn, and then moves along the spiral or
 * straight forward. Once it comes within homingDistOverride of the target, the spiral is switched
 * off until the next Fire.
 */
using UnityEngine;

/// <summary>
/// Projectile that travels in a straight line from its origin.
/// </summary>
public class LineProjectile : MonoBehaviour, IProjectile {

    [Header("Basic Settings")]
    public BaseProjectile baseProjectile;
    public float speed = 20;

    [Header("Spiral Behavior")]
    public bool spiralPath = true;
    public float homingDistOverride = 10f;
    public float minFrequency = 10f;
    public float maxFrequency = 20f;
    public float minMagnitudeSpeed = 1f;
    public float maxMagnitudeSpeed = 2f;
    public float maxMagnitude = 4f;

    [Header("Homing Behavior")]
    public bool homeOnTarget = true;
    public float maxHomingDelta = 100f;

    /// <summary>
    /// Once set, this stays on for the rest of the flight; only Fire clears it.
    /// </summary>
    private bool overrideSpiral;
    private float frequency;
    private float increaseMagSpeed;
    private float magnitude;
    private Vector3 upAxis;
    private Vector3 sideAxis;
    private Vector3 spiralAxisPos;

    [HideInInspector]
    public Transform targetObj;
    
    [Header("Override HitMask (uses layer mask default)")]
    public bool useOverrideMask;
    public LayerMask overrideHitMask;
    public Collider colliderToIgnore;
    private int hitMask;
    private TotalRayCastHit hit;
    private TerrainManager terrain;

    void Awake() {
        terrain = TerrainManager.instance;
        if (useOverrideMask) {
            hitMask = (int)overrideHitMask;
        }
        else {
            hitMask = 0;
            for (int i = 0; i < 32; i++) {
                if (!Physics.GetIgnoreLayerCollision(gameObject.layer, i)) {
                    hitMask |= 1 << i;
                }
            }
        }
    }

    void FixedUpdate() {
        if (baseProjectile.impacted) {
            return;
        }
        if (!baseProjectile.fired) {
            return;
        }
        if (terrain.TotalRayCast(transform.position, transform.forward, (speed * Time.fixedDeltaTime), out hit, hitMask)) {
            if (!hit.touchedPhysx || hit.physxHit.collider != colliderToIgnore) {
                baseProjectile.Impact(hit.point, hit.normal, false, null);
                return;
            }
        }

        //Turn toward our target
        if (homeOnTarget && targetObj != null) {
            //Turning only happens while the target is still ahead of us
            Vector3 targetPointing = targetObj.position - transform.position;
            // A positive dot product means the target is within 90 degrees of forward; once the
            // target is behind, the projectile stops turning and flies on. Example: 100 degrees
            // per second at a 0.02 s step allows 2 degrees per step.
            if (Vector3.Dot(targetPointing.normalized, transform.forward) > 0.0f) {
                Quaternion targetRot = Quaternion.LookRotation(targetPointing);
                float maxDelta = maxHomingDelta * Time.fixedDeltaTime;
                transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, maxDelta);
            }
            //Override the spiral path if we are closes to target
            if (spiralPath && targetPointing.magnitude < homingDistOverride) {
                overrideSpiral = true;
            }
        }
        //Update spiral position or just fire forward
        if (spiralPath && !overrideSpiral) {
            // The radius grows at increaseMagSpeed per second up to maxMagnitude; for example, 1.5
            // per second reaches 4 in about 2.7 seconds.
            magnitude += increaseMagSpeed * Time.fixedDeltaTime;
            magnitude = Mathf.Min(magnitude, maxMagnitude);
            // spiralAxisPos is the undisturbed centre line. It advances along forward, which
            // homing may turn, so the centre line can bend.
            spiralAxisPos += transform.forward * Time.fixedDeltaTime * speed;
            transform.position = spiralAxisPos;
            // The phase uses Time.time, so it depends on absolute time rather than time since
            // firing. The up and side axes stay fixed from Fire and do not turn with homing.
            transform.position += upAxis * Mathf.Sin(Time.time * frequency) * magnitude;
            transform.position += sideAxis * Mathf.Cos(Time.time * frequency) * magnitude;
        }
        else {
            // The straight branch starts from the current offset position, so the last spiral
            // offset is kept when the spiral switches off.
            transform.position = transform.position + transform.forward * speed * Time.fixedDeltaTime;
        }
    }

    public void Fire(Vector3 origin, Vector3 targetPos, Transform target, Vector3 inSpread, bool autoTrajectory) {
        baseProjectile.Fire(origin, targetPos, target, inSpread, autoTrajectory);
        transform.position = origin;
        // Spread is added to the unit direction and the sum renormalized; a perpendicular spread
        // of length 0.1 tilts the shot by about 5.7 degrees.
        Vector3 reSpread = ((targetPos - origin).normalized + inSpread).normalized;
        transform.rotation = Quaternion.LookRotation(reSpread);

        if (spiralPath) {
            spiralAxisPos = origin;
            upAxis = transform.up;
            // The integer range gives 0 to 99, and values above 50 choose +right, which is 49 of
            // the 100 outcomes; this decides which way the spiral turns.
            sideAxis = Random.Range(0, 100) > 50 ? transform.right : transform.right * -1f;
            magnitude = 0f;
            overrideSpiral = false;
            frequency = Random.Range(minFrequency, maxFrequency);
            increaseMagSpeed = Random.Range(minMagnitudeSpeed, maxMagnitudeSpeed);
        }

        targetObj = target;
    }

    public void ResetPoolState() {
        // Spiral state is not cleared here because Fire sets it again.
        colliderToIgnore = null;
    }

}
