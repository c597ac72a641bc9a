using System.Collections;
using System.Collections.Generic;
using radium;

/// <summary>
/// The voxels of one chunk, a byte per voxel (0 is air), with a surface flag per voxel. The
/// layout is x fastest, then y, then z: index = x + width * (y + height * z). The "Outer" calls
/// take chunk-local positions that may lie in a horizontal neighbour, reached through
/// fourNeighbors (+z, +x, -z, -x) or eightNeighbors (clockwise from +z, diagonals included).
/// Positions above, below or beyond the neighbours read as air.
/// </summary>
public class VoxelContainer
{
	public int width;
	public int height;
	public int numVoxels;
	public float size;

	public byte[] rawVoxels;
	public BitArray onSurface;
	public bool surfaceStateInitialized;

	public VoxelContainer[] fourNeighbors = new VoxelContainer[4];
	public VoxelContainer[] eightNeighbors = new VoxelContainer[8];

	/// <summary>
	/// The arrays are allocated by the chunk (rawVoxels at once, onSurface when its data is
	/// allocated).
	/// </summary>
	public VoxelContainer(int in_width, int in_height, float in_size)
	{
		width = in_width;
		height = in_height;
		size = in_size;
		numVoxels = width * height * width;
	}

	public bool IsPosInBounds(IntVec3 p)
	{
		return p.x >= 0 && p.x < width && p.y >= 0 && p.y < height && p.z >= 0 && p.z < width;
	}

	public int PosToIndex(IntVec3 p)
	{
		return p.x + width * (p.y + height * p.z);
	}

	public IntVec3 IndexToPos(int i)
	{
		return new IntVec3(i % width, (i / width) % height, i / (width * height));
	}

	/// <summary>
	/// Air outside the chunk.
	/// </summary>
	public byte GetVoxel(IntVec3 p)
	{
		return IsPosInBounds(p) ? rawVoxels[PosToIndex(p)] : (byte)0;
	}

	/// <summary>
	/// Reads the nearest voxel inside the chunk.
	/// </summary>
	public byte GetVoxelClamped(IntVec3 p)
	{
		p.x = p.x < 0 ? 0 : (p.x >= width ? width - 1 : p.x);
		p.y = p.y < 0 ? 0 : (p.y >= height ? height - 1 : p.y);
		p.z = p.z < 0 ? 0 : (p.z >= width ? width - 1 : p.z);
		return rawVoxels[PosToIndex(p)];
	}

	/// <summary>
	/// Does nothing outside the chunk.
	/// </summary>
	public void SetVoxel(IntVec3 p, byte material)
	{
		if (IsPosInBounds(p)) {
			rawVoxels[PosToIndex(p)] = material;
		}
	}

	/// <summary>
	/// Sets a voxel after the chunk is finished (digging, building) and returns the material it
	/// held. Once surface flags exist, those of the voxel and its six neighbours are refreshed,
	/// across chunk borders too.
	/// </summary>
	public byte EditVoxel(IntVec3 p, byte material)
	{
		if (!IsPosInBounds(p)) {
			return 0;
		}
		int i = PosToIndex(p);
		byte old = rawVoxels[i];
		rawVoxels[i] = material;
		if (surfaceStateInitialized) {
			UpdateSurface(p);
			for (int n = 0; n < 6; n++) {
				IntVec3 q = p + sixOffsets[n];
				VoxelContainer c = Locate(ref q, eightNeighbors);
				if (c != null && c.surfaceStateInitialized) {
					c.UpdateSurface(q);
				}
			}
		}
		return old;
	}

	public byte GetVoxelOuterFour(IntVec3 p)
	{
		VoxelContainer c = Locate(ref p, fourNeighbors);
		return c == null ? (byte)0 : c.rawVoxels[c.PosToIndex(p)];
	}

	public byte GetVoxelOuterEight(IntVec3 p)
	{
		VoxelContainer c = Locate(ref p, eightNeighbors);
		return c == null ? (byte)0 : c.rawVoxels[c.PosToIndex(p)];
	}

	public bool GetVoxelSurfaceOuterFour(IntVec3 p)
	{
		VoxelContainer c = Locate(ref p, fourNeighbors);
		return c != null && c.onSurface != null && c.onSurface[c.PosToIndex(p)];
	}

	public bool GetVoxelSurfaceOuterEight(IntVec3 p)
	{
		VoxelContainer c = Locate(ref p, eightNeighbors);
		return c != null && c.onSurface != null && c.onSurface[c.PosToIndex(p)];
	}

	/// <summary>
	/// True for a solid voxel with air directly above it.
	/// </summary>
	public bool GetVoxelTopOuterEight(IntVec3 p)
	{
		if (GetVoxelOuterEight(p) == 0) {
			return false;
		}
		p.y += 1;
		return GetVoxelOuterEight(p) == 0;
	}

