/*
 * Appends sand floor, vale ridges, low hills, grass topsoil, shore and a landmark mound to the
 * inherited generators, scattered voxel assets as a post step, and snow and surface loot last.
 */
using UnityEngine;
using radium;

public class FloridVale : Biome
{
    public FloridVale( TerrainManager in_terrain ) : base( in_terrain )
    {
        generators.Add(new SandyFloorGenerator());
        generators.Add(new ValeRidgesGenerator(seed));
        generators.Add(new LowRidgesAndHillsGenerator(seed, 32, 2 , 1));
        generators.Add(new TopSoilGrassGenerator(seed, Vox.mat.DIRT, Vox.mat.GRASS, Vox.mat.DRY_GRASS, 11));
        generators.Add(new SandyShoreGenerator(seed, 15));
        generators.Add(new LandmarkMoundGenerator());

        postGenerators.Add(new ScatterVoxelAssets(seed));

        finalGenerators.Add(new AddSnow(100));
        finalGenerators.Add(new LootOnSurfaceGenerator(seed));
    }
}
