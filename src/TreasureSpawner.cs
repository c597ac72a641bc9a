/*
 * Places treasure chests in terrain chunks as they finish generating. ChunkDone queues each chunk
 * coordinate once, Update handles one queued chunk per frame, and the component destroys itself
 * when the queue is empty after TerrainDone has been called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasureSpawner : MonoBehaviour 
{
	private Queue<TerrainChunk> chunksNeedTreasure;
	private TerrainManager terrain;
	private bool terrainDone;
	private Transform prefabs;
	private Dictionary<radium.IntVec3, bool> chunksQueued;

	void Start()
	{
		chunksNeedTreasure = new Queue<TerrainChunk>();
		chunksQueued = new Dictionary<radium.IntVec3, bool>();
		terrain = TerrainManager.instance;

		terrain.AddCallbackChunkDone(new TerrainManager.OnChunkDoneEvent(ChunkDone));
		terrain.AddCallbackTerrainDone(new TerrainManager.OnTerrainDoneEvent(TerrainDone));

		prefabs = GameObject.Find("/PREFABS").transform;
	}

	void Update()
	{
		if(chunksNeedTreasure.Count == 0)
		{
			if(terrainDone)
			{
				Object.Destroy(gameObject);
			}
			return;
		}

		TerrainChunk chunk = chunksNeedTreasure.Dequeue();
		VoxelContainer voxelcontainer = chunk.voxels;

		// Every voxel with this raw value is cleared from the terrain and replaced by a pooled
		// chest.
		byte voxelType = 79;
		for(int i = 0; i< voxelcontainer.numVoxels; i++)
		{
			if(voxelcontainer.rawVoxels[i] != voxelType)
				continue;

			radium.IntVec3 p = voxelcontainer.IndexToPos(i);
			
			radium.IntVec3 wsV = chunk.VoxelToWorldVoxel(p);
			terrain.EditTerrain(wsV, 0);
			p.y -= 1;
			// The chest stands on the voxel below: with halfVoxel (0.5, 0.5, 0.5) it goes at that
			// voxel's world position plus (0.5, 1, 0.5).
			Vector3 ws = chunk.VoxelToWorldSpace(p);
			ws += terrain.data.halfVoxel;
			ws.y += terrain.data.halfVoxel.y;

			GameObject obj = ObjectPool.instance.GetObjectFromPool(PooledType.TREASURE_CHEST, ws, false);
			obj.SetActive(true);
			obj.gameObject.transform.parent = prefabs;
		}
	}

	public void ChunkDone(TerrainChunk chunk)
	{
		if(chunksQueued.ContainsKey(chunk.chunkCoord))
			return;

		chunksQueued[chunk.chunkCoord] = true;
		chunksNeedTreasure.Enqueue(chunk);
	}

	public void TerrainDone()
	{
		terrainDone = true;
	}
}
