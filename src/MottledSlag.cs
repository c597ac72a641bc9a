/*
 * Fills the inherited lists with a sand floor, slag reef, scattered mounds, mottled slag and
 * boulders; caves are carved, swamp grass added and assets scattered as post steps, with surface
 * loot last. No landmark mound is added.
 */
using UnityEngine;
using radium;

public class MottledSlag : Biome
{
    public MottledSlag( TerrainManager in_terrain ) : base( in_terrain )
    {
        //add slag reef
        //add scattered mounds of slag
        //scatter slag boulders
        //hollow out caves
        generators.Add(new SandyFloorGenerator());
        generators.Add(new SlagReefGenerator(seed));
        generators.Add(new ScatteredMoundsGenerator(seed, 20));
        generators.Add(new MottledSlagGenerator(seed));
        generators.Add(new Boulders(seed, 0 , 20, 4, new Vector3(1,0,0)));

        postGenerators.Add(new CarveOutCavesGenerator(seed));
        postGenerators.Add(new AddGrassToSwampGenerator(seed));

        postGenerators.Add(new ScatterVoxelAssets(seed));
        finalGenerators.Add(new LootOnSurfaceGenerator(seed));
    }
}
