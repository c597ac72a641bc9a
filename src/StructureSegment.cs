using UnityEngine;
using radium;
using VoxelArrays;

/// <summary>
/// defines a segment of a voxel structure that can be stamped to any terrain
/// </summary>

public class StructureSegment {
	/// <summary>
	/// Endpoints of the segment in the space the structure is stamped into.
	/// </summary>
	public Vector3 start;
	public Vector3 end;

	public StructureSegment(Vector3 a, Vector3 b) {
		start = a;
		end = b;
	}
}
