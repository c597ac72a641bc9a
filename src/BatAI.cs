/*
 * Runs one pooled bat. While it is alive, it plays random aggro sounds. Once its Damageable hit
 * points reach zero, it ragdolls, leaves its swarm, counts a kill and goes back to the object pool
 * six seconds later. The died flag stops Die from starting twice, and ResetPoolState undoes the
 * death changes so the pooled object can be reused.
 */
using UnityEngine;
using System.Collections;


public class BatAI : MonoBehaviour
{
    private PooledType type = PooledType.BAT;


    [Header("Components")]
    public Animator animator;
    public BatSwarmAI swarm;
    public SkinnedMeshRenderer skinMesh;


    private Damageable damageable;

    [Header("Visuals / Effects")]

    public AIRagdollManager ragdoll;

    public Transform root;
    

    public GameObject headLight;
    public GameObject deathEffect;

    public AudioClip[] dieClips;
    private float dieVolume = 1f;

    [Header("Audio")]
    private AudioSource source;
    public AudioClip[] aggroClips;

    /// <summary>
    /// Starts at zero, so the first aggro clip plays on the first live frame; after that the next
    /// clip comes 4 to 10 seconds later.
    /// </summary>
    private float timeTillRandClip = 0;

    private bool died = false;

    void Awake()
    {
        source = SoundUtils.AddAudioSource(gameObject, true);
        damageable = GetComponent<Damageable>();
    }

    void Update()
    {
        if (!died)
        {
            // Checked every frame, but Die sets died straight away, so this coroutine starts only
            // once per life.
            if (damageable.hitPoints <= 0)
                StartCoroutine(Die());

            timeTillRandClip -= Time.deltaTime;
            if (timeTillRandClip <= 0)
            {
                source.pitch = UnityEngine.Random.Range(0.4f, 3f);
                source.PlayOneShot(aggroClips[UnityEngine.Random.Range(0, aggroClips.Length)], UnityEngine.Random.Range(0.2f, 0.6f));
                timeTillRandClip = UnityEngine.Random.Range(4f, 10f);
            }

        }
    }

    IEnumerator Die()
    {
        died = true;
        ragdoll.OnDie();

        headLight.SetActive(false);
        animator.enabled = false;
        source.PlayOneShot(dieClips[UnityEngine.Random.Range(0, dieClips.Length)], dieVolume);
        deathEffect.SetActive(true);

        swarm.RemoveBat(this);

        // Keeps the skinned bounds updating while the ragdoll falls, even off screen, and turns
        // off shadows for the corpse.
        skinMesh.updateWhenOffscreen = true;
        skinMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        ArgonMain.instance.enemiesKilled++;

        // The delay lets the ragdoll and the death effect play out before the object is handed
        // back to the pool.
        yield return new WaitForSeconds(6f);

        ObjectPool.instance.AddObjectToPool(type, gameObject);
    }

    /// <summary>
    /// Reverses the visual changes Die made and zeroes the root's local pose so a reused bat starts
    /// upright; hit points are not touched here.
    /// </summary>
    public void ResetPoolState()
    {
        died = false;
        headLight.SetActive(true);
        animator.enabled = true;
        root.localPosition = Vector3.zero;
        root.localEulerAngles = Vector3.zero;

        skinMesh.updateWhenOffscreen = false;
        skinMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        deathEffect.SetActive(false);
    }
}
