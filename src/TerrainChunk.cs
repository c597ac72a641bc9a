/*
 * Holds one terrain chunk's voxel bytes, per-voxel lighting, submeshes, scattered prefab and grass
 * data, its world placement and links to neighboring chunks. The constructor fixes placement and
 * neighbor coordinates and allocates the voxel bytes. AllocateData must then run before
 * ResetChunk, UpdateLightTexture, GenerateGrassPositions or the prefab methods, because they use
 * the lighting array, texture, submeshes and lists that it creates. The boolean progress flags are
 * read by the neighbor checks of surrounding chunks. Lighting bytes use the tiled 512x512 layout
 * from PosToLightingIdx, which the texture upload, light lookups and grass light indices all
 * share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using radium;
using Material = UnityEngine.Material;

public class TerrainChunk
{
	/// <summary>
	/// ResetChunk writes this floor value into every lighting byte, so each voxel starts at this
	/// level until lighting overwrites it.
	/// </summary>
	public static byte AO_MIN_LEVEL = 20;
	
	TerrainData terrainData;
	public VoxelContainer voxels;
	public byte[] voxelLighting;
	Texture2D lightMap;
	public TerrainMesh[] meshes;

	// acceleration booleans
	public bool terrainVoxelsFilled = false;
	/// <summary>
	/// NeighborScatteringDone on adjacent chunks reads this flag, and NeighborTerrainFilled reads
	/// terrainVoxelsFilled in the same way.
	/// </summary>
	public bool allVoxelsFilled = false;
	public bool isEmpty = false;
	public bool hasVines = false;
	public bool hasLighting = false;
	public bool hasPrefabs = false;
	public bool renderPrefabs = false;

	// locks
	public object threadLock = new object();
	/// <summary>
	/// GetAllNeighborsLit holds this lock while it reads neighborIsLit.
	/// </summary>
	public object lightLock = new object();
	public object meshLock = new object();

	// prefab instances
	public List<ScatteredPrefab> scatteredPrefabs;
	public List<GrassLocation> grassLocations;

	public bool grassMeshNeedsUpdated = false;
	public bool readyToMesh = false;

	private int submeshes;
	private int submeshHeight;
	private float invVoxelSize;
	private float voxelSize;
	private int width;
	private int height;

	private float worldWidth;
	private float worldHeight;

	/// <summary>
	/// One flag per submesh; ResetChunk clears all of them.
	/// </summary>
	public bool[] submeshEmpty = new bool[TerrainData.SUBMESHES];
	public IntVec3 chunkCoord;
	public Vector2 center2D;
	public string name;
	public IntVec3 wsOffset;
	public Vector3 wsMin;
	public Vector3 wsMax;
	public Matrix4x4 matrix;
	public float distToCam;
	public int lodLevel;
	public Material lod0Mat;
	public Material lod1Mat;
	/// <summary>
	/// Indexed like eightNeighbors; GetAllNeighborsLit reads it under lightLock.
	/// </summary>
	public bool[] neighborIsLit = new bool[8];
	public List<VoxelAssetLocation> voxelModelLocations;
	public List<IntVec3> voxelStructureOrigins;
	/// <summary>
	/// Index 0 is +z, 1 is +x, 2 is -z and 3 is -x, matching the slots GetChunk returns; these are
	/// eightNeighborCoords entries 0, 2, 4 and 6.
	/// </summary>
	public IntVec3[] fourNeighborCoords = new IntVec3[4];
    public TerrainChunk[] fourNeighbors = new TerrainChunk[4];
	/// <summary>
	/// Clockwise seen from above with +x right and +z up, starting at +z: N, NE, E, SE, S, SW, W,
	/// NW.
	/// </summary>
	public IntVec3[] eightNeighborCoords = new IntVec3[8];
	/// <summary>
	/// The neighbor checks treat a null slot as absent rather than as unfinished.
	/// </summary>
	public TerrainChunk[] eightNeighbors = new TerrainChunk[8];

	public TerrainChunk(IntVec3 in_chunk_coord, TerrainData in_terrain)
	{	
		terrainData = in_terrain;
		name = in_chunk_coord.ToString();
		lod0Mat = new Material(terrainData.lod0Material);
		lod1Mat = new Material(terrainData.lod1Material);
		
		width = terrainData.chunkWidth;
		height = terrainData.chunkHeight;
		submeshes = TerrainData.SUBMESHES;
		// Integer division, so for example a height of 256 with 4 submeshes gives 64 rows each.
		submeshHeight = height / submeshes;
		voxelSize =	 terrainData.voxelSize;
		invVoxelSize = 1.0f / terrainData.voxelSize;
		
		worldWidth = terrainData.voxelSize * terrainData.chunkWidth;
		worldHeight = terrainData.voxelSize * terrainData.chunkHeight;
		
		voxels = new VoxelContainer(terrainData.chunkWidth, terrainData.chunkHeight, terrainData.voxelSize);
		
		chunkCoord = in_chunk_coord;
		
		// w = 1 lets this vector serve as the translation column of matrix; with voxelSize 0.5 and
		// chunkWidth 32, worldWidth is 16 and chunk (2, 0, -1) lands at (32, 0, -16).
		Vector4 world_pos = new Vector4(
			chunkCoord.x * worldWidth,
			chunkCoord.y * worldHeight,
			chunkCoord.z * worldWidth,
			1);
		wsMin = world_pos;
		wsMax = wsMin + terrainData.chunkSize;
		center2D = new Vector2(wsMin.x + terrainData.chunkSize.x * 0.5f, wsMin.z + terrainData.chunkSize.z * 0.5f);
		matrix = Matrix4x4.identity;
		matrix.SetColumn (3, world_pos);

		// Offset in voxel units that VoxelToWorldVoxel adds; its y is 0, so only x and z shift.
		wsOffset = new IntVec3(chunkCoord.x * terrainData.chunkWidth,
		                          		 0,
		                          		 chunkCoord.z * terrainData.chunkWidth);
		
		fourNeighborCoords[0] = chunkCoord + new IntVec3(0, 0, 1);
		fourNeighborCoords[1] = chunkCoord + new IntVec3(1, 0, 0);
		fourNeighborCoords[2] = chunkCoord + new IntVec3(0, 0, -1);
		fourNeighborCoords[3] = chunkCoord + new IntVec3(-1, 0, 0);
		
		eightNeighborCoords[0] = chunkCoord + new IntVec3(0, 0,  1);
		eightNeighborCoords[1] = chunkCoord + new IntVec3(1, 0,  1);
		eightNeighborCoords[2] = chunkCoord + new IntVec3(1, 0,  0);
		eightNeighborCoords[3] = chunkCoord + new IntVec3(1, 0, -1);
		eightNeighborCoords[4] = chunkCoord + new IntVec3(0, 0, -1);
		eightNeighborCoords[5] = chunkCoord + new IntVec3(-1, 0,-1);
		eightNeighborCoords[6] = chunkCoord + new IntVec3(-1, 0, 0);
		eightNeighborCoords[7] = chunkCoord + new IntVec3(-1, 0, 1);

		voxels.rawVoxels = new byte[voxels.numVoxels];
		
		voxelModelLocations = new List<VoxelAssetLocation>(10);
		voxelStructureOrigins = new List<IntVec3>(50);
	}

	/// <summary>
	/// Allocates the large per-chunk buffers separately from the constructor. Both materials share
	/// one 512x512 one-byte Alpha8 texture, which matches PosToLightingIdx's 16x16 grid of 32x32
	/// tiles. Point filtering keeps samples from blending across tile edges.
	/// </summary>
	public void AllocateData()
	{
		bool mipmap = false;
		int light_tex_size = 512;
		
		lightMap = new Texture2D(light_tex_size, light_tex_size, TextureFormat.Alpha8, mipmap);
		lightMap.filterMode = FilterMode.Point;    // NEAREST
		lightMap.wrapMode = TextureWrapMode.Clamp;
		lod0Mat.SetTexture("_Volume", lightMap);
		lod1Mat.SetTexture("_Volume", lightMap);
		lod1Mat.SetColor("_Color", RenderSettings.fogColor);
		
		// byte array for the lighting data
		voxelLighting = new byte[width * height * width];
		
		voxels.onSurface = new System.Collections.BitArray(voxels.numVoxels);
		
		// create the appropriate number of submeshes
		meshes = new TerrainMesh[submeshes];
		// Each submesh covers submeshHeight rows starting at chunk_bottom; with submeshHeight 64,
		// submesh 2 starts at row 128.
		for(int i = 0; i < submeshes; ++i) {
			int chunk_bottom = i * submeshHeight;
			meshes[i] = new TerrainMesh(this, terrainData.chunkWidth, submeshHeight, chunk_bottom, terrainData.voxelSize, voxels);
		}

		// create space for scattered prefabs
		scatteredPrefabs = new List<ScatteredPrefab>(30);
		
		grassLocations = new List<GrassLocation>(300);
	}
	
	/// <summary>
	/// Returns the chunk to its freshly allocated state for reuse: flags cleared, lighting back to
	/// AO_MIN_LEVEL, voxels zeroed and surface bits unset. grassMeshNeedsUpdated is set true, so
	/// the emptied grass list is flagged for the next grass mesh update. AllocateData must have run
	/// first.
	/// </summary>
	public void ResetChunk()
	{
		terrainVoxelsFilled = false;
		allVoxelsFilled = false;
		isEmpty = false;
		hasVines = false;
		hasLighting = false;
		hasPrefabs = false;
		renderPrefabs = false;
		
		scatteredPrefabs.Clear();
		grassLocations.Clear();
		grassMeshNeedsUpdated = true;
		
		readyToMesh = false;
		
		for(int i = 0; i < TerrainData.SUBMESHES; ++i) {
			submeshEmpty[i] = false;
		}
		for(int i = 0; i < 8; ++i) {
			neighborIsLit[i] = false;
		}
		
		for(int i = 0; i < width * height * width; ++i) {
			voxelLighting[i] = AO_MIN_LEVEL;
		}
		
		for(var i = 0; i < voxels.rawVoxels.Length; ++i) {
			voxels.rawVoxels[i] = (byte)0;
		}
		
		voxels.onSurface.SetAll(false);
		voxels.surfaceStateInitialized = false;
		voxelModelLocations.Clear();
		voxelStructureOrigins.Clear();
	}

	/// <summary>
	/// Uploads voxelLighting as raw texel bytes and applies them, then marks the chunk lit; the
	/// byte order is the PosToLightingIdx tiling.
	/// </summary>
	public void UpdateLightTexture()
	{
		lightMap.LoadRawTextureData(voxelLighting);
		lightMap.Apply();
		hasLighting = true;
	}

	/// <summary>
	/// Touches the prefab GameObjects only when the requested state differs from renderPrefabs, so
	/// repeated calls with the same value do no work.
	/// </summary>
	public void SetPrefabsActive(bool visible)
	{
		if(visible != renderPrefabs) {
			renderPrefabs = visible;
			for(int i = 0; i < scatteredPrefabs.Count; ++i) {
				scatteredPrefabs[i].gameObject.SetActive(visible);
			}
		}
	}

	public void RemovePrefab(ScatteredPrefab item)
	{
		scatteredPrefabs.Remove(item);
	}

	/// <summary>
	/// True when every present neighbor has its terrain voxels filled; null slots are skipped, so a
	/// chunk with no neighbors passes.
	/// </summary>
	public bool NeighborTerrainFilled()
	{
		for(int i = 0; i < 8; ++i) {
			if(eightNeighbors[i] == null) {
				continue;
			}
			if(!eightNeighbors[i].terrainVoxelsFilled) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Same rule as NeighborTerrainFilled, but tests allVoxelsFilled.
	/// </summary>
	public bool NeighborScatteringDone()
	{
		for(int i = 0; i < 8; ++i) {
			if(eightNeighbors[i] == null) {
				continue;
			}
			if(!eightNeighbors[i].allVoxelsFilled) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Reads this chunk's own neighborIsLit flags, and only for slots whose neighbor exists.
	/// </summary>
	public bool GetAllNeighborsLit()
	{
		lock(lightLock) {
			for(int i = 0; i < 8; ++i) {
				if(eightNeighbors[i] == null) {
					continue;
				}
				if(!neighborIsLit[i]) {
					return false;
				}
			}
		}
		return true;
	}
	
	public IntVec3 VoxelToWorldVoxel(IntVec3 p)
	{
		return wsOffset + p;
	}
	
	public Vector3 VoxelToWorldSpace(IntVec3 p)
	{
		return wsMin + p.AsVector3() * voxelSize;
	}
	
	/// <summary>
	/// FloorToInt sends positions just below wsMin to -1 instead of 0; with voxelSize 0.5, an
	/// offset of (-0.2, 1.3, 0) gives (-1, 2, 0).
	/// </summary>
	public IntVec3 WorldSpaceToLocalVoxel(Vector3 ws_pos)
	{
		Vector3 v = ws_pos - wsMin;
		return new IntVec3(Mathf.FloorToInt(v.x * invVoxelSize),
		                   Mathf.FloorToInt(v.y * invVoxelSize),
		                   Mathf.FloorToInt(v.z * invVoxelSize));
	}
	
	/// <summary>
	/// Maps a voxel into the 512x512 lighting texture: each y layer is a 32x32 tile, with 16 tiles
	/// per texture row. For (3, 17, 5), tx = 1*32 + 3 = 35 and ty = 1*32 + 5 = 37, so the index is
	/// 35 + 37*512 = 18979. The mapping stays in range while x and z are below 32 and y is below
	/// 256.
	/// </summary>
	public static int PosToLightingIdx(IntVec3 pos)
	{
		int tx = (pos.y % 16) * 32;
		int ty = (pos.y / 16) * 32;
		
		tx += pos.x;
		ty += pos.z;
		
		return tx + ty * 512;
	}

	/// <summary>
	/// Same mapping as the static overload, taking separate coordinates.
	/// </summary>
	public int PosToLightingIdx(int in_x, int in_y, int in_z)
	{
		int tx = (in_y % 16) * 32;
		int ty = (in_y / 16) * 32;
		
		tx += in_x;
		ty += in_z;
		
		return tx + ty * 512;
	}

	/// <summary>
	/// Clamps each coordinate into the chunk, so an out-of-range query reads the nearest edge
	/// voxel; x = -3 reads x = 0.
	/// </summary>
	public float GetLightValue(IntVec3 vox)
	{
		vox.x = (vox.x < 0) ? 0 : ((vox.x >= width) ? width - 1 : vox.x);
		vox.y = (vox.y < 0) ? 0 : ((vox.y >= height) ? height - 1 : vox.y);
		vox.z = (vox.z < 0) ? 0 : ((vox.z >= width) ? width - 1 : vox.z);
		return voxelLighting[PosToLightingIdx(vox)];
	}

	/// <summary>
	/// Rebuilds grassLocations from seeded randomness, so the same seed gives the same grass. A
	/// cache of 100 values in 0..99 is stepped once per voxel, and values below 80 skip the voxel,
	/// so roughly one grass voxel in five gets an entry. The voxelSize parameter hides the field of
	/// the same name.
	/// </summary>
	public void GenerateGrassPositions(float num_sets, int seed, float voxelSize)
	{
		grassLocations.Clear();
		
		System.Random rand = new System.Random(seed);
		
		int rand_cache_size = 100;
		int[] rand_values = new int[rand_cache_size];
		for(int i = 0; i < rand_cache_size; ++i) {
			rand_values[i] = rand.Next(0, 100);
		}
		
		// Offset to the top center of a voxel, so each position sits on the voxel's upper face.
		Vector3 center = new Vector3(voxelSize * 0.5f, voxelSize, voxelSize * 0.5f);
		Vector3 o = wsMin + center;
		
		Vector3 p = new Vector3();
		IntVec3 pi = new IntVec3();
		
		int ri = 0;
		float idx;
		// Linear index into rawVoxels; it advances with x innermost, then y, then z, which matches
		// x-fastest, z-slowest storage.
		int idx_idx = 0;
		byte v;
		
		GrassLocation gloc = new GrassLocation();
		
		for(p.z = 0, pi.z = 0; p.z < width; ++p.z, ++pi.z)
		{
			for(p.y = 0, pi.y = 0; p.y < height; ++p.y, ++pi.y)
			{
				for(p.x = 0, pi.x = 0; p.x < width; ++p.x, ++pi.x, ++idx_idx)
				{
					ri = (ri + 1) % rand_cache_size;
					if(rand_values[ri] < 80) {
						continue;
					}
					v = voxels.rawVoxels[idx_idx];
					if(!Vox.grass[(int)v]) {
						continue;
					}
					
					// The next two cached values drive rotation and tilt. A value of 50 gives idx
					// 0.5 and rot 180, and with num_sets 4, model is Convert.ToByte(1.5) = 2
					// because Convert rounds half to even. A value of 30 in the following slot
					// gives rotX 10.5.
					idx = rand_values[(ri + 1) % rand_cache_size] * 0.01f;
					gloc.pos = o + p * voxelSize;
					gloc.rot = idx * 360;
					gloc.rotX = rand_values[(ri + 2) % rand_cache_size] * 0.01f * 35;
					gloc.model = System.Convert.ToByte(idx * (num_sets - 1));
					// Lighting is taken from the voxel above the grass voxel.
					gloc.lightIdx = PosToLightingIdx(pi.x, pi.y + 1, pi.z);
					grassLocations.Add(gloc);
				}
			}
		}
		
		grassMeshNeedsUpdated = true;
	}
	
	/// <summary>
	/// Resolves a possibly out-of-range position for one direction. It clamps y, and if the
	/// coordinate on that axis leaves the chunk, it shifts pos into the neighbor's local space and
	/// returns that neighbor, which can be null if the slot was never assigned. With width 32, x =
	/// -1 with NEG_X gives x = 31 and fourNeighbors[3]; x = 33 with POS_X gives x = 1 and
	/// fourNeighbors[1]. Each call checks only one axis.
	/// </summary>
	public TerrainChunk GetChunk(ref IntVec3 pos, Neighbor n)
	{
		TerrainChunk neighbor = this;
		
		pos.y = (pos.y < 0) ? 0 : pos.y;
		pos.y = (pos.y >= height) ? height - 1 : pos.y;
		
		switch(n) {
		case Neighbor.NEG_X:
			if(pos.x >= 0) {
				return neighbor;
			} else {
				pos.x = width + pos.x;
				return fourNeighbors[3];
			}
		case Neighbor.POS_X:
			if(pos.x < width) {
				return neighbor;
			} else {
				pos.x = pos.x - width;
				return fourNeighbors[1];
			}
		case Neighbor.NEG_Z:
			if(pos.z >= 0) {
				return neighbor;
			} else {
				pos.z = width + pos.z;
				return fourNeighbors[2];
			}
		case Neighbor.POS_Z:
			if(pos.z < width) {
				return neighbor;
			} else {
				pos.z = pos.z - width;
				return fourNeighbors[0];
			}
		}
		
		return neighbor;
	}
}
