/*
 * Carves caves into the chunk. It steps through each structure origin stored on the chunk and
 * picks a cave stamp for it with a random generator seeded from the chunk hash plus the seed. It
 * then writes air (0) through ReplaceVoxelOuter at every stamp offset, passing granite, holy stone
 * and sandstone as the replace types.
 */
using UnityEngine;
using LibNoise;
using radium;
using Material = radium.Material;
using System;

public class CarveOutCavesGenerator : IVoxelGenerator {

	private int seed;
	private System.Random randomizer = null;
	private byte[] replaceTypes = null;

	public CarveOutCavesGenerator(int inSeed) {
		seed = inSeed;
		replaceTypes = new byte[3];
		replaceTypes[0] = (byte) Material.TYPE_GRANITE;
		replaceTypes[1] = (byte) Material.TYPE_HOLY_STONE;
		replaceTypes[2] = (byte) Material.TYPE_SANDSTONE;
	}

	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){
		// Reseeding per call makes the same chunk hash and seed pick the same stamps every time.
		randomizer = new System.Random(chunk.GetHashCode() + seed);

		for(int i = 0; i < chunk.voxelStructureOrigins.Count; i++) {
			// Next(2, 10) returns 2 to 9, so only those caveStamps entries are used.
			int which = randomizer.Next(2, 10); 
			which = Mathf.Min(24, which); 
			
			VoxelStamp vs = biome.caveStamps[which]; 
			for(int voxel = 0; voxel < vs.voxels.Length; voxel++) {
				IntVec3 wpos = chunk.voxelStructureOrigins[i] + vs.voxels[voxel].pos; 
				chunk.voxels.ReplaceVoxelOuter(wpos, 0, replaceTypes);
			}
		}
		
	}
}
