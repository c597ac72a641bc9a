/*
 * Builds per-level 2D masks over a map of chunksAlongX*chunkWidth by chunksAlongZ*chunkWidth
 * cells, each stored flat at index x*mapSize.z+z, then uses them to place scatter assets and drive
 * the chunk voxel generators. GenerateBiomeData must run before any mask is read. It first builds
 * the world mask (Voronoi regions set to 1, regions touching the border or picked at random
 * cleared to 0, landmark circles cut, then blurred), which also fixes landmark locations and marks
 * their cells in the shared assetMask. It then builds the blurred biome color mask, places assets
 * outside already-claimed cells and, for three biomes, grows structures from those landmark
 * locations. Per chunk, GenerateVoxels, PostGenerateVoxels and RunFinalGenerators apply the three
 * generator lists in turn.
 */
using UnityEngine;
using System.Collections;
using radium;
using SpawnTemplates;
using VoxelArrays;
using System.Collections.Generic;
using Blocktopia;
using System.Diagnostics;

/// <summary>
/// Holds an array of stamp voxels; the constructor copies the list through ToArray, so later
/// changes to the list do not reach the stamp.
/// </summary>
public struct VoxelStamp
{
	public CaveStampVoxel[] voxels;
	public VoxelStamp(List<CaveStampVoxel> voxelList)
	{
		voxels = voxelList.ToArray();
	}
}

public abstract class Biome {

	public bool initialized;

	public TerrainManager terrain;
	protected int seed;
	public ScatterSets assets;
	/// <summary>
	/// One flag per map cell, true where a landmark cutout or a placed asset footprint already
	/// claims the cell; BuildWorldMask writes it first and BuildAssetLocations reads and extends
	/// it.
	/// </summary>
	private bool[] assetMask;
	/// <summary>
	/// Nothing in this class adds generators; the numbers are only starting capacities, and each
	/// list is run in index order by its matching method below.
	/// </summary>
	protected List<IVoxelGenerator> generators = new List<IVoxelGenerator>(6);
	protected List<IVoxelGenerator> postGenerators = new List<IVoxelGenerator>(1);
	protected List<IVoxelGenerator> finalGenerators = new List<IVoxelGenerator>(1);

	public  static string[] Labels = new string[] {
		"Deeproot Grove",
		"Florid Vale",
		"Florid Peak",
		"Golden Forest",
		"Golden Waste",
		"Mottled Swamp",
		"Mottled Slag",
		"Sinking Woods",
		"Sinking Cliffs",
		"Gasping Burrows"
	};

	// terrain masks

	protected Vector3[] biomeMask;
	protected float[] worldMask;

	/// <summary>
	/// System.Random.Next excludes its upper bound, so these limits give 5 to 9 holes.
	/// </summary>
	private static int min_world_holes = 5;
	private static int max_world_holes = 10;

	/// <summary>
	/// Shared by BuildWorldMask and BuildVoronoiBiomeMask; each sets Frequency and Seed before
	/// sampling, so the two samplings do not depend on each other's settings.
	/// </summary>
	private LibNoise.Voronoi voronoiNoise;
	private IntVec2 mapSize;
	private int[] voronoiMap;
	/// <summary>
	/// Blur double buffers: biomeMask and worldMask always point at one of the A/B pair, and each
	/// blur pass writes into the other one and then swaps.
	/// </summary>
	private Vector3[] biomeMaskA;
	private Vector3[] biomeMaskB;
	private float[] worldMaskA;
	private float[] worldMaskB;
	private System.Random randomizer;

	/// <summary>
	/// Map size and assetMask are fixed here because BuildWorldMask writes landmark cells into
	/// assetMask before assets are placed.
	/// </summary>
	public Biome(TerrainManager in_terrain) {
		terrain = in_terrain;
		assets = terrain.assets;
		assets.LoadVoxelModels();

		seed = terrain.seed;
		voronoiNoise = new LibNoise.Voronoi();

		mapSize.x = terrain.data.chunksAlongX * terrain.data.chunkWidth;
		mapSize.z = terrain.data.chunksAlongZ * terrain.data.chunkWidth;

		randomizer = new System.Random(seed);

		assetMask = new bool[mapSize.x * mapSize.z];
	}

