/*
 * Fills the inherited generator lists with a volcano floor, volumetric caves, a large stump,
 * spires and a landmark mound, then grey grass and scattered assets, then surface loot.
 */
using UnityEngine;
using radium;

public class GaspingBurrows : Biome
{

    public GaspingBurrows( TerrainManager in_terrain ) : base( in_terrain )
    {
        generators.Add(new VolcanoFloorGenerator(seed));
        generators.Add(new VolumetricCavesGenerator(seed, 60, new Vector3(0,1,1)));
        generators.Add(new LargeStumpGenerator(seed));
        generators.Add(new BuildSpiresGenerator(seed, false));
        generators.Add(new LandmarkMoundGenerator());

        postGenerators.Add(new AddGreyGrass());
        postGenerators.Add(new ScatterVoxelAssets(seed));
        finalGenerators.Add(new LootOnSurfaceGenerator(seed));
    }
}
