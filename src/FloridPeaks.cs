/*
 * Sets up the biome by appending to the inherited lists: floor, hills, a lone mountain, grass
 * topsoil, boulders, shore and a landmark mound; then scattered voxel assets; then snow and
 * surface loot, most seeded from the inherited seed.
 */
using UnityEngine;
using radium;

public class FloridPeaks : Biome
{
    public FloridPeaks( TerrainManager in_terrain ) : base( in_terrain )
    {
        generators.Add(new SandyFloorGenerator());
        generators.Add(new LowRidgesAndHillsGenerator(seed, 32, 2 , 1));
        generators.Add(new LoneMountainGenerator(seed, 240));
        generators.Add(new TopSoilGrassGenerator(seed, Vox.mat.DIRT, Vox.mat.GRASS, Vox.mat.DRY_GRASS, 11));
        generators.Add(new Boulders(seed, 0 , 30, 4, new Vector3(1,0,0)));
        generators.Add(new SandyShoreGenerator(seed, 15));
        generators.Add(new LandmarkMoundGenerator());

        postGenerators.Add(new ScatterVoxelAssets(seed));

        finalGenerators.Add(new AddSnow( 100 ));
        finalGenerators.Add(new LootOnSurfaceGenerator(seed));
    }
}