	/// <summary>
	/// Order matters: landmark locations are set in BuildWorldMask and used by BuildStructures, and
	/// BuildAssetLocations needs the finished biome mask for IsInBiome.
	/// </summary>
	public void GenerateBiomeData() {
		BuildWorldMask();
		BuildBiomeMask();
		BuildAssetLocations();
		BuildStructures();
		initialized = true;
	}

	// structures

	public VoxelStamp[] caveStamps = new VoxelStamp[25];

	/// <summary>
	/// Only three biomes build anything; they replace the default array of 25 empty stamps. The
	/// slag and burrow cases read landmarks[0], so that landmark must exist; slag starts its caves
	/// 25 units above it.
	/// </summary>
	private void BuildStructures() {
		switch(terrain.biome) {
			case BiomeEnum.FLORID_VALE:
				break;
			case BiomeEnum.FLORID_PEAKS:
				break;
			case BiomeEnum.GOLDEN_FOREST:
				break;
			case BiomeEnum.GOLDEN_WASTE:
				break;
			case BiomeEnum.MOTTLED_SWAMP:
				break;
			case BiomeEnum.MOTTLED_SLAG:
				var slagGenerator = new BiomeStructureGenerator(seed, terrain);
				var slagCaveSpawn = assets.landmarks[0].location;
				slagCaveSpawn.y += 25;
				slagGenerator.CreateSlagCaves(slagCaveSpawn);
				caveStamps = BiomeStructureGenerator.GenerateCaveStamps();
				break;
			case BiomeEnum.SINKING_WOOD:
				break;
			case BiomeEnum.SINKING_CLIFFS:
				var cliffGenerator = new BiomeStructureGenerator(seed, terrain);
				cliffGenerator.GrowSinkingCliffs();
				caveStamps = BiomeStructureGenerator.GenerateCaveStamps();
				break;
			case BiomeEnum.GASPING_BURROWS:
				var burrowGenerator = new BiomeStructureGenerator(seed, terrain);
				burrowGenerator.GrowBranchesOnVolcano(assets.landmarks[0].location);
				caveStamps = BiomeStructureGenerator.GenerateCaveStamps();
				break;
			default:
				UnityEngine.Debug.Log("Unknown biome type");
				break;
		}
	}

