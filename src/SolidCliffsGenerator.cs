/*
 * Builds cliffs on columns where the world mask times the biome colour match is above 0.5. Each
 * column's top comes from clamped mound noise times 180, plus low-frequency noise times 30. The
 * bottom of each column, up to 15 to 20 voxels, is filled with dirt. Above that, 3D volume noise
 * over 0.18 fills voxels with a material from an 8-entry band table keyed by height and strata
 * noise.
 */
using UnityEngine;
using LibNoise;
using radium;
using Material = radium.Material;

public class SolidCliffsGenerator : IVoxelGenerator {

	private FastNoise lowFreqMoundNoise;
	private FastNoise moundNoise; 
	private FastNoise volumeNoise; 
	private FastNoise strataNoise; 
	private Vector3 biomeColorMask; 
	
	public SolidCliffsGenerator(int seed, Vector3 biomeMask) {
		biomeColorMask = biomeMask; 
		moundNoise = new FastNoise(seed + 2);
		moundNoise.Frequency = 0.08f;
		moundNoise.OctaveCount = 2;
		moundNoise.NoiseQuality = NoiseQuality.Standard;
		lowFreqMoundNoise = new FastNoise(seed + 3);
		lowFreqMoundNoise.Frequency = 0.04f;
		lowFreqMoundNoise.OctaveCount = 1;
		lowFreqMoundNoise.NoiseQuality = NoiseQuality.Standard; 
		volumeNoise = new FastNoise(seed);
		volumeNoise.Frequency = 0.02f;
		volumeNoise.OctaveCount = 1; 
		strataNoise = new FastNoise(seed + 1);
		strataNoise.Frequency = 0.015f;
		strataNoise.OctaveCount = 1;
	}
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){
		VoxelContainer container = chunk.voxels;
		IntVec3 wsPos = chunk.wsOffset;
		float max_height = 180;
		IntVec3 pos = new IntVec3();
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
		float moundVal, lowFreqMoundVal, noiseVal; 
		int maxHeight, grassHeight; 
		float noise2d;  
		float worldMask;
		Vector3 biomeColor; 
		
		for(pos.x = 0; pos.x < container.width; pos.x++){
			int x = pos.x + wsPos.x;
			for(pos.z = 0; pos.z < container.width; pos.z++){
				int z = pos.z + wsPos.z;
				worldMask = biome.GetWorldMask(x, z);
				biomeColor = biome.GetBiomeColor(x, z);
				worldMask *= Vector3.Dot(biomeColor, biomeColorMask); 
				if(worldMask <= 0.5f) continue; 
				// Scaling the coordinates by 0.1 lowers the effective frequency from 0.08 to
				// 0.008, giving broad mounds.
				moundVal = (float) moundNoise.GetValue(x * 0.1f, 0, z * 0.1f); 
				// Clamp01 drops the negative half of the noise. Those columns get their height
				// only from the low-frequency term, which can itself be negative and leave them
				// empty.
				moundVal = Mathf.Clamp01(moundVal);
				moundVal = moundVal *  worldMask;
				lowFreqMoundVal = (float) lowFreqMoundNoise.GetValue(x * 1f, 0, z * 1f); 
				lowFreqMoundVal = lowFreqMoundVal * worldMask;
				// Example: moundVal 0.5 and a low-frequency value of 0.2 give 90 + 6 = 96 voxels.
				maxHeight = (int) (moundVal * max_height + 30f * lowFreqMoundVal);
				// Example: moundVal 0.6 gives a dirt layer up to y 18.
				grassHeight = 15 + (int) (5f * moundVal); 
				float strataOffset = (float) strataNoise.GetValue (x, 0, z);
				strataOffset = (strataOffset + 1f) * 0.5f;
				for(pos.y = 0; pos.y < maxHeight; pos.y++) {
					// The <= makes the voxel at grassHeight dirt as well, but only when maxHeight
					// is above it.
					if(pos.y <= grassHeight)
					{
						container.SetVoxel(pos, (byte) Material.TYPE_DIRT_LOW);
						continue; 
					}
					int wsY = pos.y + wsPos.y; 
					noiseVal = (float) volumeNoise.GetValue(x, wsY * 0.5f, z); 
					noiseVal = (noiseVal + 1f) * 0.5f;
					// With a threshold of 0.18 most voxels above the dirt are solid, leaving only
					// sparse holes.
					if(noiseVal > 0.18f) {
						// Bands use the local y while the volume noise above uses world y.
						bandWidth = (int) (pos.y * strataOffset * bandFreqScale);
						material = bandMaterials[bandWidth%8];
						container.SetVoxel(pos, material);
					}
				}
			}
		}
	}
}
