using radium;

/// <summary>
/// How a VoxelMovement agent paths: the surface it moves on, the altitude band (voxel y) it keeps
/// to, and the voxel offsets from a path cell that must be empty for it to fit.
/// </summary>
[System.Serializable]
public class PathSettings
{
	public enum PathSurface
	{
		FLAT,
		FLYING,
		STICKY
	}

	public PathSurface pathSurface = PathSurface.FLAT;
	public int minAltitude = 0;
	public int maxAltitude = 1000;
	/// <summary>Height in voxels of the default collision column.</summary>
	public int height = 1;
	public IntVec3[] collision;

	/// <summary>
	/// Unless collision was set already, it becomes a column of height voxels above the cell.
	/// </summary>
	public void LoadCollision()
	{
		if (collision != null && collision.Length > 0) return;
		collision = new IntVec3[height];
		for (int i = 0; i < height; i++)
			collision[i] = new IntVec3(0, i, 0);
	}
}