	/// <summary>
	/// Each set appears numInLevel times in a seeded shuffle, and each entry gets one random
	/// attempt that is dropped if the cell is in the wrong biome or the footprint overlaps a
	/// claimed cell, so fewer than numInLevel copies may land.
	/// </summary>
	private void BuildAssetLocations() {
		List<ScatterSet> setOrder = new List<ScatterSet>();
		foreach(ScatterSet scatter in assets.scatterSets) {
			for(uint i=0; i<scatter.numInLevel; i++) {
				setOrder.Add(scatter);
			}
		}
		ListTools.Shuffle<ScatterSet>(setOrder, seed);
		int flat_idx;
		foreach(ScatterSet scatterSet in setOrder) {
			int model_idx = randomizer.Next(0, scatterSet.models.Count);
			IntVec3 min = new IntVec3();
			IntVec3 max = new IntVec3();
			IntVec3 pos = new IntVec3();
			pos.x = randomizer.Next(0, mapSize.x);
			pos.z = randomizer.Next(0, mapSize.z);
			if (!IsInBiome(pos.x, pos.z, scatterSet.biome)) {
				continue;
			}
			bool canPlace = true;
			// Footprint is half the model's min and max offsets around pos, clamped to the map.
			// Example: pos (100,50), model min (-8,-4) and max (8,4) in x,z give x 96..103 and z
			// 48..51, since the loops stop before max.
			min = pos + scatterSet.models[model_idx].min / 2;
			max = pos + scatterSet.models[model_idx].max / 2;
			min.x = min.x < 0 ? 0 : min.x;
			min.z = min.z < 0 ? 0 : min.z;
			max.x = max.x >= mapSize.x ? mapSize.x - 1 : max.x;
			max.z = max.z >= mapSize.z ? mapSize.z - 1 : max.z;
			// The inner break only leaves the z loop; the canPlace test in this condition ends the
			// x loop as well.
			for (int x = min.x; x < max.x && canPlace; x++) {
				for (int z = min.z; z < max.z; z++) {
					flat_idx = x * mapSize.z + z;
					if (assetMask[flat_idx]) {
						canPlace = false;
						break;
					}
				}
			}
			if (!canPlace) {
				continue;
			}
			for (int x = min.x; x < max.x; x++) {
				for (int z = min.z; z < max.z; z++) {
					flat_idx = x * mapSize.z + z;
					assetMask[flat_idx] = true;
				}
			}
			VoxelAssetLocation voxelAsset = new VoxelAssetLocation();
			voxelAsset.pos = pos;
			voxelAsset.set = scatterSet;
			voxelAsset.model_idx = model_idx;
			IntVec3 chunkCoord = new IntVec3();
			// The asset goes to the chunk holding its centre cell, at chunk height 0, even when
			// its footprint spills into a neighbouring chunk.
			chunkCoord.x = voxelAsset.pos.x / terrain.data.chunkWidth;
			chunkCoord.y = 0;
			chunkCoord.z = voxelAsset.pos.z / terrain.data.chunkWidth;
			TerrainChunk chunk = terrain.data.allChunks[chunkCoord];
			chunk.voxelModelLocations.Add(voxelAsset);
		}
	}

	// world biome mask

	private void BuildBiomeMask() {
		// Both buffers are allocated per call and biomeMask starts on A, which the builders below
		// fill. Biome values without a case leave A at zero vectors.
		biomeMaskA = new Vector3[mapSize.x * mapSize.z];
		biomeMaskB = new Vector3[mapSize.x * mapSize.z];
		biomeMask = biomeMaskA;

		switch (terrain.biome) {
			case BiomeEnum.FLORID_VALE:
				BuildCentralBiomeMask();
				break;
			case BiomeEnum.FLORID_PEAKS:
				BuildVoronoiBiomeMask();
				break;
			case BiomeEnum.GOLDEN_FOREST:
				BuildVoronoiBiomeMask();
				break;
			case BiomeEnum.GOLDEN_WASTE:
				BuildCentralBiomeMask();
				break;
			case BiomeEnum.MOTTLED_SWAMP:
				BuildCentralBiomeMask();
				break;
			case BiomeEnum.MOTTLED_SLAG:
				BuildCentralBiomeMask();
				break;
			case BiomeEnum.SINKING_WOOD:
				BuildVoronoiBiomeMask();
				break;
			case BiomeEnum.SINKING_CLIFFS:
				BuildVoronoiBiomeMask();
				break;
			case BiomeEnum.GASPING_BURROWS:
				BuildVoronoiBiomeMask();
				break;
		}
		BlurBiomeMask();
	}

	/// <summary>
	/// dif is 1 at the centre and falls to 0 where SqDistanceTo returns 300*300, going negative
	/// beyond. It is multiplied by billow remapped to 0..1, and results above 0.1 get (0,1,0),
	/// others (1,0,0). Example: dist 22500 gives dif 0.75, so billow must exceed about 0.133.
	/// </summary>
	private void BuildCentralBiomeMask() {
		LibNoise.FastBillow fb = new LibNoise.FastBillow(terrain.seed + 1);
		fb.Frequency = 0.003f;
		Vector3 colorRed = new Vector3(0,1,0);
		Vector3 colorGreen = new Vector3(1,0,0);
		float maxDist = 300 * 300;
		float dist;
		float dif;
		float billow;
		IntVec2 center = new IntVec2(mapSize.x/2, mapSize.z/2);
		IntVec2 pos = new IntVec2();
		int i = 0;
		for (pos.x = 0; pos.x < mapSize.x; pos.x++) {
			for (pos.z = 0; pos.z < mapSize.z; pos.z++) {
				dist = center.SqDistanceTo(pos);
				dif = 1f - dist / maxDist;
				billow = (float) fb.GetValue(pos.x, 0, pos.z);
				billow = (billow + 1) * 0.5f;
				biomeMask[i] = dif * billow > 0.1f ? colorRed : colorGreen;
				i++;
			}
		}
	}

