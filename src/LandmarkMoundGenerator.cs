/*
 * For each landmark near the chunk, raises a mound in every column within a radius of it, filling
 * solid voxels from y 0 up to a height given by a logistic curve of distance. Heights run from
 * about 10 at the radius to 19 at the centre, and a top voxel above y 15 gets a different
 * material.
 */
using UnityEngine;
using radium;
using LibNoise;

public class LandmarkMoundGenerator : IVoxelGenerator
{
    private float MOUND_RADIUS = 40.0f;
    private float MOUND_HEIGHT = 20.0f;

    public LandmarkMoundGenerator()
    {

    }
    
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        int chunkSize = chunk.voxels.width;
        IntVec3 wsOffset = chunk.wsOffset;
        for (int i = 0; i < biome.assets.landmarks.Count; i++)
        {
            IntVec3 landmarkLoc = biome.assets.landmarks[i].location;
            IntVec3 dist = wsOffset - landmarkLoc;
            // Chunks whose offset is at least twice the cut-out radius from the landmark are
            // skipped; the distance is measured from the chunk's corner, not its centre.
            if ((int)dist.Magnitude() >= biome.assets.landmarks[i].cutOutRadius*2)
            {
                continue;
            }
            // The field is overwritten for each landmark, so the radius is 1.2 times the cut-out
            // radius of the landmark being processed.
            MOUND_RADIUS = biome.assets.landmarks[i].cutOutRadius*1.2f;
            IntVec3 vec = IntVec3.Zero();
            for (vec.x = 0; vec.x < chunkSize; vec.x++)
            {
                for (vec.z = 0; vec.z < chunkSize; vec.z++)
                {
                    IntVec3 ws = wsOffset + vec;
                    float dd = (ws - landmarkLoc).Magnitude();
                    if (dd > MOUND_RADIUS) continue;
                    float normalDistance = 1.0f - dd / MOUND_RADIUS;
                    // Example: at the centre normalDistance is 1, giving 1 / (1 + e^-12), about 1,
                    // so groundHeight is 19; at the radius it is 0, giving 0.5 and a height of 10.
                    float height = 1 / (1 + Mathf.Pow(2.71828f, normalDistance * -12.0f));
                    int groundHeight = (int)(height * MOUND_HEIGHT);
                    vec.y = groundHeight;
                    while (vec.y >= 0)
                    {
                        if (vec.y > 15 && vec.y == groundHeight)
                            chunk.voxels.SetVoxel(vec, 3);
                        else
                            chunk.voxels.SetVoxel(vec, 16);
                        vec.y--;
                    }
                }
            }
        }
    }
}
