/*
 * Byte-cornered box with a material; Contains is inclusive on both ends of every axis, so min
 * equal to max holds exactly one voxel.
 */
using UnityEngine;
using radium;

namespace VoxTools
{
	public struct VoxelAABB
	{
		public ByteVec3 min;
		public ByteVec3 max;
		public byte material;
		
		public VoxelAABB(IntVec3 in_min, IntVec3 in_max, byte in_mat)
		{
			min = new ByteVec3(in_min);
			max = new ByteVec3(in_max);
			material = in_mat;
		}
		
		public bool Contains(IntVec3 pos)
		{
			return pos.x <= max.x &&
				   pos.x >= min.x &&
				   pos.y <= max.y &&
				   pos.y >= min.y &&
				   pos.z <= max.z &&
				   pos.z >= min.z;
		}
	}
}