	/// <summary>
	/// Noise is sampled once per 4x4 block. A value v maps to (v+1)/2*3, and % 3 folds the top end
	/// 3.0 back to 0. Example: v=0.2 gives 1.8, so index 1. Cells beyond the last whole block keep
	/// zero vectors.
	/// </summary>
	private void BuildVoronoiBiomeMask() {
		voronoiNoise.Frequency = 0.007f;
		voronoiNoise.Seed = terrain.seed + 1;
		Vector3[] colors = new Vector3[3];
		colors[0] = new Vector3(1,0,0);
		colors[1] = new Vector3(0,1,0);
		colors[2] = new Vector3(0,0,1);
		int arr_index = 0;
		int color_index;
		int chunk_size = 4;
		int x_dim = mapSize.x / chunk_size;
		int z_dim = mapSize.z / chunk_size;
		double tmp;
		double px;
		double pz;
		for (int x=0; x<x_dim; x++) {
			px = x * chunk_size;
			for (int z=0; z<z_dim; z++) {
				pz = z * chunk_size;
				tmp = voronoiNoise.GetValue(px, 0, pz);
				tmp = (tmp + 1) * 0.5;
				tmp *= 3;
				color_index = (int)tmp % 3;
				for (int i=0; i<chunk_size; i++) {
					for (int j=0; j<chunk_size; j++) {
						arr_index = (x * chunk_size + i) * mapSize.z + (z * chunk_size + j);
						biomeMask[arr_index] = colors[color_index];
					}
				}
			}
		}
	}

	/// <summary>
	/// Separable 5-tap box blur run five times. Each x pass averages five neighbours (coeff 0.2)
	/// into the other buffer. The z pass then works in place on that buffer, and indexes past an
	/// edge are clamped to the border cell.
	/// </summary>
	private void BlurBiomeMask() {
		int x_size = mapSize.x;
		int z_size = mapSize.z;
		float coeff = 0.2f;
		Vector3 tmp = new Vector3();
		Vector3[] src;
		for (int count=0; count<5; count++) {
			// src is whichever buffer biomeMask does not point at, so the x pass never overwrites
			// what it is reading.
			src = biomeMask == biomeMaskA ? biomeMaskB : biomeMaskA;
			for (int x=0; x<mapSize.x; x++) {
				for (int z=0; z<mapSize.z; z++) {
					tmp.Set(0,0,0);

					int xminus2 = x > 1 ? x - 2 : 0;
					int xminus1 = x > 0 ? x - 1 : 0;
					int xplus1 = x < x_size - 1 ? x + 1 : x_size - 1;
					int xplus2 = x < x_size - 2 ? x + 2 : x_size - 1;

					tmp += biomeMask[xminus2 * z_size + z];
					tmp += biomeMask[xminus1 * z_size + z];
					tmp += biomeMask[x * z_size + z];
					tmp += biomeMask[xplus1 * z_size + z];
					tmp += biomeMask[xplus2 * z_size + z];

					src[x * z_size + z] = tmp * coeff;
				}
			}
			for (int x=0; x<mapSize.x; x++) {
				for (int z=0; z<mapSize.z; z++) {
					tmp.Set(0,0,0);

					int zminus2 = z > 1 ? z - 2 : 0;
					int zminus1 = z > 0 ? z - 1 : 0;
					int zplus1 = z < z_size - 1 ? z + 1 : z_size - 1;
					int zplus2 = z < z_size - 2 ? z + 2 : z_size - 1;

					int xval = x * z_size;

					tmp += src[xval + zplus2];
					tmp += src[xval + zplus1];
					tmp += src[xval + z];
					tmp += src[xval + zminus1];
					tmp += src[xval + zminus2];

					src[xval + z] = tmp * coeff;
				}
			}
			// Swaps biomeMask onto the buffer just blurred, so callers always read the latest
			// pass.
			biomeMask = biomeMask == biomeMaskA ? biomeMaskB : biomeMaskA;
		}
	}


