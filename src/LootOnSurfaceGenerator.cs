/*
 * Decides for each chunk how many clumps of seven loot materials to place, using per-biome
 * percentage chances. Each clump is then placed by searching the voxel array from a random start
 * for a surface voxel of a given material at or above water level + 2. EditVoxels reseeds the
 * random generator from the chunk's hash code plus the seed and sets the altitude limit.
 * PlaceLootClumpOnSurface reads both fields, so it depends on EditVoxels having set them first.
 * The rolls happen in a fixed order after the reseed.
 */
using UnityEngine;
using System;
using radium;
using LibNoise;

public class LootOnSurfaceGenerator : IVoxelGenerator
{
    private System.Random randomizer;
    private int seed;
    private int minLootAltitude;
    /// <summary>
    /// The six axis-aligned neighbours of a voxel, tried in this order around each clump origin.
    /// </summary>
    private IntVec3[] offsets;

    public LootOnSurfaceGenerator(int inSeed)
    {
        seed = inSeed;
        offsets = new IntVec3[6];
        offsets[0] = new IntVec3(1, 0, 0);
        offsets[1] = new IntVec3(-1, 0, 0);
        offsets[2] = new IntVec3(0, 1, 0);
        offsets[3] = new IntVec3(0, -1, 0);
        offsets[4] = new IntVec3(0, 0, 1);
        offsets[5] = new IntVec3(0, 0, -1);
    }
    
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        randomizer = new System.Random(chunk.GetHashCode() + seed);
        // Clumps are never anchored below this height; it is set per call because it depends on
        // the biome passed in.
        minLootAltitude = biome.terrain.waterBlockLevel + 2;
        // The constants below are reused across biome cases as plain percentages; each loot kind
        // gets the value assigned to it, whatever the constant's name.
        int lootFloweringMin = 8;
        int lootFloweringMax = 5;
        int lootShortMin = 1;
        int lootShortMax = 50;
        int lootShortMid = 35;
        int lootTallMin = 10;
        int lootTallMid = 35;
        int lootBonesMin = 15;
        int lootBonesMax = 80;
        int lootFloweringChance = 0;
        int lootTallChance = 0;
        int lootShortChance = 0;
        int lootFloweringAreaChance = 0;
        int lootTallAreaChance = 0;
        int lootShortAreaChance = 0;
        int lootBonesChance = 0;
        // Each case sets seven chances in 0..100; an unlisted biome logs an error and leaves every
        // chance at 0, so no loot is placed.
        switch (biome.terrain.biome)
        {
            // Example: here flowering gets 35%, short 35%, short and flowering areas 8% each, tall
            // 0% and bones 80%.
            case BiomeEnum.FLORID_VALE:
                lootFloweringChance = lootShortMid;
                lootTallChance = 0;
                lootShortChance = lootTallMid;
                lootShortAreaChance = lootFloweringMin;
                lootFloweringAreaChance = lootFloweringMin;
                lootTallAreaChance = 0;
                lootBonesChance = lootBonesMax;
                break;
            case BiomeEnum.FLORID_PEAKS:
                lootFloweringChance = lootShortMid;
                lootTallChance = 0;
                lootShortChance = lootTallMid;
                lootShortAreaChance = lootFloweringMin;
                lootFloweringAreaChance = lootFloweringMin;
                lootTallAreaChance = 0;
                lootBonesChance = lootBonesMax;
                break;
            case BiomeEnum.GOLDEN_FOREST:
                lootFloweringChance = lootShortMax;
                lootTallChance = lootTallMin;
                lootShortChance = lootBonesMin;
                lootShortAreaChance = lootShortMin;
                lootFloweringAreaChance = lootFloweringMin;
                lootTallAreaChance = lootFloweringMax;
                lootBonesChance = lootBonesMax;
                break;
            case BiomeEnum.GOLDEN_WASTE:
                lootFloweringChance = lootShortMax;
                lootTallChance = lootTallMin;
                lootShortChance = lootBonesMin;
                lootShortAreaChance = lootShortMin;
                lootFloweringAreaChance = lootFloweringMin;
                lootTallAreaChance = lootFloweringMax;
                lootBonesChance = lootBonesMax;
                break;
            case BiomeEnum.MOTTLED_SWAMP:
                lootFloweringChance = lootShortMax;
                lootTallChance = lootShortMid;
                lootShortChance = lootBonesMin;
                lootShortAreaChance = 0;
                lootFloweringAreaChance = lootFloweringMin;
                lootTallAreaChance = lootFloweringMax;
                lootBonesChance = 90;
                break;
            case BiomeEnum.MOTTLED_SLAG:
                lootFloweringChance = lootShortMax;
                lootTallChance = lootShortMid;
                lootShortChance = lootBonesMin;
                lootShortAreaChance = 0;
                lootFloweringAreaChance = lootShortMin;
                lootTallAreaChance = lootFloweringMax;
                lootBonesChance = lootBonesMax;
                break;
            case BiomeEnum.SINKING_WOOD:
                lootFloweringChance = lootShortMax;
                lootTallChance = lootShortMax;
                lootShortChance = lootBonesMin;
                lootShortAreaChance = 0;
                lootFloweringAreaChance = lootShortMin;
                lootTallAreaChance = lootFloweringMax;
                lootBonesChance = lootBonesMax;
                break;
            case BiomeEnum.SINKING_CLIFFS:
                lootFloweringChance = lootShortMax;
                lootTallChance = lootShortMax;
                lootShortChance = lootBonesMin;
                lootShortAreaChance = 0;
                lootFloweringAreaChance = lootShortMin;
                lootTallAreaChance = lootFloweringMax;
                lootBonesChance = lootBonesMax;
                break;
            case BiomeEnum.GASPING_BURROWS:
                lootFloweringChance = lootShortMax;
                lootTallChance = lootShortMax;
                lootShortChance = lootBonesMin;
                lootShortAreaChance = 0;
                lootFloweringAreaChance = lootShortMin;
                lootTallAreaChance = lootFloweringMax;
                lootBonesChance = lootBonesMax;
                break;
            default:
                UnityEngine.Debug.LogError("Unknown biome enum.");
                break;
        }
        int lootFloweringAmt = 0;
        int lootTallAmt = 0;
        int lootShortAmt = 0;
        int lootFloweringAreas = 0;
        int lootTallAreas = 0;
        int lootShortAreas = 0;
        int lootBonesAreas = 0;
        // Next(0, 100) returns 0..99, so a chance of 35 succeeds on 35 of 100 values and 0 never
        // succeeds. Every roll runs even when its chance is 0, so later rolls keep the same place
        // in the sequence.
        if (randomizer.Next(0, 100) < lootFloweringChance)
        {
            // The upper bound is exclusive, giving 2 to 4 clumps.
            lootFloweringAmt = randomizer.Next(2, 5);
        }
        if (randomizer.Next(0, 100) < lootTallChance)
        {
            lootTallAmt = randomizer.Next(2, 5);
        }
        if (randomizer.Next(0, 100) < lootShortChance)
        {
            // With an exclusive upper bound this always yields 1.
            lootShortAmt = randomizer.Next(1, 2);
        }
        if (randomizer.Next(0, 100) < lootFloweringAreaChance)
        {
            lootFloweringAreas = randomizer.Next(1, 2);
        }
        if (randomizer.Next(0, 100) < lootTallAreaChance)
        {
            lootTallAreas = randomizer.Next(1, 2);
        }
        if (randomizer.Next(0, 100) < lootShortAreaChance)
        {
            lootShortAreas = randomizer.Next(1, 2);
        }
        if (randomizer.Next(0, 100) < lootBonesChance)
        {
            // 3 to 7 clumps.
            lootBonesAreas = randomizer.Next(3, 8);
        }
        // Each call below searches on its own and may reuse the same surface area; the last
        // argument is the per-neighbour percentage, and the bones clumps look for material 12
        // instead of 4.
        VoxelContainer voxels = chunk.voxels;
        for (int i = 0; i < lootFloweringAmt; i++)
        {
            PlaceLootClumpOnSurface(86, 4, voxels, 20);
        }
        for (int i = 0; i < lootTallAmt; i++)
        {
            PlaceLootClumpOnSurface(78, 4, voxels, 20);
        }
        for (int i = 0; i < lootShortAmt; i++)
        {
            PlaceLootClumpOnSurface(94, 4, voxels, 10);
        }
        for (int i = 0; i < lootFloweringAreas; i++)
        {
            PlaceLootClumpOnSurface(77, 4, voxels, 90);
        }
        for (int i = 0; i < lootTallAreas; i++)
        {
            PlaceLootClumpOnSurface(85, 4, voxels, 90);
        }
        for (int i = 0; i < lootShortAreas; i++)
        {
            PlaceLootClumpOnSurface(93, 4, voxels, 90);
        }
        for (int i = 0; i < lootBonesAreas; i++)
        {
            PlaceLootClumpOnSurface(87, 12, voxels, 50);
        }
    }

    /// <summary>
    /// Scans every voxel once, wrapping around from a random start index, and stops at the first
    /// voxel that has material foundIn, is flagged on the surface and sits at or above
    /// minLootAltitude. Each of its six neighbours gets its own roll, and lootMat is written there
    /// when the neighbour passes the container's surface check; the origin keeps its material. If
    /// no voxel qualifies, nothing changes.
    /// </summary>
    private void PlaceLootClumpOnSurface(byte lootMat, byte foundIn, VoxelContainer voxels, int neighborChance)
    {
        int max = voxels.numVoxels;
        int startPos = randomizer.Next(0, max);
        int pos = 0;
        IntVec3 origin, offset;
        for (int i = 0; i < max; i++)
        {
            // Example: with 4096 voxels and startPos 4000, indices run 4000..4095 and then
            // 0..3999, so each voxel is visited once.
            pos = (i + startPos) % max;
            if (voxels.rawVoxels[pos] == foundIn && voxels.onSurface[pos])
            {
                origin = voxels.IndexToPos(pos);
                if (origin.y < minLootAltitude)
                {
                    continue;
                }
                voxels.rawVoxels[pos] = foundIn;
                for (int a = 0; a < offsets.Length; a++)
                {
                    // With <= the chance is neighborChance + 1 out of 100: 20 passes on 21 values
                    // and 90 on 91.
                    if (randomizer.Next(0, 100) <= neighborChance)
                    {
                        offset = origin + offsets[a];
                        if (voxels.GetVoxelSurfaceOuterFour(offset))
                        {
                            voxels.SetVoxelOuter(offset, lootMat, true);
                        }
                    }
                }
                // Only the first qualifying voxel gets a clump, even if none of its neighbours was
                // written.
                break;
            }
        }
    }
}
