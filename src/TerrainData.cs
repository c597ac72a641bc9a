/*
 * Builds a fixed grid of terrain chunks, links each chunk to the neighbors that exist, then
 * allocates chunk data one at a time over later frames. Awake records the static instance, loads
 * three LOD materials and calls Initialize unless it has already run. Initialize fills allChunks
 * and a queue. Update then pulls one chunk from the queue per 0.05 s interval, allocates its data
 * and publishes it in readyChunks. readyChunks is written and iterated only inside a lock on
 * itself, so ResetAllAllocatedChunks sees only chunks whose allocation has finished.
 */
using UnityEngine;
using System.Collections;
using radium;
using Material = UnityEngine.Material;
using System.Collections.Generic;

/// <summary>
/// TerrainData is a singleton containing all terrain-related data (obviously).
/// 
/// Think of it as a world manager.
/// </summary>
public class TerrainData : MonoBehaviour
{
	public static TerrainData instance;

	/* Graphics */
	[HideInInspector] public Material lod0Material;
	[HideInInspector] public Material lod1Material;
	[HideInInspector] public Material lod2Material;

	/* Terrain information */
	[HideInInspector] public int numChunks;

	private int worldWidth;
	private int worldHeight;

	/* Chunk information */
	public int chunkWidth = 32;
	public int chunkHeight = 256;

	public int chunksAlongX = 25;
	public int chunksAlongY = 1;
	public int chunksAlongZ = 25;
	
	[HideInInspector] public IntVec3 chunkDim;
	[HideInInspector] public Vector3 chunkSize;
	[HideInInspector] public float invVoxelSize;

	[HideInInspector] public Vector3 invChunkDim;

	private IntVec3 currentChunkCoord;

	public static int SUBMESHES = 8;

	public float voxelSize = 0.75f;
	
	[HideInInspector] public Vector3 halfVoxel;
	
	[HideInInspector] public bool initialized;
	[HideInInspector] public bool allocationComplete;
	private float timeSinceAllocation;

	private void Awake()
	{
		instance = this;
		lod0Material = Resources.Load<Material>("materials/lod_0_terrain_mat");
		lod1Material = Resources.Load<Material>("materials/lod_1_terrain_mat");
		lod2Material = Resources.Load<Material>("materials/lod_2_terrain_mat");


		// Skips the rebuild when Initialize already ran, since a second call would recreate every
		// chunk, dictionary and queue.
		if (!initialized)
		{
			Initialize();
		}

		DontDestroyOnLoad(gameObject);
	}

	public Dictionary<IntVec3, TerrainChunk> allChunks;
	private Queue<TerrainChunk> chunksToAllocate;

	public Dictionary<IntVec3, TerrainChunk> readyChunks;

	public void Initialize()
	{
		initialized = true;
		// At least 2 chunks along X and Z and 1 along Y are required, otherwise a bare exception
		// is thrown.
		if (chunksAlongX < 2 || chunksAlongY < 1 || chunksAlongZ < 2) throw new System.Exception();

		// Holds the reciprocal of a chunk's world size per axis; with the defaults 32*0.75 = 24
		// and 256*0.75 = 192, so x = z = 1/24 and y = 1/192.
		invChunkDim = new Vector3(chunkWidth * voxelSize, chunkHeight * voxelSize, chunkWidth * voxelSize);

		invChunkDim.x = 1 / invChunkDim.x;
		invChunkDim.y = 1 / invChunkDim.y;
		invChunkDim.z = 1 / invChunkDim.z;

		// Defaults give 25*1*25 = 625 chunks, used as the initial capacity of both dictionaries
		// and the queue.
		numChunks = chunksAlongX * chunksAlongY * chunksAlongZ;

		chunkDim = new IntVec3(chunkWidth, chunkHeight, chunkWidth);

		invVoxelSize = 1f / voxelSize;

		chunkSize = new Vector3(chunkWidth * voxelSize, chunkHeight * voxelSize, chunkWidth * voxelSize);

		halfVoxel = new Vector3(voxelSize * 0.5f, voxelSize * 0.5f, voxelSize * 0.5f);

		this.allChunks = new Dictionary<IntVec3, TerrainChunk>(numChunks, new IntVec3EqualityComparer());
		this.readyChunks = new Dictionary<IntVec3, TerrainChunk>(numChunks, new IntVec3EqualityComparer());
		this.chunksToAllocate = new Queue<TerrainChunk>(numChunks);

		/* Create all chunks and put them inside the dictionary */
		for (int x = 0; x < chunksAlongX; x++)
		{
			for (int y = 0; y < chunksAlongY; y++)
			{
				for (int z = 0; z < chunksAlongZ; z++)
				{
					IntVec3 chunkCoord = new IntVec3(x, y, z);
					TerrainChunk chunk = new TerrainChunk(chunkCoord, this);

					// Chunks are queued in x, then y, then z order, which is the order Update
					// allocates them.
					chunksToAllocate.Enqueue(chunk);

					allChunks[chunkCoord] = chunk;
				}
			}
		}

		// Linking runs only after every chunk is in allChunks, so any neighbor inside the grid is
		// found; coordinates past the grid edge are skipped and that slot stays unset.
		foreach (TerrainChunk chunk in chunksToAllocate)
		{
			// Set up chunk neighbors
			for (int i = 0; i < 4; i++)
			{
				IntVec3 neighborCoord = chunk.fourNeighborCoords[i];
				TerrainChunk neighbor = null;

				if (!allChunks.TryGetValue(neighborCoord, out neighbor))
				{
					continue;
				}

				chunk.fourNeighbors[i] = neighbor;
				// Mirrors the chunk link on the voxel containers so both hold the same neighbor
				// relation.
				chunk.voxels.fourNeighbors[i] = neighbor.voxels;
			}

			for (int i = 0; i < 8; i++)
			{
				IntVec3 neighborCoord = chunk.eightNeighborCoords[i];
				TerrainChunk neighbor = null;

				if (!allChunks.TryGetValue(neighborCoord, out neighbor))
				{
					continue;
				}

				chunk.eightNeighbors[i] = neighbor;
				chunk.voxels.eightNeighbors[i] = neighbor.voxels;
			}
		}

		// Restarts the allocation timer and flag so Update drains the freshly built queue.
		this.timeSinceAllocation = 0f;
		this.allocationComplete = false;
	}

	private void Update()
	{
		if (allocationComplete) return;

		timeSinceAllocation += Time.deltaTime;
		// With a steady deltaTime of 0.02 s the timer reads 0.02, 0.04, 0.06, so one chunk is
		// allocated every third frame.
		if (timeSinceAllocation > 0.05f)
		{
			AllocateChunk();
		}
	}

	private void AllocateChunk()
	{
		// Dequeue throws on an empty queue; setting allocationComplete when the count reaches zero
		// stops Update from calling this again.
		TerrainChunk chunk = chunksToAllocate.Dequeue();
		chunk.AllocateData();

		lock (readyChunks)
		{
			readyChunks[chunk.chunkCoord] = chunk;
		}

		timeSinceAllocation = 0f;

		if (chunksToAllocate.Count <= 0)
		{
			allocationComplete = true;
		}
	}

	/// <summary>
	/// Touches only chunks already allocated; chunks still waiting in the queue are not reset.
	/// </summary>
	public void ResetAllAllocatedChunks()
	{
		lock (readyChunks)
		{
			foreach (KeyValuePair<IntVec3, TerrainChunk> kvp in readyChunks)
			{
				kvp.Value.ResetChunk();
			}
		}
	}
}
