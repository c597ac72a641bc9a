using UnityEngine;
using radium;

/// <summary>
/// Debug keys 1 to 5 drive the dock cinematic: stamp the dock, toggle the two motwort objects, snap
/// the ship, and fast-forward time.
/// </summary>
public class DockCinematicStarter : MonoBehaviour      // inherited from Monobehaviour
{
    public TextAsset voxelAsset;       // - set in editor
    public Transform shipTransform;        // - set in editor
    public GameObject motwortRun;      // - set in editor
    public GameObject motwortShip;     // - set in editor
    public float dayNightSpeed = 1.0f; // - set in editor

    public Vector3 shipDockPosition;   // - set in editor
    public Vector3 shipDockRotation;   // - set in editor
    public TimeOfDay timeOfDay;   // - set in editor


    VoxelModel voxelModel;
    TerrainManager terrain;
    bool fastFwdTime;
    void Awake()
    {
        voxelModel = new VoxelModel();
        // Loaded once, so every press of key 1 stamps the same model.
        voxelModel.LoadVoxels(voxelAsset);
        // TerrainManager.instance must exist by Awake, or the stamp on key 1 fails.
        terrain = TerrainManager.instance;

    }

    void Update()
    {
        // Stamp the dock voxel model into the terrain at this object's position
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            Vector3 origin = this.transform.position;
            IntVec3 voxelOrigin = terrain.WorldSpaceToWorldVoxel( origin );
            for(int v = 0; v < voxelModel.voxels.Count; v ++)
            {
                // Every press writes the model again at the current position, so moving the object
                // and pressing again stamps a second copy.
                terrain.EditTerrain( voxelOrigin + voxelModel.voxels[v].pos , voxelModel.voxels[v].material );
            }
        }

        // Toggle the motwort run object
        if(Input.GetKeyDown(KeyCode.Alpha2))
        {
            motwortRun.SetActive(!motwortRun.activeSelf);
        }

        // Toggle the motwort ship object
        if(Input.GetKeyDown(KeyCode.Alpha3))
        {
            motwortShip.SetActive(!motwortShip.activeSelf);
        }

        // Snap the ship to its dock position and rotation
        if(Input.GetKeyDown(KeyCode.Alpha4))
        {
            shipTransform.position = shipDockPosition;
            shipTransform.rotation = Quaternion.Euler(shipDockRotation);
        }

        if(Input.GetKeyDown(KeyCode.Alpha5))
        {
            fastFwdTime = !fastFwdTime;
            // While on, time is set manually and advanced below.
            timeOfDay.manualOverrideTime = fastFwdTime;
        }

        if(fastFwdTime == true)
        {
            timeOfDay.timeOfDay += dayNightSpeed * Time.deltaTime;
            // Wraps time into the 0 to 1 range so it loops from night to day.
            timeOfDay.timeOfDay %= 1.0f;
        }
    }
}
