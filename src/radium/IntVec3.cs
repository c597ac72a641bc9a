using UnityEngine;

namespace radium
{
	/// <summary>
	/// An integer 3D vector for voxel and chunk coordinates. It is a value type, so copies and
	/// array elements are changed in place.
	/// </summary>
	[System.Serializable]
	public struct IntVec3
	{
		public int x, y, z;

		public static readonly IntVec3 PosX = new IntVec3(1, 0, 0);
		public static readonly IntVec3 NegX = new IntVec3(-1, 0, 0);
		public static readonly IntVec3 PosY = new IntVec3(0, 1, 0);
		public static readonly IntVec3 NegY = new IntVec3(0, -1, 0);
		public static readonly IntVec3 PosZ = new IntVec3(0, 0, 1);
		public static readonly IntVec3 NegZ = new IntVec3(0, 0, -1);

		public IntVec3(int in_x, int in_y, int in_z)
		{
			x = in_x;
			y = in_y;
			z = in_z;
		}

		/// <summary>
		/// Floors each component, so a point maps to the voxel that contains it, as
		/// Mathf.FloorToInt does elsewhere for world to voxel conversions.
		/// </summary>
		public IntVec3(Vector3 v)
		{
			x = Mathf.FloorToInt(v.x);
			y = Mathf.FloorToInt(v.y);
			z = Mathf.FloorToInt(v.z);
		}

		public void Set(int in_x, int in_y, int in_z)
		{
			x = in_x;
			y = in_y;
			z = in_z;
		}

		public void Set(IntVec3 v)
		{
			this = v;
		}

		public void Set(Vector3 v)
		{
			this = new IntVec3(v);
		}

		/// <summary>
		/// 0 is x, 1 is y and 2 is z.
		/// </summary>
		public int this[int i]
		{
			get { return i == 0 ? x : (i == 1 ? y : z); }
			set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
		}

		public static IntVec3 Zero()
		{
			return new IntVec3(0, 0, 0);
		}

		public Vector3 AsVector3()
		{
			return new Vector3(x, y, z);
		}

		public int SqLength()
		{
			return x * x + y * y + z * z;
		}

		public float Magnitude()
		{
			return Mathf.Sqrt(SqLength());
		}

		public int SqDistanceTo(IntVec3 o)
		{
			return (this - o).SqLength();
		}

		/// <summary>
		/// The largest absolute component, the Chebyshev length.
		/// </summary>
		public int GreatestAbsValue()
		{
			return Mathf.Max(Mathf.Abs(x), Mathf.Max(Mathf.Abs(y), Mathf.Abs(z)));
		}

		public static IntVec3 operator +(IntVec3 a, IntVec3 b) { return new IntVec3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static IntVec3 operator -(IntVec3 a, IntVec3 b) { return new IntVec3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static IntVec3 operator *(IntVec3 a, int s) { return new IntVec3(a.x * s, a.y * s, a.z * s); }
		/// <summary>
		/// Component-wise product, e.g. a chunk coordinate times the chunk dimensions.
		/// </summary>
		public static IntVec3 operator *(IntVec3 a, IntVec3 b) { return new IntVec3(a.x * b.x, a.y * b.y, a.z * b.z); }
		/// <summary>
		/// Integer division, truncating toward zero.
		/// </summary>
		public static IntVec3 operator /(IntVec3 a, int s) { return new IntVec3(a.x / s, a.y / s, a.z / s); }
		public static bool operator ==(IntVec3 a, IntVec3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=(IntVec3 a, IntVec3 b) { return !(a == b); }

		public override bool Equals(object obj)
		{
			return obj is IntVec3 && this == (IntVec3)obj;
		}

		/// <summary>
		/// Mixes the components with large primes so neighbouring coordinates give well spread
		/// values; it keys dictionaries and seeds Random per chunk.
		/// </summary>
		public override int GetHashCode()
		{
			return unchecked((x * 73856093) ^ (y * 19349663) ^ (z * 83492791));
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	/// <summary>
	/// Compares IntVec3 keys without boxing.
	/// </summary>
	public class IntVec3EqualityComparer : System.Collections.Generic.IEqualityComparer<IntVec3>
	{
		public bool Equals(IntVec3 a, IntVec3 b)
		{
			return a == b;
		}

		public int GetHashCode(IntVec3 v)
		{
			return v.GetHashCode();
		}
	}
}
