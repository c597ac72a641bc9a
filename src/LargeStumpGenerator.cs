/*
 * Builds a round stump on columns within 150 of the first landmark's location. Each column's
 * height follows a logistic curve of closeness to that point, up to 200, plus a little height
 * noise. Inside a column, 3D noise scaled by distance from the centre leaves gaps where it is
 * above 0.2. Every other voxel gets a material from an 8-entry band table indexed by height and
 * strata noise.
 */
using UnityEngine;
using LibNoise;
using radium;
using Material = radium.Material;

public class LargeStumpGenerator : IVoxelGenerator {
	
	//Shape Based
	private int seed; 
	private FastNoise mountainNoise;
	private FastNoise strataNoise; 
	private FastNoise heightNoise; 
	
	public LargeStumpGenerator(int in_seed) {
		seed = in_seed; 
		mountainNoise = new FastNoise(seed);
		mountainNoise.Frequency = 0.085f;
		mountainNoise.OctaveCount = 1;
		heightNoise = new FastNoise(seed + 1);
		heightNoise.Frequency = 0.015f;
		heightNoise.OctaveCount = 1;
		strataNoise = new FastNoise(seed + 1);
		strataNoise.Frequency = 0.025f;
		strataNoise.OctaveCount = 1;
	}
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk) {
		VoxelContainer container = chunk.voxels; 
		IntVec3 wouldCenter = biome.assets.landmarks[0].location;
		IntVec2 center = new IntVec2(wouldCenter.x, wouldCenter.z);
		float roundSize = 150f;
		float maxHeight = 200; 
		float heightVariance = 4f; 
		IntVec3 wsOffset = chunk.wsOffset; 
		IntVec3 wsPos = new IntVec3();
		int width = container.width;
		IntVec3 pos = new IntVec3();
		byte material;
		int bandWidth;
		float bandFreqScale = 0.25f;
		byte[] bandMaterials = new byte[8];
		bandMaterials[0] = (byte) Material.TYPE_SANDSTONE;
		bandMaterials[1] = (byte) Material.TYPE_FLOWSTONE;
		bandMaterials[2] = (byte) Material.TYPE_GRANITE;
		bandMaterials[3] = (byte) Material.TYPE_GRANITE;
		bandMaterials[4] = (byte) Material.TYPE_GRANITE;
		bandMaterials[5] = (byte) Material.TYPE_FLOWSTONE;
		bandMaterials[6] = (byte) Material.TYPE_HOLY_STONE;
		bandMaterials[7] = (byte) Material.TYPE_HOLY_STONE;
		
		float noiseVal, worldMask;
		for(int xx = 0; xx < width; xx++){
			wsPos.x = xx + wsOffset.x;
			for(int zz = 0; zz < width; zz++){
				wsPos.z = zz + wsOffset.z;
				float relativeDist = Mathf.Sqrt(center.SqDistanceTo(wsPos));
				// Columns outside the 150-voxel radius are left untouched.
				if(relativeDist > roundSize) continue;
				float noiseFilter = 1f -(relativeDist/roundSize);
				// Logistic curve centred at noiseFilter 0.5 with steepness 12. At the edge (filter
				// 0) the factor is about 0.0025, giving height 0. At 75 away it is 0.5, giving
				// 100, and at the centre it is about 0.9975, giving 199.
				float sinMod = 1f / (1f + Mathf.Pow(2.71828f, (noiseFilter - 0.5f) * -12));
				int columnHeight = (int) (sinMod * maxHeight);
				float noise_value = (float) heightNoise.GetValue(wsPos.x, 0, wsPos.z);
				// Height noise shifts the top by a few voxels, noise times heightVariance 4.
				columnHeight += (int) (noise_value * heightVariance);
				float strataOffset = (float) strataNoise.GetValue (wsPos.x, 0, wsPos.z);
				strataOffset = (strataOffset + 1f) * 0.5f;
				for(int i = 0; i < columnHeight; i++) {
					wsPos.y = i + wsOffset.y;
					noiseVal = (float) mountainNoise.GetValue(wsPos.x, wsPos.y * 0.5f, wsPos.z); 
					noiseVal = (noiseVal + 1f) * 0.5f;
					// Scaling by 1 - noiseFilter drives the noise toward 0 near the centre, so the
					// core stays solid and gaps appear mostly toward the rim.
					noiseVal *= 1 - noiseFilter;
					if(noiseVal > 0.2f) continue;
					// Example: i = 40, strataOffset 0.5 and scale 0.25 give 5, so
					// bandMaterials[5], flowstone, is used. The strata noise shifts band heights
					// per column.
					bandWidth = (int) (i * strataOffset * bandFreqScale);
					// The % 8 wraps the band index so it stays inside the table at any height.
					material = bandMaterials[bandWidth%8];
					pos.Set(xx, i, zz);
					container.SetVoxel(pos, material);
				}
			}
		}
	}
}