	/// <summary>
	/// No bounds check: x must lie in [0,mapSize.x) and z in [0,mapSize.z).
	/// </summary>
	public Vector3 GetBiomeColor(int x, int z)
	{
		return biomeMask[x * mapSize.z + z];
	}

	/// <summary>
	/// Each channel of the blurred color is tested against 0.5, so near region borders a cell may
	/// match no single color. Example: (0.6,0.4,0) is RED but not GREEN. ANY returns before
	/// touching the mask, and values not handled return false.
	/// </summary>
	public bool IsInBiome(int x, int z, BiomeColor targetColor) {
		if (targetColor == BiomeColor.ANY) {
			return true;
		}
		Vector3 bioColor = biomeMask[x * mapSize.z + z];
		switch(targetColor) {
			case BiomeColor.RED:
				return bioColor.x > 0.5f;
			case BiomeColor.GREEN:
				return bioColor.y > 0.5f;
			case BiomeColor.BLUE:
				return bioColor.z > 0.5f;		
			case BiomeColor.RED_OR_BLUE:
				return bioColor.x > 0.5f || bioColor.z > 0.5f;	
			case BiomeColor.RED_OR_GREEN:
				return bioColor.x > 0.5f || bioColor.y > 0.5f;	
			case BiomeColor.GREEN_OR_BLUE:
				return bioColor.y > 0.5f || bioColor.z > 0.5f;	
		}
		return false;
	}

	// terrain noise mask

