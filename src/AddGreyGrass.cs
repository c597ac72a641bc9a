/*
 * Scans each column from near the top down to just above the water level, counting air voxels. A
 * granite, holy stone, sandstone or flowstone voxel with at least 20 counted air voxels above it
 * is changed. The first three become low grass with grey grass above, and flowstone becomes low
 * dirt with sea grass above. The counter starts at 100 so the first stone under open sky
 * qualifies, and any other solid voxel or a placement resets it to 0.
 */
using UnityEngine;
using radium;
using Material = radium.Material;

public class AddGreyGrass : IVoxelGenerator {
	
	public AddGreyGrass() { }
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){
		int waterBlock = biome.terrain.waterBlockLevel;
		VoxelContainer container = chunk.voxels;
		IntVec3 pos = new IntVec3();
		IntVec3 above = new IntVec3();
		
		int columnHeight = 0;
		pos.x = 0;	
		while(pos.x < container.width){
			above.x = pos.x;
			pos.z = 0;
			while (pos.z < container.width) {
				above.z = pos.z;
				columnHeight = 100;
				
				// height - 2 leaves room for the voxel written at pos.y + 1.
				pos.y = container.height - 2; 
				for(; pos.y > waterBlock; pos.y--){
					byte type = container.GetVoxel(pos);
					
					//if voxel is air add
					if(type == 0){
						columnHeight++;
						continue; 
					}
					// if voxel is stone
					bool found = false;
					switch((Material) type){
					case Material.TYPE_GRANITE:
					case Material.TYPE_HOLY_STONE:
					case Material.TYPE_SANDSTONE:
					case Material.TYPE_FLOWSTONE:
						found = true;
						break;
					}
					if(found == false) { 
						columnHeight = 0;
						continue; 
					}
					// Example: a floor with 25 air voxels above passes, but the stone right below
					// a fresh placement has a count of 0 and is left alone.
					if(columnHeight < 20) { columnHeight = 0; continue; }
					
					above.y = pos.y + 1; 
					switch ((Material)type) {
					case Material.TYPE_GRANITE: 
						container.SetVoxel(pos, (byte) Material.TYPE_LOW_GRASS);
						container.SetVoxel(above, (byte) Material.TYPE_GREY_GRASS);
						break;
					case Material.TYPE_HOLY_STONE: 
						container.SetVoxel(pos, (byte) Material.TYPE_LOW_GRASS);
						container.SetVoxel(above, (byte) Material.TYPE_GREY_GRASS);
						break; 
					case Material.TYPE_SANDSTONE:
						container.SetVoxel(pos, (byte) Material.TYPE_LOW_GRASS);
						container.SetVoxel(above, (byte) Material.TYPE_GREY_GRASS); 
						break; 
					case Material.TYPE_FLOWSTONE:
						container.SetVoxel(pos, (byte) Material.TYPE_DIRT_LOW);
						container.SetVoxel(above, (byte) Material.TYPE_SEA_GRASS);
						break;
					default:
						break; 
					}
					// This reset stops the loop from stacking plants all the way down a solid
					// column.
					columnHeight = 0; 					
				}
				pos.z++;
			}
			pos.x++; 
		}	
	}
}
