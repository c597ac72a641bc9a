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