	private void BuildWorldMask() {
		// Every cell first gets a Voronoi region id from 0 to 127 and mask 1, sampled per 4x4
		// block. Cells beyond the last whole block keep id 0 and mask 0.
		voronoiNoise.Frequency = 0.02f;
		voronoiNoise.Seed = terrain.seed;
		voronoiMap = new int[mapSize.x * mapSize.z];
		worldMaskA = new float[mapSize.x * mapSize.z];
		worldMaskB = new float[mapSize.x * mapSize.z];
		worldMask = worldMaskA;
		int flat_idx;
		int chunk_size = 4;
		int x_dim = mapSize.x / chunk_size;
		int z_dim = mapSize.z / chunk_size;
		double px;
		double pz;
		double tmp = 0;
		for (int x=0; x<x_dim; x++) {
			px = x * chunk_size;
			for (int z=0; z<z_dim; z++) {
				pz = z * chunk_size;
				tmp = voronoiNoise.GetValue(px, 0, pz);
				tmp = (tmp + 1) * 0.5;
				tmp *= 128;
				flat_idx = (int)tmp % 128;
				for (int i=0; i<chunk_size; i++) {
					for (int j=0; j<chunk_size; j++) {
						int final_flat_idx = (x * chunk_size + i) * mapSize.z + (z * chunk_size + j);
						voronoiMap[final_flat_idx] = flat_idx;
						worldMask[final_flat_idx] = 1;
					}
				}
			}
		}
		// now do edges, before the random cutouts
		int[] edge_colors = new int[2];
		// Clears every region touching the two z borders, then the two x borders, so land never
		// reaches the map edge. Cleared cells have id -1, which the check below skips.
		edge_colors[0] = 0;
		edge_colors[1] = mapSize.z - 1;
		int tgt_color = 0;
		IntVec2 tmp_pos = new IntVec2();
		for (int i=0; i<2; i++) {
			for (int x=0; x<mapSize.x; x++) {
				tmp_pos.Set(x, edge_colors[i]);
				tgt_color = GetVoronoi(tmp_pos.x, tmp_pos.z);
				if (tgt_color != -1) {
					FloodFillMask(tmp_pos, tgt_color);
				}
			}
		}
		edge_colors[0] = 0;
		edge_colors[1] = mapSize.x - 1;
		for (int i=0; i<2; i++) {
			for (int z=0; z<mapSize.z; z++) {
				tmp_pos.Set(edge_colors[i], z);
				tgt_color = GetVoronoi(tmp_pos.x, tmp_pos.z);
				if (tgt_color != -1) {
					FloodFillMask(tmp_pos, tgt_color);
				}
			}
		}
		// cut some random big holes
		int num_holes = randomizer.Next(min_world_holes, max_world_holes);
		// Each hole clears the whole Voronoi region under one random cell; a cell already cleared
		// adds no hole.
		for (int i=0; i<num_holes; i++) {
			tmp_pos.Set(randomizer.Next(0, mapSize.x), randomizer.Next(0, mapSize.z));
			tgt_color = GetVoronoi(tmp_pos.x, tmp_pos.z);
			if (tgt_color != -1) {
				FloodFillMask(tmp_pos, tgt_color);
			}
		}
		// cut huge hole in landmark spots
		Vector3 chunksize = new Vector3((float)terrain.chunksAlongX, 1, (float)terrain.chunksAlongZ);
		IntVec3 half_chunk = new IntVec3(terrain.data.chunkWidth / 2, 0, terrain.data.chunkWidth / 2);
		for (int j = 0; j < assets.landmarks.Count; j++) {
			LandmarkVoxelAssetSet landmark = assets.landmarks[j];
			// Debug landmarks get near-fixed ranges: about one tenth of the way along x and
			// mid-map along z.
			if (landmark.useDebugLocation) {
				landmark.depthMinMax.Set(0.1f, 0.11f);
				landmark.widthMinMax.Set(0.499f, 0.501f);			
			}
			IntVec2 depthRange = new IntVec2(chunksize.x * landmark.depthMinMax.x, chunksize.x * landmark.depthMinMax.y);
			IntVec2 widthRange = new IntVec2(chunksize.z * landmark.widthMinMax.x, chunksize.z * landmark.widthMinMax.y);
			// Home chunk x comes from chunksAlongX scaled by depthMinMax, and z from chunksAlongZ
			// scaled by widthMinMax, with upper bounds excluded. Example: chunk (3,8) with
			// chunkWidth 16 sets location (56,0,136), the chunk centre.
			IntVec3 chunkCoord = new IntVec3(randomizer.Next(depthRange.x, depthRange.z), 0, randomizer.Next(widthRange.x, widthRange.z));
			landmark.homeChunk = chunkCoord;
			chunkCoord = chunkCoord * terrain.data.chunkWidth + half_chunk;
			landmark.location = chunkCoord;
			IntVec3 pos = new IntVec3();
			int radius = landmark.cutOutRadius;

			int sqRadius = radius * radius;
			// Cells strictly inside the radius get mask 0 and are claimed in assetMask. Indexes
			// are not bounds-checked, so the circle must lie inside the map.
			for (pos.x = chunkCoord.x - radius; pos.x < chunkCoord.x + radius; pos.x++) {
				for (pos.z = chunkCoord.z - radius; pos.z < chunkCoord.z + radius; pos.z++) {
					if (chunkCoord.SqDistanceTo(pos) < sqRadius) {
						SetMask(pos.x, pos.z, 0f);
						assetMask[pos.x * mapSize.z + pos.z] = true;
					}
				}
			}
		}

		int x_size = mapSize.x;
		int z_size = mapSize.z;
		float coeff = 0.2f;
		float tmp2;
		float[] src;
		// The same separable blur as BlurBiomeMask, run six times, turns the hard 0/1 mask into a
		// smooth falloff; worldMask ends on the last buffer written.
		for (int count=0; count<6; count++) {
			src = worldMask == worldMaskA ? worldMaskB : worldMaskA;
			for (int x=0; x<mapSize.x; x++) {
				for (int z=0; z<mapSize.z; z++) {
					tmp2 = 0;

					int xminus2 = x > 1 ? x - 2 : 0;
					int xminus1 = x > 0 ? x - 1 : 0;
					int xplus1 = x < x_size - 1 ? x + 1 : x_size - 1;
					int xplus2 = x < x_size - 2 ? x + 2 : x_size - 1;

					tmp2 += worldMask[xminus2 * z_size + z];
					tmp2 += worldMask[xminus1 * z_size + z];
					tmp2 += worldMask[x * z_size + z];
					tmp2 += worldMask[xplus1 * z_size + z];
					tmp2 += worldMask[xplus2 * z_size + z];

					src[x * z_size + z] = tmp2 * coeff;
				}
			}
			for (int x=0; x<mapSize.x; x++) {
				for (int z=0; z<mapSize.z; z++) {
					tmp2 = 0;

					int zminus2 = z > 1 ? z - 2 : 0;
					int zminus1 = z > 0 ? z - 1 : 0;
					int zplus1 = z < z_size - 1 ? z + 1 : z_size - 1;
					int zplus2 = z < z_size - 2 ? z + 2 : z_size - 1;

					int xval = x * z_size;
					tmp2 += src[xval + zplus2];
					tmp2 += src[xval + zplus1];
					tmp2 += src[xval + z];
					tmp2 += src[xval + zminus1];
					tmp2 += src[xval + zminus2];

					src[xval + z] = tmp2 * coeff;
				}
			}
			worldMask = worldMask == worldMaskA ? worldMaskB : worldMaskA;
		}
	}

