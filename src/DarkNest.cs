/*
 * Spawner that, on start, moves itself to the highest solid voxel layer near it and then releases
 * 10 to 14 copies of a prefab there, half a second apart, before destroying itself. The first
 * coroutine scans down from voxel height 255 over a 41 by 41 area around its own column. It
 * centers on that layer's solid voxels, snaps to a nearby surface block and turns the direction of
 * air into an orientation index, which it hands to the second coroutine.
 */
using UnityEngine;
using System.Collections;

public class DarkNest : MonoBehaviour 
{
  [Header("Dark Tick Spawn Settings")]
  public GameObject objectToSpawn;
  private int numTicksToSpawn;
  private int numSpawned = 0;

  private TerrainManager terrain;

  private Transform PREFABS;

  void Start()
  {
    // get the terrain manager
    terrain = TerrainManager.instance;
    PREFABS = GameObject.Find("/PREFABS").transform;

    numTicksToSpawn = Random.Range(10, 15);
    StartCoroutine(PlaceAtTopOfSpiritTree());
  }

  IEnumerator PlaceAtTopOfSpiritTree()
  {
    Debug.Log("Placing ticks on spirit Tree");
    // Get a handle to the terrain manager
    TerrainManager terrain = TerrainManager.instance;
    
    // Find the top of the spirit tree at the hub
    // Find the tippy top voxel
    radium.IntVec3 focal = terrain.WorldSpaceToWorldVoxel(transform.position);
    // With y zeroed, pos.y is an absolute voxel height.
    focal.y = 0;
    radium.IntVec3 avg = radium.IntVec3.Zero(); // offset 
    radium.IntVec3 pos = radium.IntVec3.Zero(); // offset 
    pos.y = 255;

    // Get the highest point in the tree
    bool found = false;
    // The z break leaves only the inner loop, and the x loop's !found test ends the rest. Only
    // pos.y is used afterwards, because the next loops reset x and z.
    while (pos.y >= 0 && !found)
    {
      for (pos.x = -20; pos.x <= 20 && !found; pos.x++)
      {
        for (pos.z = -20; pos.z <= 20; pos.z++)
        {
          if (terrain.GetWorldVoxel(focal+pos) != 0)
          {
            found = true;
            break;
          }
        }
      }
      if (!found) pos.y--;
    }

    // Find the center point on that layer
    int numSolidOnThisLayer = 0;
    for (pos.x = -20; pos.x <= 20; pos.x++)
    {
      for (pos.z = -20; pos.z <= 20; pos.z++)
      {
        if (terrain.GetWorldVoxel(focal+pos) != 0)
        {
          avg += pos;
          numSolidOnThisLayer++;
        }
      }
    }

    // Average offset of the solid voxels on the top layer, e.g. voxels at x offsets 2 and 4 give
    // 3.
    avg = new radium.IntVec3(avg.AsVector3() / (float)numSolidOnThisLayer);

    transform.position = terrain.WorldVoxelToWorldSpace(avg + focal);

    radium.IntVec3 spawnVox = terrain.WorldSpaceToWorldVoxel(transform.position);
    spawnVox = terrain.FindClosestSurfaceBlock(spawnVox, 15); 
    Vector3 spawnPosition = terrain.WorldVoxelToWorldSpace(spawnVox);
    // Maps +x, -x, +y, -y, +z and -z to indexes 0 to 5, and any other vector to 0.
    byte spawnDir = VectorToOrientationIndex(terrain.GetDirectionOfAir(spawnVox));
    StartCoroutine(SpawnDarkTicks(spawnPosition, spawnDir));
    
    yield break;
  }

  IEnumerator SpawnDarkTicks(Vector3 startPos, byte orientation)
  {
    // If we need to spawn a tick, do
    while (true)
    {
      // The count is checked before each spawn, so exactly numTicksToSpawn copies are made.
      if (numSpawned >= numTicksToSpawn) break;

      numSpawned++;
      
      GameObject obj = Instantiate(objectToSpawn, startPos, Quaternion.identity) as GameObject;
      // Parented under the /PREFABS object looked up in Start.
      obj.transform.parent = PREFABS;
      VoxelMovement[] voxelMovement = obj.GetComponentsInChildren<VoxelMovement>();
      foreach (VoxelMovement mover in voxelMovement)
      {
        // Every VoxelMovement in the spawned hierarchy gets the same orientation as the surface it
        // starts on.
        mover.orientation = orientation;
      }
      yield return new WaitForSeconds(0.5f);      
    }

    // The spawner removes itself once all copies are released.
    Destroy(gameObject);
  }

  byte VectorToOrientationIndex(radium.IntVec3 vec)
  {
    if      (vec.x == 1) return 0;
    else if (vec.x == -1) return 1;
    else if (vec.y == 1) return 2;
    else if (vec.y == -1) return 3;
    else if (vec.z == 1) return 4;
    else if (vec.z == -1) return 5;

    return 0;
  }

}
