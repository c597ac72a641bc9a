/*
 * Repaints the exposed surface of each chunk column with a top material and a subsoil layer. For
 * every x and z, one 2D noise sample at world coordinates picks topMaterialA or topMaterialB, then
 * the column is scanned downward. Each solid voxel with air directly above it becomes the top
 * material, and the voxel beneath it becomes baseMat if it is solid.
 */
using UnityEngine;
using LibNoise;
using radium;

public class TopSoilGrassGenerator : IVoxelGenerator  
{
	private FastNoise noise;
	private byte baseMat;
	private byte topMaterialA;
	private byte topMaterialB;

	private int waterLevel = 10;

	public TopSoilGrassGenerator(
		int seed, 
		Vox.mat groundMat, 
		Vox.mat topMatA, 
		Vox.mat topMatB,
		int waterHeight
	)
	{
		baseMat = (byte)groundMat;
		topMaterialA = (byte)topMatA;
		topMaterialB = (byte)topMatB;
		waterLevel = waterHeight;

		noise = new FastNoise();
		noise.Seed = seed;
		noise.Frequency = 0.034f;
		noise.OctaveCount = 1;
	}

	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
	{
		VoxelContainer voxel_data = chunk.voxels;

		IntVec3 local_pos = new IntVec3();
		IntVec3 block_above = new IntVec3();
		IntVec3 global_pos = new IntVec3();

		IntVec3 worldOffset = chunk.wsOffset;

		float noiseVal;


		for(local_pos.x = 0; local_pos.x < voxel_data.width;  local_pos.x++)
		{
			global_pos.x = local_pos.x + worldOffset.x;
			block_above.x = local_pos.x;

			for(local_pos.z = 0; local_pos.z < voxel_data.width;  local_pos.z++)
			{
				global_pos.z = local_pos.z + worldOffset.z;
				block_above.z = local_pos.z;

				// Get noise value between (0,1)
				noiseVal = (float)noise.GetValue(global_pos.x,0,global_pos.z);
				// Maps noise from -1..1 to 0..1; for example -0.2 becomes 0.4, which selects
				// topMaterialA.
				noiseVal = (noiseVal + 1.0f) * 0.5f;

				// Voxels at or below waterLevel + 2 are never repainted; with waterLevel 10 the
				// lowest y checked is 13.
				for(local_pos.y = voxel_data.height-1; local_pos.y > waterLevel + 2; local_pos.y--)
				{
					block_above.y = local_pos.y+1;

					// Check that current is solid and block above it is empty
					if(voxel_data.GetVoxel(local_pos) != 0 && voxel_data.GetVoxel(block_above) == 0)
					{
						if(noiseVal <= 0.5f){
							voxel_data.SetVoxel(local_pos, topMaterialA); 
						}else{
							voxel_data.SetVoxel(local_pos, topMaterialB);
						}

						// This step moves y + 1 down to y - 1, the voxel directly under the new
						// top.
						block_above.y -= 2;

						if(voxel_data.GetVoxel(block_above) != 0){
							voxel_data.SetVoxel(block_above, baseMat);
						}

						// Together with the loop's decrement this skips three voxels, so the next
						// check is y - 3.
						local_pos.y -= 2;
					}
				}
			}
		}

	}
}
