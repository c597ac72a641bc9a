using UnityEngine;
using radium;

/// <summary>
/// A pooled projectile that runs through flight, then impact or fizzle, and returns itself to the
/// pool timeOutTime after impact.
/// </summary>
public class BaseProjectile : MonoBehaviour, IProjectile
{
    public PooledType pooledType;

    //assets to run for each of the stages
    [Header("Stages")]
    public GameObject impactObject;
    public GameObject trailObject;
    public GameObject fizzleObject;

    [Header("Type of Projectile")]
    //other traits like looping etc will go here
    //first implement as no deleteable items by default, cast as IPooled
    public bool pooled = true;

    //stage timing
    [Header("Impact Timing")]
    public float timeAfterImpact = 5.0f;

    [Header("Fizzle Range of Projectile")]
    public float range = 60.0f;
    public float timeOutTime = 6.0f;
    public bool fizzleInWater = true;
    float rangeSqr;
    Vector3 startPosition;
    [HideInInspector]
    public float timeSinceFired;

    [Header("Audio Clips")]
    public AudioClip[] fireClips;
    public AudioClip impactClip;
    public AudioClip trailClip;
    public AudioClip fizzleClip;

    //audio
    [Header("Audio Settings")]
    public float trailMaxDistance = 45;
    public float impactMaxDistance = 45;
    public float fireVolume = 1;
    public float impactVolume = 1;
    public float trailVolume = 1;
    public float fizzleVolume = 1;
    AudioSource impactSource;
    AudioSource trailSource;
    float waterLevel;

    Vector3 spread;

    [HideInInspector]
    public bool impacted;   //used by the turret/weapon/managers to determine if this is ready to be pooled/shot again 
    [HideInInspector]
    public bool fired;      //same as impacted; this one belives that teh projectile is currently flying through the air vs. impacted though we just use oen for both

    float timeSinceImpact; //to count time since impact

    void Awake()
    {
        waterLevel = TerrainManager.instance.waterLevel;
        // Squared once so the range check each frame avoids a square root.
        rangeSqr = range * range;

        impactSource = gameObject.AddComponent<AudioSource>();
        impactSource.spatialBlend = 1.0f;
        impactSource.rolloffMode = AudioRolloffMode.Linear;
        impactSource.maxDistance = impactMaxDistance;

        trailSource = gameObject.AddComponent<AudioSource>();
        trailSource.spatialBlend = 1.0f;
        trailSource.rolloffMode = AudioRolloffMode.Linear;
        trailSource.maxDistance = trailMaxDistance;
        trailSource.volume = trailVolume;
        trailSource.loop = true;
        trailSource.clip = trailClip;
    }

    void OnEnable()
    {
        impacted = false;
        timeSinceImpact = 0;
        if (trailClip)
            trailSource.Play();
        if (trailObject)
        {
            trailObject.BroadcastMessage("TurnOn", SendMessageOptions.DontRequireReceiver);
            trailObject.SetActive(true);
        }

    }

    void OnDisable()
    {
        ResetPoolState();
    }

    //if this thing is traveling in water (water adjustment layer)
    //then it should fizzle out, or emit a splash effect particle burst

    void LateUpdate()
    {
        //we've impacted something
        if (impacted)
        {
            // After impact the object waits timeAfterImpact seconds before going back to the pool;
            // when not pooled it stays impacted.
            if (timeSinceImpact < timeAfterImpact)
                timeSinceImpact += Time.deltaTime;
            else if (pooled)
                ObjectPool.instance.AddObjectToPool(pooledType, gameObject);
        }
        else
        {
            timeSinceFired += Time.deltaTime;

            // Despite its name, inRange also becomes true in water, so any projectile below water
            // level ends even with fizzleInWater off, but only counts as a fizzle when
            // fizzleInWater is set.
            bool inWater = (gameObject.transform.position.y < waterLevel);
            bool endInWater = fizzleInWater && inWater;
            bool tooFar = timeSinceFired >= timeOutTime;
            bool inRange = inWater || (gameObject.transform.position - startPosition).sqrMagnitude >= rangeSqr;
            if (endInWater || tooFar || inRange)
                Impact(transform.position, transform.forward * -1, endInWater, null);
        }
    }

