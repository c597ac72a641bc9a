/*
 * Runs a swarm of pooled bats. On enable, Spawn moves the parent to a nearby air block, plays the
 * summon effects and adds ten bats to the flock. From then on, each frame picks the closest active
 * target and ticks an idle/attack state machine. Those states call Attack, Idle and DamageTarget
 * back on this component, and each BatAI calls RemoveBat when it dies. Once the list is empty, the
 * parent object is destroyed six seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BatSwarmAI : MonoBehaviour
{
    //physical movement for when bats are "on the ground"
    public VoxelMovement voxelMovement;

    //vision for both flock ennemies in general
    public AIVision vision;

    [Header("Summoning / Spawning")]
    public GameObject summonEffects;
    public AudioClip spawnClip; private float spawnVol = 1f;
    bool spawned = false;
    bool allDead = false;

    [Header("Flocking")]
    public Flock flock;
    /// <summary>
    /// Created in Start; Spawn yields for 1.5 seconds before adding bats, so Start has run by the
    /// time the list is filled.
    /// </summary>
    List<BatAI> bats;



    [Header("Audio")]

    public AudioClip swarmLoop; private AudioLoopFader loopSource;
    public AudioClip batBiteClip; private AudioSource source;
    private float batBiteVol = 1;

    //state
    [HideInInspector]
    public PotentialTarget currentTarget;
    [HideInInspector]
    public PotentialTarget targetToAttack;
    StateMachine stateMachine;

    // damage to skip time and keep distance
    private float timeSinceDamaged = 0;
    private float damageDelay = 0.5f; //seconds
    private float damageDistance = 2.5f;

    /// <summary>
    /// Squared so DamageTarget can compare sqrMagnitude without a square root: 2.5 gives 6.25.
    /// </summary>
    private float damageDistanceSq;
    private PooledType poolObj = PooledType.BAT;
    private int numBats = 10;
    private ObjectPool pool;


    void Awake()
    {
        loopSource = SoundUtils.AddLoopFader(gameObject, swarmLoop, true, 0.5f, 0.25f);
        loopSource.loopingSource.maxDistance = 45;


        source = SoundUtils.AddAudioSource(gameObject, true);

        damageDistanceSq = damageDistance * damageDistance;

        pool = ObjectPool.instance;
    }

    // Use this for initialization
    void Start()
    {
        bats = new List<BatAI>();

        stateMachine = new StateMachine(this);
        stateMachine.AddState(new BatSwarmIdle());
        stateMachine.AddState(new BatSwarmAttack());
    }

    void OnEnable()
    {
        StartCoroutine(Spawn());
    }

    // Update is called once per frame
    void Update()
    {
        // AllDead sets this flag at once, so the coroutine is not started again on later frames.
        if (allDead)
            return;

        if (spawned)
        {
            currentTarget = vision.GetClosestActiveTarget();
            stateMachine.Update();

            // Only reached after spawning, so an empty list before the first bats arrive does not
            // end the swarm.
            if (bats.Count <= 0)
                StartCoroutine(AllDead());
        }
    }

    /// <summary>
    /// Called every frame by the attack state. Once at least half a second has built up, it deals
    /// 1.5 bludgeon damage if any bat is within 2.5 units of the target. There is one hit per delay
    /// however many bats are close. With no bat close, the timer keeps growing, so the first bat to
    /// come close bites at once.
    /// </summary>
    public void DamageTarget()
    {
        // damage delay
        timeSinceDamaged += Time.deltaTime;
        if (timeSinceDamaged < damageDelay)
            return;

        if (currentTarget == null || !currentTarget.target.targetActive)
            return;

        // distance check
        Vector3 tPos = currentTarget.target.transform.position;
        for (int i = 0; i < bats.Count; i++)
        {
            float distSq = (tPos - bats[i].transform.position).sqrMagnitude;
            if (distSq <= damageDistanceSq)
            {
                currentTarget.target.damageable.AddDamage(1.5f, DamageType.BLUDGEON);
                source.PlayOneShot(batBiteClip, batBiteVol);
                timeSinceDamaged = 0;
                break;
            }
        }
    }

    IEnumerator Spawn()
    {
        TerrainManager terrain = TerrainManager.instance;

        // Moves the whole parent to the closest air block found, so the bats appear in open space.
        radium.IntVec3 worldVox = terrain.WorldSpaceToWorldVoxel(transform.position);
        worldVox = terrain.FindClosestAirBlock(worldVox, 15);
        transform.parent.position = terrain.WorldVoxelToWorldSpace(worldVox);


        summonEffects.SetActive(true);
        summonEffects.BroadcastMessage("TurnOn");
        source.PlayOneShot(spawnClip, spawnVol);

        yield return new WaitForSeconds(1.5f);

        loopSource.play = true;

        for (int i = 0; i < numBats; i++)
        {
            AddNewBat();
        }

        // Runs after the whole batch is added, so all ten actors are placed together.
        flock.InitializeActorPositions(0.5f);

        // Only from here does Update read vision and tick the state machine.
        spawned = true;

        yield return new WaitForSeconds(0.35f);

        summonEffects.BroadcastMessage("TurnOff");

        yield return new WaitForSeconds(1.5f);

        summonEffects.SetActive(false);
    }

    IEnumerator AllDead()
    {
        allDead = true;

        yield return new WaitForSeconds(6f);

        // Destroys the parent that AddNewBat placed each bat under.
        MonoBehaviour.Destroy(gameObject.transform.parent.gameObject);
    }

    public void Attack()
    {
        for (int i = 0; i < bats.Count; i++)
        {
            bats[i].animator.SetTrigger("attack");
        }
    }

    public void Idle()
    {
        for (int i = 0; i < bats.Count; i++)
        {
            bats[i].animator.SetTrigger("idle");
        }
    }

    /// <summary>
    /// Takes a bat from the pool, parents it beside the swarm and links it back here so its death
    /// can call RemoveBat. It then registers the bat with both the flock and the bat list.
    /// </summary>
    public void AddNewBat()
    {
        GameObject batGo = pool.GetObjectFromPool(poolObj, transform.position, true);
        batGo.SetActive(true);
        batGo.transform.parent = transform.parent;

        BatAI bat = batGo.GetComponent<BatAI>();

        bat.swarm = this;

        flock.AddActor(batGo.transform);
        
        bats.Add(bat);
    }

    /// <summary>
    /// Removes the bat from both the flock and the list; once the list is empty, Update starts
    /// AllDead.
    /// </summary>
    public void RemoveBat(BatAI bat)
    {
        flock.RemoveActor(bat.transform);

        bats.Remove(bat);
    }
}
