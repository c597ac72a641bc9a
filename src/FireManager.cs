using UnityEngine;
using System.Collections.Generic;
using radium;

/// <summary>
/// The state of one voxel's effect, held in its system's activeBlocks.
/// </summary>
public class BlockEffect {
    public VoxelEffectSystem system;
    public GameObject gameObject;

    public bool onFrontier;

    public float timeLeft;
    public float timeSinceStart;
    public float totalExpirationTime;
    public float spreadExpirationTime;

    public bool turnedOff;

    public byte voxelMat;
    public IntVec3 voxel;

    public Vector3 collisionCenter;
}

[System.Serializable]
public class VoxelEffectSystem
{
    public VoxelEffectType type;
    public PooledType pooledObj;

    public float spreadSpeed = 0.5f;

    public float minLifeTime = 1.0f;
    public float maxLifeTime = 3.0f;
    public float totalLifeTime = 10.0f;
    public float totalSpreadTime = 10.0f;
    public float timePerDamage = 0.5f;

    public Damage damage;
    public float timeSinceDamageApplied = 0f;

    public bool onlyFlammableBlocks = true;

    [Header("Audio")]
    public AudioClip loopClip;
    [HideInInspector]
    public AudioLoopFader loopFader;

    /// <summary>
    /// Keyed by voxel, so a system holds at most one effect per voxel. Unity does not serialize
    /// dictionaries, so this is never filled from the inspector.
    /// </summary>
    public Dictionary<IntVec3, BlockEffect> activeBlocks;
}

/// <summary>
/// Records where a system of a given type was started and how long it has left.
/// </summary>
public class ActiveSystem
{
    public Vector3 location;
    public float timeLeft;
    public VoxelEffectType type;

    public ActiveSystem(Vector3 p, float time, VoxelEffectType t)
    {
        location = p;
        timeLeft = time;
        type = t;
    }
}

/// <summary>
/// Runs the voxel effect systems: StartNewSystem lights the voxels at a point, each burning voxel
/// spreads to the exposed neighbouring tops after spreadSpeed seconds until the start's spread time
/// is over, burns out after its life, and damages what stands in it every timePerDamage seconds.
/// </summary>
public class FireManager : MonoBehaviour
{
    public static FireManager instance;

    /// <summary>One template per VoxelEffectType.</summary>
    public VoxelEffectSystem[] systems;
    public float fadeOutTime = 2f;

    List<ActiveSystem> activeSystems = new List<ActiveSystem>();
    List<BlockEffect> spreading = new List<BlockEffect>();
    List<BlockEffect> expired = new List<BlockEffect>();
    List<Damageable> damaged = new List<Damageable>();
    LayerMask layersToDamage;
    TerrainManager terrain;

    void Awake()
    {
        instance = this;
        layersToDamage = (1 << LayerMask.NameToLayer("NPCs")) | (1 << LayerMask.NameToLayer("NPCGhosts")) | (1 << LayerMask.NameToLayer("Player"));
        foreach (VoxelEffectSystem s in systems)
        {
            s.activeBlocks = new Dictionary<IntVec3, BlockEffect>();
            GameObject audio = new GameObject(s.type + "_loop");
            audio.transform.parent = transform;
            s.loopFader = SoundUtils.AddLoopFader(audio, s.loopClip, true, 1f, 2f);
        }
    }

    void Start()
    {
        terrain = TerrainManager.instance;
    }

    public void StartNewSystem(Vector3 position, VoxelEffectType type)
    {
        VoxelEffectSystem s = System.Array.Find(systems, x => x.type == type);
        if (s == null) return;
        activeSystems.Add(new ActiveSystem(position, s.totalLifeTime, type));

        // The point usually lies on a face, so the voxel holding it or one beside it is the one hit.
        IntVec3 v = terrain.WorldSpaceToWorldVoxel(position);
        float end = Time.time + s.totalLifeTime, spreadEnd = Time.time + s.totalSpreadTime;
        Ignite(s, v, end, spreadEnd);
        for (int i = 0; i < 6; i++)
            Ignite(s, v + TerrainManager.CARDINAL[i], end, spreadEnd);
    }

