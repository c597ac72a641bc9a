/*
 * Fills the inherited lists with a sand floor, a perimeter canyon, a golden floor, desert grass,
 * boulders and a landmark mound, then scattered voxel assets and finally surface loot.
 */
using UnityEngine;
using radium;

public class GoldenWaste : Biome
{
    public GoldenWaste( TerrainManager in_terrain ) : base( in_terrain )
    {

        generators.Add(new SandyFloorGenerator());
        generators.Add(new PerimeterCanyonGenerator(seed));
        generators.Add(new GoldenFloorGenerator(seed, 35));
        generators.Add(new AddGrassToDesertGenerator(seed));
        generators.Add(new Boulders(seed, 0 , 30, 4, new Vector3(1,1,1)));
        generators.Add(new LandmarkMoundGenerator());

        postGenerators.Add(new ScatterVoxelAssets(seed));

        finalGenerators.Add(new LootOnSurfaceGenerator(seed));
    }
}
