using radium;

/// <summary>
/// Groups a voxel container, a world coordinate and a voxel index.
/// </summary>
public struct ColliderToAdd
{
	public VoxelContainer voxels;
	public IntVec3 worldCoord;
	public int voxelIndex;
}