    /// <summary>
    /// Lights a solid voxel with air above it (flammable ones only, if the system says so).
    /// </summary>
    void Ignite(VoxelEffectSystem s, IntVec3 v, float end, float spreadEnd)
    {
        if (s.activeBlocks.ContainsKey(v)) return;
        byte mat = terrain.GetWorldVoxel(v);
        IntVec3 above = new IntVec3(v.x, v.y + 1, v.z);
        if (mat == 0 || (s.onlyFlammableBlocks && !Vox.grass[mat]) || terrain.GetWorldVoxel(above) != 0) return;

        BlockEffect b = new BlockEffect();
        b.system = s;
        b.voxel = v;
        b.voxelMat = mat;
        b.onFrontier = true;
        b.timeLeft = Random.Range(s.minLifeTime, s.maxLifeTime);
        b.totalExpirationTime = end;
        b.spreadExpirationTime = spreadEnd;
        b.collisionCenter = terrain.WorldVoxelToWorldSpace(above);
        Vector3 top = b.collisionCenter - Vector3.up * terrain.data.halfVoxel.y;
        b.gameObject = ObjectPool.instance.GetObjectFromPool(s.pooledObj, top, true);
        s.activeBlocks[v] = b;
    }

    void Update()
    {
        for (int i = activeSystems.Count - 1; i >= 0; i--)
        {
            activeSystems[i].timeLeft -= Time.deltaTime;
            if (activeSystems[i].timeLeft <= 0f) activeSystems.RemoveAt(i);
        }
        foreach (VoxelEffectSystem s in systems)
            UpdateSystem(s);
    }

    void UpdateSystem(VoxelEffectSystem s)
    {
        float dt = Time.deltaTime;
        spreading.Clear();
        expired.Clear();
        damaged.Clear();
        s.timeSinceDamageApplied += dt;
        bool doDamage = s.timeSinceDamageApplied >= s.timePerDamage;
        if (doDamage) s.timeSinceDamageApplied = 0f;
        bool burning = false;

        foreach (BlockEffect b in s.activeBlocks.Values)
        {
            b.timeSinceStart += dt;
            b.timeLeft -= dt;
            // Burnt out, past the start's total time, or the voxel was changed or destroyed.
            if (!b.turnedOff && (b.timeLeft <= 0f || Time.time >= b.totalExpirationTime || terrain.GetWorldVoxel(b.voxel) != b.voxelMat))
            {
                b.turnedOff = true;
                b.timeLeft = 0f;
                b.gameObject.BroadcastMessage("TurnOff", SendMessageOptions.DontRequireReceiver);
            }
            if (b.turnedOff)
            {
                // Kept fadeOutTime longer so the visual can die down before it is pooled.
                if (b.timeLeft <= -fadeOutTime) expired.Add(b);
                continue;
            }
            burning = true;

            if (b.onFrontier && b.timeSinceStart >= s.spreadSpeed)
            {
                b.onFrontier = false;
                if (Time.time < b.spreadExpirationTime) spreading.Add(b);
            }

            if (doDamage && s.damage.amount > 0f)
            {
                Collider[] hits = Physics.OverlapSphere(b.collisionCenter, terrain.data.voxelSize, layersToDamage);
                for (int i = 0; i < hits.Length; i++)
                {
                    Damageable d = Damageable.FindDamageable(hits[i]);
                    if (d && !damaged.Contains(d))
                    {
                        damaged.Add(d);
                        d.AddDamage(s.damage);
                    }
                }
            }
        }

        // Spreads to the four sides, on the same level or one up or down, so it climbs slopes.
        foreach (BlockEffect b in spreading)
            for (int dir = 0; dir < 6; dir++)
                if (TerrainManager.CARDINAL[dir].y == 0)
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        IntVec3 n = b.voxel + TerrainManager.CARDINAL[dir];
                        n.y += dy;
                        Ignite(s, n, b.totalExpirationTime, b.spreadExpirationTime);
                    }

        foreach (BlockEffect b in expired)
        {
            s.activeBlocks.Remove(b.voxel);
            ObjectPool.instance.AddObjectToPool(s.pooledObj, b.gameObject);
        }

        // The loop sounds from the latest start of this type while any of its voxels burn.
        ActiveSystem latest = activeSystems.FindLast(a => a.type == s.type);
        if (latest != null) s.loopFader.transform.position = latest.location;
        s.loopFader.play = burning;
    }
}
