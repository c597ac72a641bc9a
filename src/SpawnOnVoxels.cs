/*
 * Spawns copies of objectToSpawn one at a time on voxels near spawnOrigin. Every secondsPerSpawn
 * seconds, Update scans a box of voxels for one whose type is in blocksToSpawnOn and whose
 * neighbour in an allowed direction is empty. It places the object there under the PREFABS root
 * and passes that direction's orientation code to its VoxelMovement components. Start fixes the
 * allowed directions from directionToSpawnOn, and after maxToSpawn objects the component disables
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnOnVoxels : MonoBehaviour 
{
	public 	int 	maxToSpawn 	 		= 10;
	int 	num_spawned 		 	= 0;

	public GameObject spawnOrigin;
	public GameObject objectToSpawn;
	public float secondsPerSpawn;


	public BlockList blocksToSpawnOn;
	public Orientation directionToSpawnOn;
	public radium.IntVec3 spawnBox;


	float timeSinceSpawn;
	TerrainManager terrain;
	Transform PREFABS;


	// spawn offset class
	class SpawnOffset
	{
		public radium.IntVec3 dir;
		/// <summary>
		/// Start uses codes 0–5 for +X, -X, +Y, -Y, +Z and -Z.
		/// </summary>
		public byte orientation;

		public SpawnOffset( radium.IntVec3 vec, byte o )
		{
			dir 			= vec;
			orientation 	= o;
		}
	}

	List<SpawnOffset> offsetsToCheck = new List<SpawnOffset>();

	void Start()
	{
		terrain 				= TerrainManager.instance;
		PREFABS					= GameObject.Find("/PREFABS").transform;

		switch( directionToSpawnOn )
		{
			case Orientation.ONTOP:
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.PosY, 2 ) );
				break;
			case Orientation.BELOW:
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.NegY, 3 ) );
				break;
			case Orientation.ANY:
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.PosX, 0 ) );
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.NegX, 1 ) );
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.PosY, 2 ) );
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.NegY, 3 ) );
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.PosZ, 4 ) );
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.NegZ, 5 ) );
				break;
			case Orientation.SIDES:
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.PosX, 0 ) );
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.NegX, 1 ) );
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.PosZ, 4 ) );
				offsetsToCheck.Add( new SpawnOffset( radium.IntVec3.NegZ, 5 ) );
				break;
		}
	}

	void Update()
	{
		// Resetting num_spawned while disabling means that re-enabling the component spawns
		// another full batch of maxToSpawn.
		if( num_spawned >= maxToSpawn )
		{
			enabled = false;
			num_spawned = 0;
			return;
		}

		timeSinceSpawn += Time.deltaTime;


		if( timeSinceSpawn >= secondsPerSpawn )
		{
			// Checkout this spawns voxels for each block
			radium.IntVec3 spawn_coords 		= terrain.WorldSpaceToWorldVoxel( spawnOrigin.transform.position );
			bool spawned 					= false;

			// The bounds are half-open: spawnBox (2, 1, 2) scans x and z from -2 to 1 and y from
			// -1 to 0, giving 4 × 2 × 4 = 32 voxels. The scan order is fixed, so each tick takes
			// the first qualifying voxel, and the spawned flag stops all three loops after one
			// spawn.
			for( int x = -spawnBox.x; x < spawnBox.x && ! spawned; x++ )
			{
				for( int y = -spawnBox.y; y < spawnBox.y && ! spawned; y++ )
				{
					for( int z = -spawnBox.z; z < spawnBox.z && ! spawned; z++ )
					{
						radium.IntVec3 check_this_vec 	= spawn_coords + new radium.IntVec3( x, y, z );
						byte check_voxel_type 			= terrain.GetWorldVoxel( check_this_vec );

						// if the voxel is on the good list
						if( blocksToSpawnOn.HasType( check_voxel_type ) )
						{
							// check corresponding surface
							for( int i = 0; i < offsetsToCheck.Count; i++ )
							{
								radium.IntVec3 spawn_surface_vec = offsetsToCheck[i].dir + check_this_vec;


								// A value of 0 counts as empty. The object is placed at the solid
								// voxel's position, not at the empty neighbour's.
								if( terrain.GetWorldVoxel( spawn_surface_vec ) == 0 )
								{
									GameObject newFloridBauble 	= Instantiate( objectToSpawn, terrain.WorldVoxelToWorldSpace( check_this_vec ), Quaternion.identity ) as GameObject;
									newFloridBauble.transform.parent = PREFABS;

									// set its orientation
									VoxelMovement[] newMovement = newFloridBauble.GetComponentsInChildren<VoxelMovement>() ;
									foreach( VoxelMovement movement in newMovement )
									{
										movement.orientation = offsetsToCheck[i].orientation;
									}

									num_spawned += 1;

									spawned = true;	// we spawned one
									break;
								}
							}

						}
						// else nothing to spawn here, continue to next block
					}
				}
			}

			// The timer resets whether or not anything spawned, so a failed scan waits a full
			// interval before retrying.
			timeSinceSpawn = 0.0f;
		}
	}
}
