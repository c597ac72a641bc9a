/// <summary>
/// One cell of a greedy-meshing slice: the face material (negative for a face pointing along -d,
/// 0 for none) and the ambient occlusion level 0-3 at each corner. Cells merge into one quad only
/// when they are equal in every field.
/// </summary>
public struct MeshSliceQuad
{
	public int mat;
	public int a00, a01, a11, a10;

	public static bool operator ==(MeshSliceQuad a, MeshSliceQuad b)
	{
		return a.mat == b.mat && a.a00 == b.a00 && a.a01 == b.a01 && a.a11 == b.a11 && a.a10 == b.a10;
	}

	public static bool operator !=(MeshSliceQuad a, MeshSliceQuad b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is MeshSliceQuad && this == (MeshSliceQuad)obj;
	}

	public override int GetHashCode()
	{
		return mat ^ (a00 << 8) ^ (a01 << 10) ^ (a11 << 12) ^ (a10 << 14);
	}
}
