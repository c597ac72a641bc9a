using UnityEngine;
using radium;

/// <summary>
/// A path the pathfinder fills on its worker thread and VoxelMovement walks. Positions are voxel
/// indices scaled by voxel_size plus half_voxel.
/// </summary>
public abstract class VoxelPathBase
{
	public PathSettings settings;
	public int latest_update_id;
	public int updatesInProgress;
	public int num_steps;
	public float voxel_size;
	public Vector3 half_voxel;

	public VoxelPathBase(PathSettings s)
	{
		settings = s;
		voxel_size = TerrainManager.instance.data.voxelSize;
		half_voxel = TerrainManager.instance.data.halfVoxel;
	}

	public abstract Vector3 GetPosition(float dist, out Vector3 tangent, out Vector3 normal, out IntVec3 block, out byte orientation, out bool atEnd);

	public abstract Vector3 GetStartPosition();

	public abstract Vector3 GetPosition(int step);
}
