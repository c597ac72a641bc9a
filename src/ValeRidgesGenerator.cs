/*
 * Builds ridges in the lowest layer of chunks only. Each column's height is closeness to the
 * terrain centre times 160, the world mask and billow noise, capped at 255. Inside a column,
 * ridged noise above 0.5 fills a voxel. The voxel takes a material from an 8-entry band table
 * keyed by height and strata noise.
 */
using UnityEngine;
using LibNoise; 
using radium; 
using Material = radium.Material;

public class ValeRidgesGenerator : IVoxelGenerator {
	
	//Shape Based
	private FastBillow heightNoise; 
	private FastRidgedMultifractal ridgeNoise;
	private FastNoise strataNoise; 

	private float MAXHEIGHT = 160f;

	public ValeRidgesGenerator(int seed){
		heightNoise = new FastBillow(seed);
		heightNoise.Frequency = 0.005f;
		heightNoise.OctaveCount = 1;
		heightNoise.NoiseQuality = NoiseQuality.Standard;
		ridgeNoise = new FastRidgedMultifractal(seed);
		ridgeNoise.Frequency = 0.02f; 
		ridgeNoise.OctaveCount = 1; 
		ridgeNoise.NoiseQuality = NoiseQuality.Standard;
		strataNoise = new FastNoise(seed + 1);
		strataNoise.Frequency = 0.015f;
		strataNoise.OctaveCount = 1;
	}
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){
		if(chunk.chunkCoord.y > 0) return;
		VoxelContainer container = chunk.voxels;
		IntVec3 pos = new IntVec3();
		IntVec3 wsPos = chunk.wsOffset;
		
		byte material;
		int bandWidth;
		float bandFreqScale = 0.25f;
		byte[] bandMaterials = new byte[8];
		bandMaterials[0] = (byte) Material.TYPE_GRANITE;
		bandMaterials[1] = (byte) Material.TYPE_GRANITE;
		bandMaterials[2] = (byte) Material.TYPE_GRANITE;
		bandMaterials[3] = (byte) Material.TYPE_GRANITE;
		bandMaterials[4] = (byte) Material.TYPE_SANDSTONE;
		bandMaterials[5] = (byte) Material.TYPE_HOLY_STONE;
		bandMaterials[6] = (byte) Material.TYPE_HOLY_STONE;
		bandMaterials[7] = (byte) Material.TYPE_HOLY_STONE;
		
		float noiseVal, worldMask;
		IntVec2 center = new IntVec2();
		center.x = biome.terrain.chunksAlongX * biome.terrain.data.chunkWidth / 2;
		center.z = biome.terrain.chunksAlongZ * biome.terrain.data.chunkWidth / 2;
		// rel_dist below falls from 1 at the centre to 0 at a distance of center.x, and goes
		// negative beyond it, which empties the column.
		float range = 1f/ center.x * 1f;
		IntVec3 wsCoord = new IntVec3();
		IntVec3 poscoord = new IntVec3();
		for(poscoord.x = 0; poscoord.x < container.width; poscoord.x++){
			wsCoord.x = poscoord.x + wsPos.x;
			for(poscoord.z = 0; poscoord.z < container.width; poscoord.z++){
				wsCoord.z = poscoord.z + wsPos.z;
				worldMask = biome.GetWorldMask(wsCoord.x, wsCoord.z);
				float noise_value = (float) heightNoise.GetValue(wsCoord.x, 0, wsCoord.z);
				noise_value = (noise_value + 1f) * 0.5f;
				float rel_dist = 1f - Mathf.Sqrt(center.SqDistanceTo(wsCoord)) * range;
				// The product is truncated to an int before being stored as a float. Example:
				// rel_dist 0.5, mask 1 and noise 0.8 give 64.
				float columnHeight = (int) (rel_dist * MAXHEIGHT * worldMask * noise_value);
				// Caps the column at 255 voxels before the loop converts it back to int.
				columnHeight = Mathf.Min(255, columnHeight); 
				float strataOffset = (float) strataNoise.GetValue (wsCoord.x, 0, wsCoord.z);
				strataOffset = (strataOffset + 1f) * 0.5f;
				for(int i = 0; i < (int)columnHeight; i++) {
					// Ridged noise is sampled at the local y, halved, so its features stretch
					// vertically.
					noiseVal = (float) ridgeNoise.GetValue(wsCoord.x, i* 0.5f, wsCoord.z); 
					noiseVal = (noiseVal + 1f) * 0.5f;
					if(noiseVal > 0.5f) {
						// Example: i = 20, strataOffset 0.8 and scale 0.25 give 4, so
						// bandMaterials[4], sandstone, is used.
						bandWidth = (int) (i * strataOffset * bandFreqScale);
						material = bandMaterials[bandWidth%8];
						pos.Set(poscoord.x, i, poscoord.z);
						container.SetVoxel(pos, material);
					}
				}
			}
		}
	}
}
