/*
 * Builds the same stack as SinkingCliffs but passes 70 rather than 200 to the ridge-cliffs
 * generator, followed by scattered assets and surface loot.
 */
using UnityEngine;
using radium;

public class SinkingWood : Biome
{
    public SinkingWood( TerrainManager in_terrain ) : base( in_terrain )
    {
        generators.Add(new CliffFloorGenerator(seed));
        generators.Add(new RidgeCliffsGenerator(seed, 70));
        generators.Add(new TopSoilGrassGenerator(seed, Vox.mat.DIRT, Vox.mat.GRASS, Vox.mat.DRY_GRASS, 11));
        generators.Add(new LandmarkMoundGenerator());

        postGenerators.Add(new ScatterVoxelAssets(seed));
        finalGenerators.Add(new LootOnSurfaceGenerator(seed));
    }
}
