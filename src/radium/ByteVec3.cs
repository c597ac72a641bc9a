namespace radium
{
	/// <summary>
	/// A voxel coordinate stored in bytes, so each component must lie from 0 to 255.
	/// </summary>
	public struct ByteVec3
	{
		public byte x, y, z;

		public ByteVec3(IntVec3 v)
		{
			x = (byte)v.x;
			y = (byte)v.y;
			z = (byte)v.z;
		}
	}
}