	/// <summary>
	/// Writes into this chunk or a neighbour. Without replace only air is filled.
	/// </summary>
	public void SetVoxelOuter(IntVec3 p, byte material, bool replace)
	{
		VoxelContainer c = Locate(ref p, eightNeighbors);
		if (c == null) {
			return;
		}
		int i = c.PosToIndex(p);
		if (replace || c.rawVoxels[i] == 0) {
			c.rawVoxels[i] = material;
		}
	}

	/// <summary>
	/// Writes into this chunk or a neighbour, only over the listed materials.
	/// </summary>
	public void ReplaceVoxelOuter(IntVec3 p, byte material, byte[] onlyThese)
	{
		VoxelContainer c = Locate(ref p, eightNeighbors);
		if (c == null) {
			return;
		}
		int i = c.PosToIndex(p);
		if (System.Array.IndexOf(onlyThese, c.rawVoxels[i]) >= 0) {
			c.rawVoxels[i] = material;
		}
	}

	/// <summary>
	/// Flags every solid voxel that has air or a transparent material on at least one of its six
	/// sides, reading the neighbouring chunks at the borders.
	/// </summary>
	public void InitializeSurfaceBlockState()
	{
		IntVec3 p = new IntVec3();
		for (p.z = 0; p.z < width; p.z++) {
			for (p.y = 0; p.y < height; p.y++) {
				for (p.x = 0; p.x < width; p.x++) {
					UpdateSurface(p);
				}
			}
		}
		surfaceStateInitialized = true;
	}

	/// <summary>
	/// Adds a collider request for each surface voxel inside the box (chunk-local, inclusive).
	/// worldOffset is the chunk's first voxel in world voxels.
	/// </summary>
	public void GetSurfaceCollidersInAABB(IntAABB aabb, IntVec3 worldOffset, ref List<ColliderToAdd> colliders)
	{
		IntVec3 p = new IntVec3();
		for (p.x = aabb.minX; p.x <= aabb.maxX; p.x++) {
			for (p.y = aabb.minY; p.y <= aabb.maxY; p.y++) {
				for (p.z = aabb.minZ; p.z <= aabb.maxZ; p.z++) {
					if (!IsPosInBounds(p)) {
						continue;
					}
					int i = PosToIndex(p);
					if (rawVoxels[i] == 0 || !onSurface[i]) {
						continue;
					}
					ColliderToAdd c = new ColliderToAdd();
					c.voxels = this;
					c.worldCoord = worldOffset + p;
					c.voxelIndex = i;
					colliders.Add(c);
				}
			}
		}
	}

	static readonly IntVec3[] sixOffsets = {
		IntVec3.PosX, IntVec3.NegX, IntVec3.PosY, IntVec3.NegY, IntVec3.PosZ, IntVec3.NegZ
	};

	/// <summary>
	/// Recomputes the surface flag of one voxel of this chunk.
	/// </summary>
	void UpdateSurface(IntVec3 p)
	{
		int i = PosToIndex(p);
		bool surface = false;
		if (rawVoxels[i] != 0) {
			for (int n = 0; n < 6 && !surface; n++) {
				surface = Vox.transparent[GetVoxelOuterFour(p + sixOffsets[n])];
			}
		}
		onSurface[i] = surface;
	}

	/// <summary>
	/// Finds the container holding p and makes p local to it, or returns null. ring is
	/// fourNeighbors (no diagonals) or eightNeighbors.
	/// </summary>
	VoxelContainer Locate(ref IntVec3 p, VoxelContainer[] ring)
	{
		if (p.y < 0 || p.y >= height) {
			return null;
		}
		int dx = p.x < 0 ? -1 : (p.x >= width ? 1 : 0);
		int dz = p.z < 0 ? -1 : (p.z >= width ? 1 : 0);
		if (dx == 0 && dz == 0) {
			return this;
		}
		p.x -= dx * width;
		p.z -= dz * width;
		if (p.x < 0 || p.x >= width || p.z < 0 || p.z >= width) {
			return null;
		}
		int n;
		if (ring.Length == 4) {
			if (dx != 0 && dz != 0) {
				return null;
			}
			n = dz == 1 ? 0 : (dx == 1 ? 1 : (dz == -1 ? 2 : 3));
		} else {
			// Clockwise from +z: (0,1) (1,1) (1,0) (1,-1) (0,-1) (-1,-1) (-1,0) (-1,1).
			n = dx == 0 ? (dz == 1 ? 0 : 4) : (dx == 1 ? 2 - dz : 6 + dz);
		}
		return ring[n];
	}
}
