/*
 * Places voxel models at the chunk's listed asset locations, then stamps any biome landmark whose
 * location falls inside the chunk. For each location it scans up through the set's height range
 * for a voxel of an allowed material with an empty neighbour in one of the set's directions. It
 * checks that the column above is empty for the model's height and rejects placements whose upper
 * voxels are too blocked or whose lower voxels hang over too much air. It then writes the model
 * with a random quarter-turn rotation. Landmarks get their final world location recorded on their
 * set and may be partly skipped where noise falls below 0.2.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using radium;
using LibNoise;

public class ScatterVoxelAssets : IVoxelGenerator
{
    private FastNoise noise;
    private System.Random rand;
    private int seed;
    
    public ScatterVoxelAssets(int inSeed)
    {
        seed = inSeed;
        noise = new FastNoise();
        ((FastNoiseBasis)noise).Seed = inSeed;
        noise.Frequency = 0.3f;
        noise.OctaveCount = 1;
    }

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vec = new IntVec3();
        IntVec3 offset = chunk.wsOffset;
        IntVec3 relativePos;
        IntVec3 editPos = new IntVec3();
        // Reseeded with the same seed on each call, so the rotation rolls restart for each chunk
        // and depend only on how many locations reach the rotation step.
        rand = new System.Random(seed);
        byte mat, other;
        int rot;
        ExplicitVoxel voxel;
        bool spawnedPillar;

        foreach (VoxelAssetLocation loc in chunk.voxelModelLocations)
        {
            ScatterSet set = loc.set;
            // mat stays 0 and stands for an empty voxel in every comparison below.
            mat = 0;
            int spawnHeight = (int)set.heightRange.x;
            int spawnMaxHeight = (int)set.heightRange.y; //exclusive
            relativePos = loc.pos - offset;
            vec = relativePos;
            spawnedPillar = false;
            // If no match is found, relativePos.y ends at spawnMaxHeight and the location is
            // skipped; on a match, relativePos keeps the height of the matching voxel, which
            // becomes the model's base.
            for (relativePos.y = spawnHeight; relativePos.y < spawnMaxHeight; relativePos.y++)
            {
                other = voxels.GetVoxel(relativePos);
                if (other == mat) continue;
                //if it's not an empty voxel, check the neighbors to see if we should spawn
                for (int t = 0; t < set.foundOn.types.Length; t++)
                {
                    if ((byte)set.foundOn.types[t] != other) continue;
                    foreach (Direction rel in set.directions)
                    {
                        vec = relativePos + rel.AsIntVec3();
                        // One empty neighbour in any listed direction is enough, and the breaks
                        // leave all three loops as soon as one is found.
                        if (voxels.GetVoxelOuterFour(vec) == mat)
                        {
                            spawnedPillar = true;
                            break;
                        }
                    }
                    if (spawnedPillar) break;
                }
                if (spawnedPillar) break;
            }
            if (!spawnedPillar)
            {
                continue;
            }
            rot = rand.Next(0, 4);
            // Example: a model whose max.y is 6 checks the 3 voxels at base + 1 to base + 3, and
            // any non-empty one cancels the placement.
            int modelHeight = set.models[loc.model_idx].max.y - 2;
            IntVec3 offsetPos = relativePos;
            IntVec3 checkPos = relativePos;
            bool spotFree = true;
            for (int y = 1; y < modelHeight; y++)
            {
                checkPos.y = relativePos.y + y;
                if (voxels.GetVoxelClamped(checkPos) != 0)
                {
                    spotFree = false;
                    break;
                }
            }
            if (!spotFree)
            {
                continue;
            }
            List<ExplicitVoxel> modelVoxels = set.models[loc.model_idx].voxels;
            int u = 0; //number of upper (+1) voxel addons
            int uBlocked = 0; //number of upper addons in world space which are covered by another block
            int lFreeBelow = 0; //number of lower (-1) addons in world space which are not covered by another block
            int l = 0; //number of lower (-1) addons
            for (int i = 0; i < modelVoxels.Count; i ++)
            {
                offsetPos = modelVoxels[i].GetVoxelRotated(rot);
                // Only rotated voxels above y 1 count as upper and only those below 0 count as
                // lower; voxels at y 0 and 1 are not counted.
                if (offsetPos.y > 1)
                {
                    u++;
                    editPos = relativePos + offsetPos;
                    if (voxels.GetVoxelOuterEight(editPos) != mat)
                    {
                        uBlocked++;
                    }
                }
                else if (offsetPos.y < 0)
                {
                    l++;
                    editPos = relativePos + offsetPos;
                    if (voxels.GetVoxelOuterEight(editPos) == mat)
                    {
                        lFreeBelow++;
                    }
                }
                else continue; //dont count addons which are on the base level
            }
            //if more than some % of the second floor is infringed, cancel
            if (uBlocked > (int)((float)u * 0.1f)) continue;
            // Example: with 10 lower voxels, placement fails when more than 5 of them sit over
            // empty space; with 10 upper voxels, more than 1 blocked already fails the check
            // above.
            if (lFreeBelow > (int)((float)l * 0.5f)) continue;

            for (int i = 0; i < modelVoxels.Count; i++)
            {
                voxel = modelVoxels[i];
                editPos = relativePos + voxel.GetVoxelRotated(rot);
                // set.replaceAll is passed as the final flag of the outer-set call for every model
                // voxel.
                voxels.SetVoxelOuter(editPos, voxel.material, set.replaceAll);
            }
        }

        // Landmarks are tested against the chunk's x-z footprint only; y is not checked.
        for (int i = 0; i < biome.assets.landmarks.Count; i ++)
        {
            LandmarkVoxelAssetSet set = biome.assets.landmarks[i];
            IntVec3 pos = set.location;
            IntVec3 wsOffset = chunk.wsOffset;
            IntVec3 wsMax = wsOffset + new IntVec3(chunk.voxels.width, 0, chunk.voxels.width); //exclusive
            if (pos.x >= wsOffset.x && pos.x < wsMax.x 
                && pos.z >= wsOffset.z && pos.z < wsMax.z)
            {
                pos -= wsOffset;
                // Scans up from y 0 to the first empty voxel, stopping at 128, and the landmark's
                // base goes there.
                if (set.placeOnSurface)
                {
                    pos.y = 0;
                    while (pos.y < 128)
                    {
                        if (voxels.GetVoxel(pos) == 0)
                        {
                            break;
                        }
                        pos.y += 1;
                    }
                }
                // Writes the chosen world position back onto the landmark set and marks it
                // finalized; this runs on each call whose chunk contains the landmark.
                set.location = pos + wsOffset;
                set.locationFinalized = true;
                float noiseVal;
                VoxelModel model = set.voxelModel;
                for (int a = 0; a < model.voxels.Count; a++)
                {
                    voxel = model.voxels[a];
                    editPos = pos + voxel.pos + set.offset;
                    if (set.damageWithNoise)
                    {
                        // Noise is sampled at twice the chunk-local edit position, so the pattern
                        // of dropped voxels depends on where the landmark sits within its chunk.
                        noiseVal = (float)noise.GetValue(editPos.x * 2.0, editPos.y * 2.0, editPos.z * 2.0);
                        noiseVal = (noiseVal + 1.0f) * 0.5f;
                        if (noiseVal < 0.2f) continue;
                    }
                    voxels.SetVoxelOuter(editPos, voxel.material, true);
                }
            }
        }
    }
}