	/// <summary>
	/// -1 marks a cell already cleared by a flood fill, so it matches no region id.
	/// </summary>
	private int GetVoronoi(int x, int z) {
		return voronoiMap[x * mapSize.z + z];
	}
	private void SetVoronoi(int x, int z, int val) {
		voronoiMap[x * mapSize.z + z] = val;
	}

	private void SetMask(int x, int z, float val) {
		worldMask[x * mapSize.z + z] = val;
	}

	public float GetWorldMask(int x, int z) {
		return worldMask[x * mapSize.z + z];
	}
	/// <summary>
	/// Outside the map this returns 0, the same value as a cleared cell.
	/// </summary>
	public float GetMaskClamped(int x, int z) {
		if (x < 0 || x >= mapSize.x || z < 0 || z >= mapSize.z) {
			return 0;
		}
		return worldMask[x * mapSize.z + z];
	}

	/// <summary>
	/// One queue reused by every fill and cleared at its start; 10000 is only the starting
	/// capacity.
	/// </summary>
	Queue<IntVec2> q = new Queue<IntVec2>(10000);
	/// <summary>
	/// Four-way breadth-first fill over one region id. Each matching neighbour is set to mask 0 and
	/// id -1 before it is queued, so it is queued only once. The seed cell is zeroed here and gets
	/// its -1 when a neighbour reaches it.
	/// </summary>
	private void FloodFillMask(IntVec2 pt, int tgt_color) {
		if (GetVoronoi(pt.x, pt.z) != tgt_color)
			return;
		SetMask(pt.x, pt.z, 0f);
		q.Clear();
		q.Enqueue(pt);
		while (q.Count > 0) {
			IntVec2 point = q.Dequeue();
			int nx = point.x;
			int nz = point.z;
			if (nx > 0) {
				if (GetVoronoi(nx - 1, nz) == tgt_color) {
					SetMask(nx - 1, nz, 0f);
					SetVoronoi(nx - 1, nz, -1);
					q.Enqueue(new IntVec2(nx - 1, nz));
				}
			}
			if (nx < mapSize.x - 1) {
				if (GetVoronoi(nx + 1, nz) == tgt_color) {
					SetMask(nx + 1, nz, 0f);
					SetVoronoi(nx + 1, nz, -1);
					q.Enqueue(new IntVec2(nx + 1, nz));
				}
			}
			if (nz > 0) {
				if (GetVoronoi(nx, nz - 1) == tgt_color) {
					SetMask(nx, nz - 1, 0f);
					SetVoronoi(nx, nz - 1, -1);
					q.Enqueue(new IntVec2(nx, nz - 1));
				}
			}
			if (nz < mapSize.z - 1) {
				if (GetVoronoi(nx, nz + 1) == tgt_color) {
					SetMask(nx, nz + 1, 0f);
					SetVoronoi(nx, nz + 1, -1);
					q.Enqueue(new IntVec2(nx, nz + 1));
				}
			}
		}
	}

