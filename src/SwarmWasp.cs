/*
 * One wasp in the swarm. It plays a random buzz clip every few seconds. On impact it stops its
 * projectile scripts and joins the swarm's flock as an actor. On death it plays a sound, leaves
 * the swarm, shows its death effect and returns to the pool two seconds later. ResetPoolState
 * turns the projectile scripts and the visuals back on for reuse.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One individual wasp used by SwarmAI. Controls its own I-Frames, death, and sounds.
/// </summary>
public class SwarmWasp : MonoBehaviour {

    public Transform wingJoint;
    public GameObject deathEffect;
    public SkinnedMeshRenderer mesh;

    [Header("Wasp Audio")]
    public AudioClip deathClip;
    public AudioClip[] randClips;
    private AudioSource source;
    private float timeTillRandClip;
    public float deathVol = 1.0f;

    [HideInInspector]
    public SwarmAI swarm;
    private BaseProjectile baseProjectile;
    private LineProjectile lineProjectile;

    void Awake() {
        baseProjectile = GetComponent<BaseProjectile>();
        lineProjectile = GetComponent<LineProjectile>();
        source = SoundUtils.AddAudioSource(gameObject, true);
    }

    void Update() {
        timeTillRandClip -= Time.deltaTime;
        // Each clip uses a pitch from 0.4 to 3 and a volume from 0.2 to 0.6, and the next one
        // comes 4 to 10 seconds later.
        if (timeTillRandClip <= 0) {
            source.pitch = Random.Range(0.4f, 3.0f);
            source.PlayOneShot(randClips[Random.Range(0, randClips.Length)], Random.Range(0.2f, 0.6f));
            timeTillRandClip = Random.Range(4.0f, 10.0f);
        }
    }

    public void OnImpact() {
        // Disabling both projectile scripts stops their FixedUpdate, so they no longer move the
        // wasp once the flock takes it over.
        baseProjectile.enabled = false;
        lineProjectile.enabled = false;
        swarm.flock.AddActor(transform);
    }

    public void OnDie() {
        StartCoroutine(Dead());
    }

    IEnumerator Dead() {
        source.PlayOneShot(deathClip, deathVol);
        // Leaving the swarm first means the wasp is dropped by the swarm before the delay runs
        // out.
        swarm.RemoveWasp(this);
        deathEffect.SetActive(true);
        mesh.enabled = false;
        // The two-second delay lets the death sound and effect play before this object itself goes
        // back to the pool.
        yield return new WaitForSeconds(2.0f);
        ObjectPool.instance.AddObjectToPool(PooledType.SWARM_WASP, gameObject);
    }

    public void ResetPoolState() {
        baseProjectile.enabled = true;
        lineProjectile.enabled = true;
        deathEffect.SetActive(false);
        mesh.enabled = true;
    }


}
