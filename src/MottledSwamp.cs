/*
 * Fills the inherited lists with a rolling sand floor, swamp ridges, scattered mounds and a
 * landmark mound, then swamp grass and scattered assets, then surface loot.
 */
using UnityEngine;
using radium;

public class MottledSwamp : Biome
{
    public MottledSwamp( TerrainManager in_terrain ) : base( in_terrain )
    {

        generators.Add(new RollingSandFloorGenerator(seed));
        generators.Add(new SwampRidgesGenerator(seed));
        generators.Add(new ScatteredMoundsGenerator(seed, 80));
        generators.Add(new LandmarkMoundGenerator());
        postGenerators.Add(new AddGrassToSwampGenerator(seed));

        postGenerators.Add(new ScatterVoxelAssets(seed));
        finalGenerators.Add(new LootOnSurfaceGenerator(seed));
    }
}
