using UnityEngine;
using LibNoise;
using radium;

/// <summary>
/// Lays a thin sand floor of type 16 that thins with distance from the map centre.
/// </summary>
public class RollingSandFloorGenerator : IVoxelGenerator
{
    FastBillow heightNoise;

    public RollingSandFloorGenerator(int seed)
    {
        heightNoise = new FastBillow(seed);
        heightNoise.Frequency = 0.015f;
        heightNoise.OctaveCount = 2;
        heightNoise.NoiseQuality = NoiseQuality.Standard;
    }

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        // if this is an edge generator, then only use mask for locations in between edge of map and +2 chunk width
        IntVec3 c = chunk.chunkCoord;
        int xLimit = biome.terrain.chunksAlongX - 2;
        int zLimit = biome.terrain.chunksAlongZ - 2;
        // Only chunks within two of the map edge consult the mask; interior chunks treat it as 1
        // and always get floor.
        bool maskPresent = (c.x < 2 || c.x >= xLimit || c.z < 2 || c.z >= zLimit);
        
        // create sandFloor in the middle of the map
        IntVec2 ctr = new IntVec2();
        // Centre in blocks, e.g. 16 chunks of width 32 along x gives x 256.
        ctr.x = biome.terrain.chunksAlongX * biome.terrain.data.chunkWidth / 2;
        ctr.z = biome.terrain.chunksAlongZ * biome.terrain.data.chunkWidth / 2;

        float invBridgeDist = 0.00125f;
        float worldMask;

        VoxelContainer voxels = chunk.voxels;
        IntVec3 offset = chunk.wsOffset;
        IntVec3 lsCoords = new IntVec3();
        IntVec3 abCoords = new IntVec3();

        for (lsCoords.x = 0; lsCoords.x < voxels.width; lsCoords.x++)
        {
            abCoords.x = lsCoords.x + offset.x;

            for (lsCoords.z = 0; lsCoords.z < voxels.width; lsCoords.z++)
            {
                abCoords.z = lsCoords.z + offset.z;

                // if the current voxels are not on the outer edges of the map, skip the mask check entirely...
                // in other words, only use mask trimming for edge sand generation, not the entire world map
                worldMask = maskPresent ? biome.GetWorldMask(abCoords.x, abCoords.z) : 1.0f;
                // Edge columns with a weak mask get no floor at all.
                if (worldMask < 0.2f)
                    continue;

                // calculate height at this location such that the map remains walkable
                float heightVal = (float)heightNoise.GetValue(abCoords.x, 0, abCoords.z);
                heightVal = (heightVal + 1.0f) * 0.5f;

                // determine distance from the center of the map zero being center and 1.0 being the farthest
                float distFromCtr = Mathf.Sqrt(ctr.SqDistanceTo(abCoords));

                // scale is 1.0 at center and ~0.0 on the far side
                float scale = 1.0f - distFromCtr * invBridgeDist;

                // gives us a y position for layer based on dist from the center
                int val = (int)(heightVal * 10.0f * scale) + 1;

                for (lsCoords.y = 0; lsCoords.y < val; lsCoords.y++)
                {
                    voxels.SetVoxel(lsCoords, 16);
                }
            }
        }
    }
}
