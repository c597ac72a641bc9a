/*
 * Keeps a scattered prefab registered with the active terrain chunk that contains prefabRoot, and
 * mirrors that chunk's renderPrefabs flag in its own active state. Moving prefabs recheck their
 * chunk every secondsPerUpdate seconds, while static ones recheck only when enabled.
 */
using UnityEngine;

public class ScatteredPrefab : MonoBehaviour 
{
	[Header("Update Settings")]
	public bool						prefabCanMove;
	public Transform				prefabRoot;

	[Header("Destroyed With Voxel")]
	public bool						isAttachedToVoxel;

	[Header("Parent Chunk")]
	float							secondsPerUpdate = 4.0f;
	float							timeSinceUpdate  = 0.0f;
	public radium.IntVec3			parentChunkCoord;
	TerrainChunk					parentChunk;
	TerrainManager					terrain;

	
	[Header("Shape Settings")]
	public bool						useAutomaticBounds = true;
	public radium.IntVec3			min = new radium.IntVec3();
	public radium.IntVec3			max = new radium.IntVec3();

	void Awake()
	{
		terrain = TerrainManager.instance;

		// Falls back to this object's transform when no root is assigned.
		if( prefabRoot == null )
			prefabRoot = transform;
	}

	void OnEnable()
	{
		UpdateParentChunk();

		if( parentChunk != null )
		{
			// stay active with the chunk
			gameObject.SetActive( parentChunk.renderPrefabs );
		}

		timeSinceUpdate = 0.0f;
	}

	void OnDestroy()
	{
		DeregisterFromChunk();
	}

	/// <summary>
	/// Once the object is deactivated because its chunk hides prefabs, Update stops running, so a
	/// moving prefab is rechecked only when OnEnable runs again.
	/// </summary>
	void Update()
	{
		if( ! prefabCanMove )
			return;  // should never have an update loop otherwise.

		timeSinceUpdate += Time.deltaTime;
		if( timeSinceUpdate > secondsPerUpdate )
			UpdateParentChunk();
	}

	void UpdateParentChunk()
	{
		// update time
		timeSinceUpdate = 0.0f;

		// get chunk coord
		radium.IntVec3 newParentChunkCoord = terrain.WorldSpaceToChunkCoord( prefabRoot.position );
		// Re-registers only when the coordinate changed or no chunk is held, so the prefab is not
		// added twice to the same chunk. Deregistering first keeps the old chunk from holding it.
		// If the new chunk is not active, TryGetValue leaves parentChunk null and the next check
		// retries.
		if( parentChunkCoord != newParentChunkCoord || parentChunk == null )
		{
			parentChunkCoord = newParentChunkCoord;
			DeregisterFromChunk();	// remove from the old parent
			if( terrain.chunks_active.TryGetValue( newParentChunkCoord, out parentChunk ) )
				parentChunk.scatteredPrefabs.Add( this );
		}

		// stay active with the chunk
		if( parentChunk != null )
		{
			gameObject.SetActive( parentChunk.renderPrefabs );
		}
	}

	void DeregisterFromChunk()
	{
		if( parentChunk != null )
			parentChunk.RemovePrefab( this );
	}
}