	// voxel building

	public float GenerateVoxels(TerrainChunk chunk)
	{
		// Runs generators in list order and returns their elapsed milliseconds only; the emptiness
		// scan after them is not timed.
		var sw = Stopwatch.StartNew();

		for(int g = 0; g < generators.Count; g++) {
			generators[g].EditVoxels(this, chunk);
		}

		float generatorTime = sw.ElapsedMilliseconds;

		// isEmpty stays true only when every raw voxel is 0; the scan stops at the first nonzero
		// one.
		chunk.isEmpty = true;
		for(int x = 0; x < chunk.voxels.numVoxels; x++) {
			if(chunk.voxels.rawVoxels[x] != 0) {
				chunk.isEmpty = false;
				break;
			}
		}

		return generatorTime;
	}

	/// <summary>
	/// After the post generators, voxels on the faces of chunks at the map's x and z borders are
	/// set to 0. The top and bottom layers of every chunk are always cleared.
	/// </summary>
	public void PostGenerateVoxels(TerrainChunk chunk) {
		for(int g = 0; g < postGenerators.Count; g++) {
			postGenerators[g].EditVoxels(this, chunk);
		}
		// edge blocker
		IntVec3 pos = new IntVec3();
		if (chunk.chunkCoord.x == 0) {
			for (int k = 0; k < chunk.voxels.width; k++) {
				for (int j = 0; j < chunk.voxels.height; j++) {
					pos.Set(0, j, k);	
					chunk.voxels.SetVoxel(pos, 0);			
				}
			}
		}
		if (chunk.chunkCoord.x == TerrainManager.instance.chunksAlongX - 1) {
			for (int k = 0; k < chunk.voxels.width; k++) {
				for (int j = 0; j < chunk.voxels.height; j++) {
					pos.Set(chunk.voxels.width - 1, j, k);	
					chunk.voxels.SetVoxel(pos, 0);			
				}
			}
		}
		if (chunk.chunkCoord.z == 0) {
			for (int i = 0; i < chunk.voxels.width; i++) {
				for (int j = 0; j < chunk.voxels.height; j++) {
					pos.Set(i, j, 0);	
					chunk.voxels.SetVoxel(pos, 0);			
				}
			}
		}
		if (chunk.chunkCoord.z == TerrainManager.instance.chunksAlongZ - 1) {
			for (int i = 0; i < chunk.voxels.width; i++) {
				for (int j = 0; j < chunk.voxels.height; j++) {
					// The far z face and the top and bottom loops use width for both horizontal
					// axes, so chunks are taken to be square in x and z.
					pos.Set(i, j, chunk.voxels.width - 1);	
					chunk.voxels.SetVoxel(pos, 0);			
				}
			}
		}
		for (int i = 0; i < chunk.voxels.width; i++) {
			for (int j = 0; j < chunk.voxels.width; j++) {
				pos.Set(i, 0, j);
				chunk.voxels.SetVoxel(pos, 0);
				pos.Set(i, chunk.voxels.height - 1, j);
				chunk.voxels.SetVoxel(pos, 0);			
			}
		}
	}

	/// <summary>
	/// Final generators run only when a caller invokes this, separately from the other two
	/// generator lists.
	/// </summary>
	public void RunFinalGenerators(TerrainChunk chunk)
	{
		for(int g = 0; g < finalGenerators.Count; g++) {
			finalGenerators[g].EditVoxels(this, chunk);
		}
	}
}
