namespace radium
{
	/// <summary>
	/// An integer vector on the horizontal plane, holding x and z.
	/// </summary>
	[System.Serializable]
	public struct IntVec2
	{
		public int x, z;

		public IntVec2(int in_x, int in_z)
		{
			x = in_x;
			z = in_z;
		}

		/// <summary>
		/// Truncates toward zero, as an int cast does.
		/// </summary>
		public IntVec2(float in_x, float in_z)
		{
			x = (int)in_x;
			z = (int)in_z;
		}

		public void Set(int in_x, int in_z)
		{
			x = in_x;
			z = in_z;
		}

		public int SqDistanceTo(IntVec2 o)
		{
			int dx = x - o.x, dz = z - o.z;
			return dx * dx + dz * dz;
		}

		/// <summary>
		/// Horizontal distance only; the y of the other vector is ignored.
		/// </summary>
		public int SqDistanceTo(IntVec3 o)
		{
			int dx = x - o.x, dz = z - o.z;
			return dx * dx + dz * dz;
		}
	}
}
