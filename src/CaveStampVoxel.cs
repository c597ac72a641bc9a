using radium;

/// <summary>
/// Pairs an integer voxel position with its distance to the origin.
/// </summary>
public struct CaveStampVoxel
{
    public IntVec3 pos;
    public float distToOrigin;
}
