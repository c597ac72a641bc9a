/*
 * Carves caves at each structure origin stored on the chunk. For each origin it picks a cave stamp
 * from 2 to 9 with a random generator seeded from the chunk hash plus the seed. Every stamp offset
 * is then set to air through SetVoxelOuter. Origins at y 23 or lower carve nothing.
 */
using UnityEngine;
using LibNoise;
using radium;
using System;

public class CarveOutFloridCavesGenerator : IVoxelGenerator {
	
	private int seed;
	private System.Random randomizer = null;
	private int MIN_HEIGHT = 23;
	public CarveOutFloridCavesGenerator(int inSeed) {
		seed = inSeed;
		
	}
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){
		randomizer = new System.Random(chunk.GetHashCode() + seed);
		
		for(int i = 0; i < chunk.voxelStructureOrigins.Count; i++) {
			int which = randomizer.Next(2, 10); 
			which = Mathf.Min(24, which); 
			
			VoxelStamp vs = biome.caveStamps[which]; 
			for(int voxel = 0; voxel < vs.voxels.Length; voxel++) {
				IntVec3 wpos = chunk.voxelStructureOrigins[i];
				// The origin's height is tested once per stamp voxel, so a low origin skips its
				// whole stamp.
				if(wpos.y <= MIN_HEIGHT) continue;
				chunk.voxels.SetVoxelOuter(wpos + vs.voxels[voxel].pos, 0, true);
			}
		}
		
	}
}
