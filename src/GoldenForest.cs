/*
 * Fills the inherited generator lists with sand and golden floors, ridge mesas, forest caves,
 * desert grass and a landmark mound, then scattered voxel assets and surface loot.
 */
using UnityEngine;
using radium;

public class GoldenForest : Biome
{
    public GoldenForest( TerrainManager in_terrain ) : base( in_terrain )
    {
        generators.Add(new SandyFloorGenerator());
        generators.Add(new GoldenFloorGenerator(seed, 35));
        generators.Add(new RidgeMesasGenerator(seed, 80));
        generators.Add(new ForestCaveGenerator(seed, 50));
        generators.Add(new AddGrassToDesertGenerator(seed));
        generators.Add(new LandmarkMoundGenerator());

        postGenerators.Add(new ScatterVoxelAssets(seed));
        finalGenerators.Add(new LootOnSurfaceGenerator(seed));
    }
}
