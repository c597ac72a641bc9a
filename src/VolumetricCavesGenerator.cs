/*
 * Builds solid rock with cave voids on columns where the world mask times the biome colour match
 * is above 0.5. Each column runs up to height plus height noise times 10, capped at 255. Inside
 * that span, cave noise times the mask at 0.5 or more is filled with a material from an 8-entry
 * band table keyed by height and strata noise. Lower noise values are left as voids.
 */
using UnityEngine;
using LibNoise;
using radium;
using Material = radium.Material;

public class VolumetricCavesGenerator : IVoxelGenerator {
	
	//Shape Based 
	private FastNoise caveNoise;
	private FastNoise strataNoise; 
	private FastNoise heightNoise;
	private Vector3 biomeColorMask;
	private float height; 

	public VolumetricCavesGenerator(int seed, int inHeight, Vector3 biomeMask) {
		height = inHeight;
		caveNoise = new FastNoise(seed);
		caveNoise.Frequency = 0.055f;
		caveNoise.OctaveCount = 1;
		heightNoise = new FastNoise(seed + 1);
		heightNoise.Frequency = 0.015f;
		heightNoise.OctaveCount = 4;
		strataNoise = new FastNoise(seed + 1);
		strataNoise.Frequency = 0.015f;
		strataNoise.OctaveCount = 1;
		biomeColorMask = biomeMask; 
	}
	private static float UNDULATION = 10f; 
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){
		VoxelContainer container = chunk.voxels;
		IntVec3 pos = new IntVec3();
		IntVec3 wsPos = new IntVec3();
		IntVec3 wsOffset = chunk.wsOffset;
		float noiseVal;
		float noise2d; 
		float worldMask;
		
		Vector3 biomeColor;
		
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
		
		for(int xx = 0; xx < container.width; xx++) {
			wsPos.x = xx + wsOffset.x;
			for(int zz = 0; zz < container.width; zz++){
				wsPos.z = zz + wsOffset.z;
				worldMask = biome.GetWorldMask(wsPos.x, wsPos.z);
				biomeColor = biome.GetBiomeColor(wsPos.x, wsPos.z); 
				worldMask *= Vector3.Dot(biomeColor, biomeColorMask); 
				// Columns with a weak mask are skipped entirely, leaving their voxels unchanged.
				if(worldMask <= 0.5f) continue; 
				noise2d = (float) heightNoise.GetValue(wsPos.x, 0, wsPos.z);
				// Example: height 60 and noise 0.5 give a top of 65.
				int max_voxel = (int) (height + noise2d * UNDULATION);
				max_voxel = max_voxel >= 255 ? 255 : max_voxel;
				float strataOffset = (float) strataNoise.GetValue (wsPos.x, 0, wsPos.z);
				strataOffset = (strataOffset + 1f) * 0.5f;
				for(int y = 0; y < max_voxel; y++) {
					wsPos.y = y + wsOffset.y;
					// Scaling world y by 0.3 stretches cave shapes vertically.
					noiseVal = (float) caveNoise.GetValue(wsPos.x, wsPos.y * 0.3f, wsPos.z);
					noiseVal = (noiseVal + 1f) * 0.5f;
					// Multiplying by the mask raises the bar for solid rock. With a mask of 0.6
					// the noise must reach about 0.83, so weaker-mask areas have more voids.
					noiseVal *= worldMask; 
					if(noiseVal >= 0.5f){
						// Example: y = 32, strataOffset 0.5 and scale 0.25 give 4, so
						// bandMaterials[4], sandstone, is used.
						bandWidth = (int) (y * strataOffset * bandFreqScale);
						material = bandMaterials[bandWidth%8];
						pos.Set(xx, y, zz);
						container.SetVoxel(pos, material);
					}
				}

			}
		}
	}
}
