/*
 * Moves root along voxel paths toward target and turns it to face along the path. Start picks a
 * flat path for FLAT and FLYING surfaces, or a sticky one otherwise. Each throttled Update
 * requests a new path from the shared pathfinder when target has moved far enough, then slides
 * root onto the path's start. After that it advances distanceAlongPath at movementSpeed until the
 * path reports halted. Other components steer it by writing target, moveToTarget and halted.
 */
using UnityEngine;
using radium;

public class VoxelMovement : MonoBehaviour {



    [Header("Object to Move Along Path")]
    public Transform root;
    public PathSettings pathSettings;
    
    [Header("Movement Settings")]
    public float movementSpeed = 0.1f;
    public float turningSpeed = 5f;
    public bool controlOrientation = true;
    public bool moveToTarget = true;
    public bool orientToPath = true;
    public float maxTargetDelta = 2f;

    private int skipFrames = 4;
    private int randFrame;
    private float skippedDeltaTime;

    [Header("Movement State Variables")]
    public bool isMoving;
    public float distanceAlongPath;
    public Vector3 target;
    public Vector3 targetFacing;
    public bool halted;

    private Vector3 prevTarget;
    private bool blendingToStart;
    [HideInInspector]
    public Vector3 tangent;
    private Vector3 normal = Vector3.up;
    [HideInInspector] public byte orientation = 2;
    private IntVec3 block;

    private VoxelPathBase path;
    private VoxelPathFlat pathFlat;
    private VoxelPathSticky pathSticky;
    private VoxelPathfinder pathfinder;
    private TerrainManager terrain;

    private void Start()
    {
        terrain = TerrainManager.instance;
        pathfinder = terrain.pathfinder;

        target = root.position;
        // Halted until a path has been requested, since there is no path to follow yet.
        halted = true;
        // The random offset spreads the throttled updates of different movers over different
        // frames.
        randFrame = Random.Range(1, 100);

        pathSettings.LoadCollision();

        if (pathSettings.pathSurface == PathSettings.PathSurface.FLAT || pathSettings.pathSurface == PathSettings.PathSurface.FLYING)
        {
            pathFlat = new VoxelPathFlat(pathSettings);
            path = pathFlat;
        }
        else
        {
            pathSticky = new VoxelPathSticky(pathSettings);
            path = pathSticky;
            // Sticky movers start one voxel lower, and block records the voxel they now occupy as
            // the pathfinder's start.
            Vector3 p = root.position;
            p.y -= terrain.data.voxelSize;
            root.position = p;
            block = terrain.WorldSpaceToWorldVoxel(root.position);
        }

    }

    private void Update()
    {
        skippedDeltaTime += Time.deltaTime;

        // Runs only one frame in skipFrames, passing the time summed since the last run so speed
        // does not depend on skipping. E.g. skipFrames 4 and randFrame 3 run when frameCount is
        // one more than a multiple of 4, with about 0.067 s at 60 fps.
        if ((Time.frameCount + randFrame) % skipFrames != 0)
        {
            return;
        }

        UpdatePathAnimation( skippedDeltaTime );
        UpdateOrientation( skippedDeltaTime );

        skippedDeltaTime = 0.0f;
    }

    private void UpdatePathAnimation( float deltaTime ){
        // The squared distance is compared with maxTargetDelta unsquared, so the default 2
        // requests a new path once target moves more than about 1.41 units. prevTarget starts at
        // zero, so a mover placed farther than that from the world origin requests a path on its
        // first run.
        if ((target - prevTarget).sqrMagnitude > maxTargetDelta)
        {
            if (pathSettings.pathSurface == PathSettings.PathSurface.FLAT || pathSettings.pathSurface == PathSettings.PathSurface.FLYING)
            {
                pathfinder.QueuePathFromStartToEnd(pathFlat, root.position, target);
            }
            else
            {
                pathfinder.QueuePathFromStartToEnd(pathSticky, block, orientation, target);
            }

            blendingToStart = true;
            distanceAlongPath = 0;
            halted = false;
            prevTarget = target;
        }

        BlendToStartOfPath(deltaTime);

        // Movement waits until the queued path has finished updating and the blend to its start is
        // done. GetPosition writes halted back, which ends motion at the path's end.
        if (path.updatesInProgress == 0 && !blendingToStart && !halted )
        {
            if( moveToTarget ){
                distanceAlongPath += (deltaTime * movementSpeed);
                root.position = path.GetPosition(distanceAlongPath, out tangent, out normal, out block, out orientation, out halted);

                if (orientToPath)
                {
                    targetFacing = tangent;
                }

                isMoving = true;
            }else{
                isMoving = false;
            }
        }
        else
        {
            isMoving = false;
        }
    }

    private void UpdateOrientation( float deltaTime ){
        if (!controlOrientation)
        {
            return;
        }

        if (pathSettings.pathSurface == PathSettings.PathSurface.FLAT || pathSettings.pathSurface == PathSettings.PathSurface.FLYING)
        {
            // Flattening keeps flat and flying movers upright, turning only about the vertical
            // axis. This also overwrites the stored targetFacing.
            targetFacing.y = 0;
            float maxRadiansDelta = turningSpeed * deltaTime;
            Vector3 direction = Vector3.RotateTowards(root.forward, targetFacing, maxRadiansDelta, 0);
            root.rotation = Quaternion.LookRotation(direction);
        }
        else
        {
            float maxRadiansDelta = turningSpeed * deltaTime;
            Vector3 f = Vector3.RotateTowards(root.forward, targetFacing, maxRadiansDelta, 0);
            // Sticky movers also tilt their up vector toward the path's surface normal, with the
            // same per-run angle limit.
            Vector3 u = Vector3.RotateTowards(root.up, normal, maxRadiansDelta, 0);
            root.rotation = Quaternion.LookRotation(f, u);
        }
    }

    private void BlendToStartOfPath(float deltaTime)
    {
        if (!blendingToStart)
        {
            return;
        }

        // While moveToTarget is false the blend never finishes, so path following stays paused.
        if (path.updatesInProgress == 0 && moveToTarget)
        {

            Vector3 position = path.GetStartPosition();

            float maxMoveDelta = movementSpeed * deltaTime;
            root.position = Vector3.MoveTowards(root.position, position, maxMoveDelta);

            float distance = (position - root.position).magnitude;

            if (distance < 0.01f)
            {
                blendingToStart = false;
            }
        }

    }

    /// <summary>
    /// A value of 1 updates every frame; 0 makes the modulo in Update throw.
    /// </summary>
    public void SetSkipFrames( int numFramesToSkip ){
        this.skipFrames = numFramesToSkip;
    }

}
