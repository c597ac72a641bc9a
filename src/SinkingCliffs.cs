/*
 * Fills the inherited lists with a cliff floor, ridge cliffs given 200, grass topsoil and a
 * landmark mound, then scattered voxel assets and surface loot.
 */
using UnityEngine;
using radium;

public class SinkingCliffs : Biome
{

    public SinkingCliffs( TerrainManager in_terrain ) : base( in_terrain )
    {
        generators.Add(new CliffFloorGenerator(seed));
        generators.Add(new RidgeCliffsGenerator(seed, 200));
        generators.Add(new TopSoilGrassGenerator(seed, Vox.mat.DIRT, Vox.mat.GRASS, Vox.mat.DRY_GRASS, 11));
        generators.Add(new LandmarkMoundGenerator());

        postGenerators.Add(new ScatterVoxelAssets(seed));
        finalGenerators.Add(new LootOnSurfaceGenerator(seed));
    }
}
