/*
 * Applies queued voxel edits to terrain chunks once per Update and schedules the affected
 * sub-meshes for rebuilding. Update clears the per-call record of dirty chunks, applies
 * destructions (which can spawn pooled loot or debris) and then creations. Each applied edit
 * passes through CoordinateModified, which flags the edited sub-mesh, a vertically adjacent one at
 * a border and the matching sub-mesh in side neighbours. The flags are then handed to
 * TerrainManager. The constructor also precomputes distance-sorted sphere offsets for three
 * explosion sizes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using radium;

/// <summary>
/// A voxel offset from an explosion centre, with its distance and a unit push direction; CompareTo
/// orders by distance, nearest first.
/// </summary>
public struct ExplosionVoxel 
{
    public float distance;
    public IntVec3 offset;
    public Vector3 impulse;
    
    public ExplosionVoxel(IntVec3 v, float d, Vector3 i)
    {
        offset = v;
        distance = d;
        impulse = i;
    }

    public int CompareTo(ExplosionVoxel b)
    {
        if(distance < b.distance) return -1;
        if(distance > b.distance) return 1;
        return 0;
    }
};

public class TerrainModifier 
{
    TerrainManager terrain;

    int width;
    float voxelSize;
    Vector3 halfSize = new Vector3();
    IntVec3 chunkSize = new IntVec3();
    int submesh_height;
	/// <summary>
	/// Scratch flags reused by CoordinateModified, indexed like chunk.fourNeighbors.
	/// </summary>
	bool[] neighbors_to_update = new bool[4];
	
	public List<VoxelToDestroy> voxelsToDestroy;
	public Queue<EditVoxel> voxelsToEdit;

	/// <summary>
	/// Maps each chunk to the flags of its sub-meshes that need rebuilding; cleared at the start of
	/// each Update.
	/// </summary>
	Dictionary<TerrainChunk, bool[]> meshUpdates;

    public List<ExplosionVoxel> bigExplosion;
    public List<ExplosionVoxel> smallExplosion;
    public List<ExplosionVoxel> tinyExplosion;

	public TerrainModifier(TerrainManager in_terrain)
	{
        terrain = in_terrain;
        chunkSize.Set(terrain.data.chunkWidth, terrain.data.chunkHeight, terrain.data.chunkWidth);

        voxelSize = terrain.voxelSize;
        halfSize.Set(voxelSize * 0.5f, voxelSize * 0.5f, voxelSize * 0.5f);

        width = terrain.data.chunkWidth;
        // Rows per sub-mesh, by integer division.
        submesh_height = terrain.data.chunkHeight / TerrainData.SUBMESHES;

		meshUpdates = new Dictionary<TerrainChunk, bool[]>(8);
		voxelsToEdit = new Queue<EditVoxel>(100);
		voxelsToDestroy = new List<VoxelToDestroy>(100);
        LoadExplosionOffsets(out bigExplosion, 6);
        LoadExplosionOffsets(out smallExplosion, 3);
        LoadExplosionOffsets(out tinyExplosion, 2);
	}

	public void Update()
	{
		// Destruction runs before creation, so a coordinate both destroyed and created in one
		// Update ends up with the created material.
		meshUpdates.Clear();

        UpdateDestruction();
        UpdateCreation();

		// Update dirty meshes
		foreach (KeyValuePair<TerrainChunk, bool[]> kvp in meshUpdates)
		{
            terrain.EnqueueMeshUpdate(kvp.Key, kvp.Value, true);
		}
	}

    /// <summary>
    /// Collects every integer offset in the cube from -radius to radius whose length is at most
    /// radius, then sorts nearest first. For radius 2, (2,0,0) at distance 2 is kept but (2,1,0) at
    /// about 2.24 is not. The centre gets a zero impulse because normalizing a zero vector yields
    /// zero, and List.Sort is unstable, so offsets at equal distance have no fixed order.
    /// </summary>
    void LoadExplosionOffsets(out List<ExplosionVoxel> voxels, int radius)
    {
        int r = radius;
        voxels = new List<ExplosionVoxel>();
        
        IntVec3 coord = IntVec3.Zero();
        
        for(coord.x = -r; coord.x <= r; coord.x++)
        {
            for(coord.y = -r; coord.y <= r; coord.y++)
            {
                for(coord.z = -r; coord.z <= r; coord.z++)
                {
                    Vector3 dir = coord.AsVector3();
                    float d = dir.magnitude;
                    if (d <= radius)
                    {
                        Vector3 impulse = dir.normalized * 1f;
                        ExplosionVoxel voxel = new ExplosionVoxel(coord, d, impulse);
                        voxels.Add(voxel);
                    }
                }
            }
        }

        // Boom boom shaka-laka
        voxels.Sort(delegate(ExplosionVoxel a, ExplosionVoxel b) {
            return a.CompareTo(b);
        });
    }

    void LoadExplosionVoxelShape(out VoxelModel model, string resourceName)
    {
        model = new VoxelModel();
        TextAsset voxelAsset =  Resources.Load<TextAsset>(resourceName);
        if(voxelAsset != null)
        {
            model.LoadVoxels(voxelAsset);
        }
        else
        {
            Debug.LogError("Missing voxel asset used for explosion shape");
            return;
        }
    }

	void CoordinateModified(IntVec3 coord, TerrainChunk chunk)
	{
		// Find which submesh our change has happened in, 
		// mark it for an update.
		// If we're on a submesh border, mark the next/before one for an
		// update too.
		bool[] submeshUpdates;

		// A chunk seen earlier in this Update reuses its array, so flags accumulate.
		if (!meshUpdates.TryGetValue(chunk, out submeshUpdates))
		{
			submeshUpdates = new bool[TerrainData.SUBMESHES];
		}

		// With submesh_height 32, y = 64 gives index 2 and rem 0, so sub-mesh 1 is flagged too; y
		// = 63 gives index 1 and rem 31, so sub-mesh 2 is flagged. coord.y must be at least 0 and
		// below SUBMESHES times submesh_height, or index falls outside the array.
		int index = coord.y / submesh_height;
		int rem = coord.y % submesh_height;

		submeshUpdates[index] = true;
		if (rem == 0 && index > 0)
		{
			submeshUpdates[index - 1] = true;
		}
		if (rem == (submesh_height - 1) && index < TerrainData.SUBMESHES - 1)
		{
			submeshUpdates[index + 1] = true;
		}

		// Needed to store a newly created array; for an existing one it rewrites the same
		// reference.
		meshUpdates[chunk] = submeshUpdates;

		// Check if we're on the extremities of our chunk, which would require
		// that a mesh in our neighbour chunk is updated.
        for (int i = 0; i < 4; ++i) neighbors_to_update[i] = false;
		// Edges map to neighbour slots: x = 0 to slot 3, x = width-1 to 1, z = 0 to 2 and z =
		// width-1 to 0, so a corner voxel flags two neighbours.
		if (coord.x == 0)
		{
			neighbors_to_update[3] = true;
		}
		if (coord.x == width - 1)
		{
			neighbors_to_update[1] = true;
		}
		if (coord.z == 0)
		{
			neighbors_to_update[2] = true;
		}
		if (coord.z == width - 1)
		{
			neighbors_to_update[0] = true;
		}
		
		// Mark update of submesh in neighbour chunks.
		for (int i = 0; i < 4; ++i)
		{
			if (neighbors_to_update[i])
			{
				TerrainChunk neighbourChunk = chunk.fourNeighbors[i];

				if (neighbourChunk == null)
				{
					continue;
				}
				if (!meshUpdates.TryGetValue(neighbourChunk, out submeshUpdates))
				{
					submeshUpdates = new bool[TerrainData.SUBMESHES];
				}

				// A neighbour gets only the same sub-mesh index, not the adjacent ones.
				submeshUpdates[index] = true;

				meshUpdates[neighbourChunk] = submeshUpdates;
			}
		}
	}

    void UpdateCreation()
    {
        // Only the edits queued at the start are applied; any enqueued meanwhile wait for the next
        // Update.
        int editCount = voxelsToEdit.Count;
        for(int i=0; i < editCount; i++) 
        {
            EditVoxel voxelCreated = voxelsToEdit.Dequeue();
			
			voxelCreated.chunk.voxels.EditVoxel(voxelCreated.coord, voxelCreated.material);
			CoordinateModified(voxelCreated.coord, voxelCreated.chunk);
        }
    }

    void UpdateDestruction()
    {
        float impulseScale = 3f;

        // Count is read on each pass, so entries added during the loop are also handled before the
        // Clear.
        for(int i = 0; i < voxelsToDestroy.Count; i++)
        {
            VoxelToDestroy voxelDestroyed = voxelsToDestroy[i];
			
			byte material = voxelDestroyed.chunk.voxels.EditVoxel(voxelDestroyed.coord, 0);

			// A zero result means no mesh update and nothing spawned.
			if (material == 0)
			{
				continue;
			}

			CoordinateModified(voxelDestroyed.coord, voxelDestroyed.chunk);

			// World-space centre of the voxel: coord (2,5,0) with voxelSize 0.5 and wsMin (10,0,0)
			// gives (11.25, 2.75, 0.25).
			Vector3 center = voxelDestroyed.coord.AsVector3() * voxelSize + halfSize + voxelDestroyed.chunk.wsMin;
			Vector3 impulse = voxelDestroyed.impulse * impulseScale;
			GameObject spawned;

			// The listed material ids spawn a pooled collectable with its type and amount, and
			// some also tint a child light; any other material spawns plain debris only when
			// spawnDebris is set.
			switch (material)
			{
				case 86:
					spawned = ObjectPool.instance.GetObjectFromPool(PooledType.TERRAIN_LOOT, center, true);
					spawned.GetComponent<TerrainDebris>().SetMaterialAndImpulse(material, impulse);
					spawned.GetComponent<CollectableItem>().Init(Collectables.ADAMANT, 100, impulse);
					spawned.GetComponentInChildren<Light>().color = SpellType.EARTH_COLOR;
					break;
				case 78:
					spawned = ObjectPool.instance.GetObjectFromPool(PooledType.TERRAIN_LOOT, center, true);
					spawned.GetComponent<TerrainDebris>().SetMaterialAndImpulse(material, impulse);
					spawned.GetComponent<CollectableItem>().Init(Collectables.FLAMESTONE, 100, impulse);
					spawned.GetComponentInChildren<Light>().color = SpellType.FIRE_COLOR;
					break;
				case 94:
					spawned = ObjectPool.instance.GetObjectFromPool(PooledType.TERRAIN_LOOT, center, true);
					spawned.GetComponent<TerrainDebris>().SetMaterialAndImpulse(material, impulse);
					spawned.GetComponent<CollectableItem>().Init(Collectables.MANA, 10, impulse);
					spawned.GetComponentInChildren<Light>().color = SpellType.ENERGY_COLOR;
					break;
				case 87:
					spawned = ObjectPool.instance.GetObjectFromPool(PooledType.TERRAIN_LOOT, center, true);
					spawned.GetComponent<TerrainDebris>().SetMaterialAndImpulse(material, impulse);
					spawned.GetComponent<CollectableItem>().Init(Collectables.BITUMEN, 1, impulse);
					spawned.GetComponentInChildren<Light>().color = SpellType.FIRE_COLOR;
					break;
				case 85:
					spawned = ObjectPool.instance.GetObjectFromPool(PooledType.RUBY_SHARD, center, true);
					spawned.GetComponent<CollectableItem>().Init(Collectables.RUBY_SHARD, 1, impulse);
					break;
				case 93:
					spawned = ObjectPool.instance.GetObjectFromPool(PooledType.DIAMOND_SHARD, center, true);
					spawned.GetComponent<CollectableItem>().Init(Collectables.DIAMOND_SHARD, 1, impulse);
					break;
				case 77:
					spawned = ObjectPool.instance.GetObjectFromPool(PooledType.EMERALD_SHARD, center, true);
					spawned.GetComponent<CollectableItem>().Init(Collectables.EMERALD_SHARD, 1, impulse);
					break;
				default:
					// Spawn debris with that material, and move it?
					if (voxelDestroyed.spawnDebris)
					{
						GameObject debris = ObjectPool.instance.GetObjectFromPool(PooledType.TERRAIN_DEBRIS, center, true);
						debris.GetComponent<TerrainDebris>().SetMaterialAndImpulse(material, impulse);
					}
					break;
			}
        }

        // Emptying the list means each queued destruction is applied once.
        voxelsToDestroy.Clear();
    }
}
