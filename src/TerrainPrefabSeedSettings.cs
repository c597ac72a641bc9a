/*
 * Holds the settings for scattering one prefab across terrain chunks: spawn chance, count per
 * chunk, the blocks it may sit on, a height range and an orientation. SetPrefab loads the prefab,
 * SetMinMaxBounds then derives the prefab's extent in voxels, and SetDirectionsList turns the
 * orientation into the directions to try.
 */
using System.Collections.Generic;
using UnityEngine;
using radium;

// Defines the data required to place large objects on the ground (plants/outcrops).
public class TerrainPrefabSeedSettings 
{
    public GameObject prefab;
	public int chanceInChunkPerThousand;
	public IntVec2 numPerChunk;
	public bool spawnAnywhere;
	public BlockList foundOn;
	public Vector2 heightRange;
	public Orientation orientation;

	public List<Direction> directions = new List<Direction>();

    public IntVec3 min = new IntVec3();
    public IntVec3 max = new IntVec3();


	public TerrainPrefabSeedSettings(int numBlockTypes)
	{

        // Defaults: 5 in a thousand, one per chunk, heights 10 to 255, placed on top.
        chanceInChunkPerThousand = 5;
        numPerChunk.Set(1, 1);
        spawnAnywhere = false;
        foundOn = new BlockList(numBlockTypes);
        heightRange.Set(10, 255);
        orientation = Orientation.ONTOP;
	}

    /// <summary>
    /// Shared by every instance, so each directions list holds references to these same objects.
    /// </summary>
    static Direction px = new Direction(Direction.Axis.X,  1);
    static Direction nx = new Direction(Direction.Axis.X, -1);
    static Direction py = new Direction(Direction.Axis.Y,  1);
    static Direction ny = new Direction(Direction.Axis.Y, -1);
    static Direction pz = new Direction(Direction.Axis.Z,  1);
    static Direction nz = new Direction(Direction.Axis.Z, -1);

    public void SetPrefab(string resourceName)
    {
        GameObject toSpawn = Resources.Load<GameObject>(resourceName);
		// On a missing resource the error is logged and any earlier prefab is kept.
		if (toSpawn == null)
		{
			Debug.LogError("Missing prefab: " + resourceName);
			return;
		}	
        prefab = toSpawn;
    }

	public void SetMinMaxBounds(float invVoxelSize)
	{
		// Needs a prefab already set, since GetComponent is called on it.
		ScatteredPrefab scattered = prefab.GetComponent<ScatteredPrefab>();

		if (scattered == null)
		{
			// Without a ScatteredPrefab the extent is one voxel tall, starting at the origin.
			min = IntVec3.Zero();
			max = new IntVec3(0, 1, 0);
			return;
		}

		if (!scattered.useAutomaticBounds)
		{
			min = scattered.min;
			max = scattered.max;
		}
		else
		{
			// A default Bounds is a zero-size box at the origin, so the union always includes the
			// origin. Meshes on inactive children count as well, and the result is scaled into
			// voxel units.
			Bounds totalBounds = new Bounds();
			MeshFilter[] prefabFilters = prefab.GetComponentsInChildren<MeshFilter>(true);
			foreach (MeshFilter filter in prefabFilters)
			{
				Bounds b = filter.sharedMesh.bounds;
				totalBounds.Encapsulate(b);
			}

			min.Set(totalBounds.min * invVoxelSize);
			max.Set(totalBounds.max * invVoxelSize);
		}
	}

	public void SetDirectionsList()
	{
		// Appends without clearing, so a second call duplicates entries.
		if (orientation == Orientation.ANY)
        {
            directions.Add(px);
            directions.Add(nx);
            directions.Add(py);
            directions.Add(ny);
            directions.Add(pz);
            directions.Add(nz);
        }
        else if (orientation == Orientation.BELOW)
        {
            directions.Add(ny);
        }
        else if (orientation == Orientation.ONTOP)
        {
            directions.Add(py);
        }
        else if (orientation == Orientation.SIDES)
        {
            directions.Add(px);
            directions.Add(nx);
            directions.Add(pz);
            directions.Add(nz);
        }
	}
}
