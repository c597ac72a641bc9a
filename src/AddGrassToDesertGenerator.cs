/*
 * Adds a grass layer over terrain already present in the chunk. For each column, a 2D world-space
 * noise picks a starting height, and the scan upward from there turns every solid voxel whose
 * upper neighbour is empty into type 47. It only rewrites non-zero voxels, so it changes nothing
 * in an empty chunk.
 */
using UnityEngine;
using LibNoise;
using radium;

public class AddGrassToDesertGenerator : IVoxelGenerator
{
    private FastNoise grassHeightNoise;

    private int maxGrassHeight = 10;

    public AddGrassToDesertGenerator(int seed)
    {
        grassHeightNoise = new FastNoise(seed + 5);
        grassHeightNoise.Frequency = 0.05f;
        grassHeightNoise.OctaveCount = 1;
        grassHeightNoise.NoiseQuality = NoiseQuality.Standard;
    }

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 offset = chunk.wsOffset;
        IntVec3 wsCoords = new IntVec3();
        IntVec3 lsCoords = new IntVec3();
        IntVec3 abCoords = new IntVec3();

        for (lsCoords.x = 0; lsCoords.x < voxels.width; lsCoords.x++)
        {
            wsCoords.x = lsCoords.x + offset.x;
            for (lsCoords.z = 0; lsCoords.z < voxels.width; lsCoords.z++)
            {
                wsCoords.z = lsCoords.z + offset.z;

                // determine the height of the grass for this column
                float grassHeightNoiseVal = (float)grassHeightNoise.GetValue(wsCoords.x, 0, wsCoords.z);
                // Noise in -1..1 is mapped to 0..1, scaled by maxGrassHeight and lifted by 25, so
                // the scan starts between 25 and 35; a sample of 0 gives 0.5 * 10 + 25 = 30, and
                // voxels below that stay as they are.
                grassHeightNoiseVal = (grassHeightNoiseVal + 1.0f) * 0.5f;
                grassHeightNoiseVal *= maxGrassHeight;
                grassHeightNoiseVal += 25;

                abCoords = lsCoords;
                lsCoords.y = (int)grassHeightNoiseVal;

                // replace any exposed blocks with grass
                while (lsCoords.y < 255)
                {
                    // abCoords.y is set one above lsCoords.y, so the test below compares each
                    // voxel with the one directly over it and only exposed solid surfaces,
                    // including overhang tops, become grass.
                    abCoords.y = lsCoords.y + 1;

                    if (voxels.GetVoxel(lsCoords) != 0 && voxels.GetVoxel(abCoords) == 0)
                        voxels.SetVoxel(lsCoords, 47);

                    lsCoords.y++;
                }
            }
        }
    }
}
