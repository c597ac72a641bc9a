/// <summary>
/// One queued path request for the pathfinder's worker: the flat or the sticky path to fill, and
/// the update id it was queued under (older ids are abandoned).
/// </summary>
public class PathJob
{
	public VoxelPathFlat path;
	public VoxelPathSticky path_sticky;
	public int update_id;

	public PathJob(VoxelPathFlat p, int id)
	{
		path = p;
		update_id = id;
	}

	public PathJob(VoxelPathSticky p, int id)
	{
		path_sticky = p;
		update_id = id;
	}
}
