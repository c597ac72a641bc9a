/*
 * Drives one bolt. It springs toward a goal point, idles at its formation slot while picking the
 * closest active target, and when BoltAI tells it to attack it chases that target until it is
 * within one unit, then dies and goes back to the pool. Each frame Update runs either the idle
 * step or the attack step to set voxelMovement.target, and then UpdateAlive springs the bolt
 * toward pathTransform's position. Two looping sounds are swapped between the idle and attack
 * states. ResetPoolState restores the visuals and clears the death flags so the object can be
 * reused.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Controls each individual Bolt. 
/// </summary>
public class BoltProjectile : MonoBehaviour, IProjectile {

    [Header("Connected Components")]
    public GameObject deathEffect;
    public AIVision vision;
    public AITarget thisTarget;
    public GameObject block;

    [Header("Attack Path")]
    public VoxelMovement voxelMovement;
    public Transform pathTransform;

    [Header("Audio")]
    public AudioClip hitClip;
    public AudioClip[] randClips;
    private AudioSource source;
    private float timeTillRandClip;
    public AudioClip attackLoopClip;
    private AudioLoopFader attackLoopSource;
    public AudioClip idleLoopClip;
    private AudioLoopFader idleLoopSource;

    [HideInInspector]
    public BoltAI boltAI;
    [HideInInspector]
    public Transform homeTransform;
    [HideInInspector]
    public PotentialTarget currentTarget;
    [HideInInspector]
    public bool canAttack;
    [HideInInspector]
    public bool attacking = false;

    /// <summary>
    /// The pull vector is clamped to 3 units and then scaled by springSpeed, so the force added per
    /// frame is at most 6. Damping then shrinks the velocity by 20% each frame.
    /// </summary>
    private float MAX_SPRING_LEN = 3;
    private float springSpeed = 2.0f;
    private float damping = 0.8f;

    private bool dead;
    private Vector3 goal;
    private Vector3 velocity;
    private Vector3 force;

    private float hitVol = 1.0f;

    void Awake() {
        source = SoundUtils.AddAudioSource(gameObject, true);
        attackLoopSource = SoundUtils.AddLoopFader(gameObject, attackLoopClip, true, 0.5f, 0.25f);
        attackLoopSource.loopingSource.maxDistance = 70;
        attackLoopSource.loopingSource.volume = 0.8f;
        idleLoopSource = SoundUtils.AddLoopFader(gameObject, idleLoopClip, true, 0.5f, 0.25f);
        idleLoopSource.loopingSource.maxDistance = 15;
        idleLoopSource.loopingSource.volume = 0.1f;
    }

    void Update() {
        if (!dead) {
            if (attacking) {
                UpdateAttacking();
            }
            else {
                UpdateIdle();
            }
            UpdateAlive();
        }
    }

    public void UpdateAlive() {
        //Calculate spring physics. The attack path walks targets around
        goal = pathTransform.position;
        // Example: with the goal 10 units away and the bolt at rest, the clamp gives 3, times 2
        // gives 6, and after damping the velocity is 4.8. Damping is applied per frame rather than
        // per second.
        force = Vector3.ClampMagnitude(goal - transform.position, MAX_SPRING_LEN) * springSpeed;
        velocity += force;
        velocity *= damping;
        transform.position += velocity * Time.deltaTime;
        //The petite bump animation after recovering from attacks
        float s = block.transform.localScale.x;
        // The scale eases toward 3 at 5 units per second. ResetPoolState sets it to 1, so a reused
        // bolt grows back to full size in 0.4 seconds.
        s = Mathf.MoveTowards(s, 3.0f, Time.deltaTime * 5.0f);
        block.transform.localScale = new Vector3(s, s, s);
        //Play a sound every so often
        timeTillRandClip -= Time.deltaTime;
        // Each sound uses a pitch from 0.4 to 3 and a volume from 0.2 to 0.6, and the next one is
        // scheduled 4 to 10 seconds later.
        if (timeTillRandClip <= 0) {
            source.pitch = Random.Range(0.4f, 3.0f);
            source.PlayOneShot(randClips[Random.Range(0, randClips.Length)], Random.Range(0.2f, 0.6f));
            timeTillRandClip = Random.Range(4.0f, 10.0f);
        }
    }

    public void UpdateIdle() {
        voxelMovement.target = homeTransform.position;
        // Refreshed on every idle frame, so BoltAI.Attack sees the latest closest target; the
        // value may be null.
        currentTarget = vision.GetClosestActiveTarget();
    }

    public void UpdateAttacking() {
        //Cancel the attack if our target dissapears
        if (currentTarget == null || !currentTarget.target.targetActive) {
            CancelAttack();
            return;
        }
        voxelMovement.target = currentTarget.target.targetTransform.position;
        //Collide with the target to die, dealing damage
        if ((voxelMovement.target - transform.position).magnitude < 1.0f) {
            OnDie();
        }
    }

    public void OnDie() {
        StartCoroutine(Dead());
    }

    IEnumerator Dead() {
        // Removing the bolt first frees its slot and drops it from GetNumBolts, so BoltSpell can
        // charge a replacement at once.
        boltAI.RemoveBolt(this);
        dead = true;
        // Clears this bolt's own target flag, the same flag UpdateAttacking checks on the targets
        // it chases.
        thisTarget.targetActive = false;
        source.PlayOneShot(hitClip, hitVol);
        deathEffect.SetActive(true);
        block.SetActive(false);
        attackLoopSource.play = false;
        // The 5-second wait lets the hit sound and death effect play out; it is the parent object,
        // not this one, that goes back to the pool.
        yield return new WaitForSeconds(5.0f);
        ObjectPool.instance.AddObjectToPool(PooledType.BOLT, transform.parent.gameObject);
    }

    public void ResetPoolState() {
        deathEffect.SetActive(false);
        block.SetActive(true);
        block.transform.localScale = Vector3.one;
        thisTarget.targetActive = true;
        attacking = false;
        canAttack = false;
        dead = false;
    }

    public void Fire(Vector3 origin, Vector3 targetPos, Transform target, Vector3 inSpread, bool autoTrajectory) {
        transform.position = origin;
        // Only the direction toward targetPos is used here, with a small starting speed of 0.1
        // units per second.
        velocity = (targetPos - origin).normalized * 0.1f;
        // Moving the path anchor to the origin stops the spring from pulling the bolt back toward
        // its previous position.
        pathTransform.position = origin;
        idleLoopSource.play = true;
    }

    //Start and stop attacks from BoltAI
    public void CancelAttack() {
        attackLoopSource.play = false;
        idleLoopSource.play = true;
        // With attacking cleared, the next Update runs the idle step, which sends the bolt back to
        // its slot.
        attacking = false;
    }

    public void Attack() {
        attackLoopSource.play = true;
        idleLoopSource.play = false;
        attacking = true;
    }

}
