/*
 * Declares a single hook that edits a terrain chunk's voxels for a given biome.
 */
using UnityEngine;
using radium;

public interface IVoxelGenerator {
	void EditVoxels(Biome biome, TerrainChunk chunk);
}