    public void Impact(Vector3 hitPoint, Vector3 hitNormal, bool fizzle, Rigidbody wasHit)
    {
        // Guards against a second impact from both a collision and the timeout in the same cycle.
        if (impacted)
            return;

        impacted = true;
        timeSinceImpact = 0;

        //disable rendering
        Renderer rend = GetComponent<Renderer>();
        if (rend != null)
            rend.enabled = false;

        if (trailObject)
        {
            //disable particles and stuff....we advise disabling self
            Renderer trail = trailObject.GetComponent<Renderer>();
            if (trail != null)
                trail.enabled = false;

            trailObject.BroadcastMessage("TurnOff", SendMessageOptions.DontRequireReceiver);
        }

        //destroy "impacted" block one voxel inside.
        Vector3 inside = hitPoint + hitNormal * -0.5f;
        radium.IntVec3 block = TerrainManager.instance.WorldSpaceToWorldVoxel(inside);
        TerrainManager.instance.DestroyBlock(block, hitNormal, true);

        //what did we hit?
        if (wasHit != null && !wasHit.isKinematic)
            wasHit.AddForce(hitNormal * -5.0f);


        //play impact clip
        if (!fizzle && impactClip)
        {
            impactSource.pitch = UnityEngine.Random.Range(0.5f, 1.0f);
            impactSource.PlayOneShot(impactClip, impactVolume);
        }
        if (fizzle && fizzleClip)
        {
            impactSource.pitch = UnityEngine.Random.Range(0.5f, 1.0f);
            impactSource.PlayOneShot(fizzleClip, fizzleVolume);
        }

        //stop trailing clip if it has one
        if (trailSource && trailClip)
            trailSource.Stop();

        //activate our 3d asset if we have one...these will be used by the projectile? Should weapon?
        //needs to be automatically sized to the asset scaling then...
        if (impactObject && !fizzle)
        {
            impactObject.SetActive(true);
            impactObject.BroadcastMessage("TurnOn", SendMessageOptions.DontRequireReceiver);
        }

        if (fizzleObject && fizzle)
        {
            fizzleObject.SetActive(true);

        }

        base.BroadcastMessage("OnImpact", SendMessageOptions.DontRequireReceiver);
    }

    //reset to reuse later
    //should call other resets for particles and other systems
    public void ResetPoolState() 
	{
        impacted = false;
        fired = false;

        //enable rendering
        Renderer rend = GetComponent<Renderer>();
        if (rend != null)
            rend.enabled = true;

        if (trailObject)
        {
            //in the trail we want a "BroadcastOff" or a "BroadcastOnChance" to do indexed effects?
            trailObject.BroadcastMessage("TurnOn", SendMessageOptions.DontRequireReceiver);
        }


        if (impactObject)
        {
            impactObject.SetActive(false);
        }

        if (fizzleObject)
        {
            fizzleObject.SetActive(false);

        }

    }

    //weapon fires this, weapon provides necessary data
    public void Fire(Vector3 origin, Vector3 targetPos, Transform target, Vector3 inSpread, bool autoTrajectory)
	{
        fired = true;

        // The range check in LateUpdate measures distance from this point, so Fire must run before
        // the projectile travels.
        startPosition = origin;
        timeSinceFired = 0;

        //play the fire sound
        if( fireClips.Length > 0 )
        {
            AudioClip fireClip = fireClips[UnityEngine.Random.Range(0, fireClips.Length)];
            impactSource.pitch = UnityEngine.Random.Range(0.5f, 1.5f);
            impactSource.PlayOneShot(fireClip, fireVolume);
        }
	}
}
