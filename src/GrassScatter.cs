/// <summary>
/// Grass blades scattered on grass voxels.
/// </summary>
public static class GrassScatter
{
	/// <summary>
	/// The number of grass blade model sets; a blade's model index lies from 0 to NUM_SETS - 1.
	/// </summary>
	public const int NUM_SETS = 4;
}
