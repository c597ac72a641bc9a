/*
 * Voxel generators that each rewrite one TerrainChunk's voxels in EditVoxels, guided by the
 * chunk's Biome. Some place or remove solid shape from noise, heights or layers. Others recolour
 * materials already present by height, exposure or noise. Two mark biome masks or structure
 * origins for debugging. The recolouring passes read what earlier passes wrote, so the order
 * generators run on a chunk decides the result.
 */
using UnityEngine;
using radium;

using LibNoise;
using LibNoise.Transformer;
using LibNoise.Filter;

using Procedural;

public class VisualizeBiomeMask : IVoxelGenerator
{
	public VisualizeBiomeMask() { }

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vpos = new IntVec3();
        IntVec3 vposOffset = chunk.wsOffset;

        for (int z = 0; z < voxels.width; z++)
        {
            for (int x = 0; x < voxels.width; x++)
            {
                for (int y = 0; y < voxels.height; y++)
                {
                    // The colour depends only on world x and z, so the whole column gets one
                    // material.
                    Vector3 biome_mask = biome.GetBiomeColor(x + vposOffset.x, z + vposOffset.z);
                    byte mat = 0;
                    // The largest component picks the material: x gives 1, z gives 2, y gives 3,
                    // and ties favour x, then z. For example, (0.2, 0.5, 0.5) ties z with y and
                    // gives 2.
                    if(biome_mask.x >= biome_mask.z && biome_mask.x >= biome_mask.y)
                    {
                    	mat = 1;
                    }
                    else if(biome_mask.z >= biome_mask.x && biome_mask.z >= biome_mask.y)
                    {
                    	mat = 2;
                    }
                    else if(biome_mask.y >= biome_mask.x && biome_mask.y >= biome_mask.z)
                    {
                    	mat = 3;
                    }
                    vpos.Set(x, y, z);
                    voxels.SetVoxel(vpos, mat);
                }
            }
        }
    }
}

public class BlobbyIslands : IVoxelGenerator
{
	FastBillow noise;
	byte material;
	float max_height;
	int biome_layer;
	/// <summary>
	/// Below world y 10 the noise is scaled down linearly. At y = 5 it is halved, and at y ≤ 0 the
	/// product is zero or negative, so nothing is placed.
	/// </summary>
	static float FLOOR_HEIGHT = 10.0f;
	
	public BlobbyIslands(int seed, byte in_material, int in_layer)
	{
		noise = new FastBillow();
		noise.Seed = seed;
		noise.Frequency = 0.01f;
		noise.OctaveCount = 2;
		material = in_material;
		biome_layer = in_layer;
	}

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vpos = new IntVec3();
        IntVec3 vposWorld = new IntVec3();
        IntVec3 vposOffset = chunk.wsOffset;

        for (int x = 0; x < voxels.width; x++)
        {
        	vposWorld.x = x + vposOffset.x;
            for (int z = 0; z < voxels.width; z++)
            {
            	vposWorld.z = z + vposOffset.z;
            	float mask = biome.GetWorldMask(vposWorld.x, vposWorld.z);
                // biome_layer indexes the Vector3 biome colour, so it must be 0, 1 or 2.
                float bm = biome.GetBiomeColor(vposWorld.x, vposWorld.z)[biome_layer];
            	for (int y = 0; y < voxels.height; y++)
                {
                	vposWorld.y = y + vposOffset.y;
                	// Sampling x at 1.2 times its position squeezes the blobs along x. The result
                	// is mapped from -1..1 to 0..1.
                	float noise_val = (float) noise.GetValue(vposWorld.x*(double)1.2f, vposWorld.y, vposWorld.z);
                	noise_val = (noise_val + 1.0f) * 0.5f;
                	noise_val *= mask;
                	noise_val *= bm;
                	noise_val *= vposWorld.y >= FLOOR_HEIGHT ? 1.0f : vposWorld.y/FLOOR_HEIGHT;
                	// A voxel is set only if noise × world mask × biome weight × floor ramp
                	// reaches 0.5. For example, 0.8 × 1 × 0.5 = 0.4 leaves it untouched. Voxels
                	// below the threshold are not cleared.
                	if(noise_val >= 0.5f)
                    {
                        vpos.Set(x, y, z);
                        voxels.SetVoxel(vpos, material);
                    }
                }
            }
        }
    }
}

public class ConvertTopBlocksGenerator : IVoxelGenerator
{
	FastNoise noise;
	byte to_a_mat;
	byte to_b_mat;
	byte from_mat;
	int startHeight;
	
	public ConvertTopBlocksGenerator(int seed, Vox.mat from, Vox.mat to_a, Vox.mat to_b, int minHeight = 0)
	{
		noise = new FastNoise();
		noise.Seed = seed;
		noise.Frequency = 0.034f;
		noise.OctaveCount = 2;
		from_mat = (byte)from;
		to_a_mat = (byte)to_a;
		to_b_mat = (byte)to_b;
		startHeight = minHeight;
	}

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
		IntVec3 vpos = new IntVec3();
        IntVec3 topVpos = new IntVec3();
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vposOffset = chunk.wsOffset;
        IntVec3 vposWorld = new IntVec3();
        for (int x = 0; x < voxels.width; x++)
        {
            vposWorld.x = x + vposOffset.x;
            for (int z = 0; z < voxels.width; z++)
            {
                vposWorld.z = z + vposOffset.z;
                // One 2D sample per column, with y fixed at 0, chooses the replacement for every
                // matching voxel in that column.
                float n = (float) noise.GetValue(vposWorld.x, 0.0, vposWorld.z);
                n = (n + 1f) * 0.5f; // normalize to 0 -> 1
                // startHeight is a chunk-local row, and rows below it are never converted.
                for (int i = startHeight; i < voxels.height; i++)
                {
                    vpos.Set(x, i, z);
                    if (voxels.GetVoxel(vpos) == from_mat)
                    {
                        topVpos.Set(x, i + 1, z);
                        // A from_mat voxel is converted only when GetVoxelOuterFour at the cell
                        // above returns 0. For the top row that cell is one past the chunk height.
                        if (voxels.GetVoxelOuterFour(topVpos) == 0)
                        {
                            // A normalized n strictly between 0 and 0.5 gives to_a and anything
                            // else gives to_b. For example, 0.3 gives a, while 0.7 or exactly 0
                            // gives b.
                            if (n > 0f && n < 0.5f)
                            {
                                voxels.SetVoxel(vpos, to_a_mat);
                            }
                            else
                            {
                                voxels.SetVoxel(vpos, to_b_mat);
                            }
                        }
                    }
                }
            }
        }
    }
}

public class AddSnow : IVoxelGenerator
{
	int baseHeight;
	int snowHeight;
	public AddSnow(int minHeight = 200)
	{
		baseHeight = minHeight;
	}
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vpos = new IntVec3();
        int i = 0;
        byte mat;
        
        /* do snow */
        Vector2 vpos2 = new Vector2();
        Vector3 wsMin = chunk.wsMin;
        for (vpos.z = 0; vpos.z < voxels.width; vpos.z++)
        {
            for (vpos.x = 0; vpos.x < voxels.width; vpos.x++)
            {
                vpos2.x = vpos.x + wsMin.x;
                vpos2.y = vpos.z + wsMin.z;
                float sv = Mathf.Sin(vpos2.x * 0.1f) * Mathf.Cos(vpos2.y * 0.1f);
                // The snow line is baseHeight plus sin(x·0.1)·cos(z·0.1)·15 at world x and z, so
                // it swings up to 15 rows either way. The cast truncates toward zero, so sv = 0.5
                // gives 7.5, which becomes baseHeight + 7. It is compared with the chunk-local y.
                snowHeight = (int)(sv * 15f) + baseHeight;
                bool isOpenToAir = true;
                // The scan runs downward from the second-highest row to the snow line, so the top
                // row is never changed.
                for (vpos.y = voxels.height - 2; vpos.y >= snowHeight; vpos.y--)
                {
                    i = voxels.PosToIndex(vpos);
                    mat = voxels.rawVoxels[i];
                    // Grass, dirt and sand turn to packed snow at any depth down to the snow line,
                    // exposed or buried.
                    if (mat == (byte)Vox.mat.grass || mat == (byte)Vox.mat.dirt || mat == (byte)Vox.mat.sand)
                    {
                        voxels.rawVoxels[i] = (byte)Vox.mat.packedsnow;
                    }
                    // Petals, twig and stalk get their snowy variants only when the voxel just
                    // above in this scan was air. Because isOpenToAir starts true, the first
                    // scanned voxel counts as exposed.
                    if (isOpenToAir)
                    {
                        if (mat == (byte)Vox.mat.petals)
                        {
                            voxels.rawVoxels[i] = (byte)Vox.mat.petals_snow;
                        }
                        else if (mat == (byte)Vox.mat.twig)
                        {
                            voxels.rawVoxels[i] = (byte)Vox.mat.twig_snow;
                        }
                        else if (mat == (byte)Vox.mat.stalk)
                        {
                            voxels.rawVoxels[i] = (byte)Vox.mat.stalk_snow;
                        }
                    }
                    // This uses the material read before any rewrite, so exposure follows the
                    // original voxels.
                    isOpenToAir = mat == (byte)Vox.mat.air;
                }
            }
        }
    }
}

public class AddStripes : IVoxelGenerator
{
	int startHeight;
	float inv360;
	int waveHeight;
	public AddStripes(int minHeight = 200)
	{
		startHeight = minHeight;
		// inv360 is 1/360.
		inv360 = 0.00277777778f;
	}

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vpos = new IntVec3();
        int i = 0;

        /* do stripes */
        Vector2 vpos2 = new Vector2();

        for (vpos.z = 0; vpos.z < voxels.width; vpos.z++)
        {
            for (vpos.x = 0; vpos.x < voxels.width; vpos.x++)
            {
                vpos2.Set(vpos.x, vpos.z);
                // This is the unsigned angle in degrees of the local (x, z) position from the +x
                // axis. With non-negative coordinates it lies in 0–90, and (0, 0) gives 0.
                float zangle = Vector2.Angle(Vector2.right, vpos2);
                float wave = Mathf.Sin(zangle * inv360);
                // The angle times 1/360 is fed to Sin as radians, at most 0.25. For example, (0,
                // 5) gives 90°, then 0.25, sin ≈ 0.247, times 25 is 6.18, so the stripe rises 6
                // rows above startHeight.
                waveHeight = (int)(wave * 25f) + startHeight;
                // i counts every voxel in z, x, y loop order, including skipped rows, because the
                // increment sits in the for header. Its position in rawVoxels therefore depends on
                // this nesting.
                for (vpos.y = 0; vpos.y < voxels.height; vpos.y++, i++)
                {
                    if (vpos.y < waveHeight)
                    {
                        continue;
                    }
                    switch (voxels.rawVoxels[i])
                    {
                        case (byte)Vox.mat.grass:
                        case (byte)Vox.mat.dirt:
                        case (byte)Vox.mat.sand:
                            voxels.rawVoxels[i] = (byte)Vox.mat.packedsnow;
                            break;
                    }
                }
            }
        }
    }
}

public class SandyShoreGenerator : IVoxelGenerator
{
	int water_level;

	public SandyShoreGenerator(int seed, int shore_height)
	{
		water_level = shore_height;
	}

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vpos = new IntVec3();
        int i = 0;

        for (vpos.z = 0; vpos.z < voxels.width; vpos.z++)
        {
        	for (vpos.y = 0; vpos.y < voxels.height; vpos.y++)
            {
				for (vpos.x = 0; vpos.x < voxels.width; vpos.x++, i++)
                {
                    // Chunk-local rows above water_level are skipped. At or below it, dirt, grass
                    // and sand become shore. i still advances on continue, and it follows this z,
                    // y, x nesting.
                    if (vpos.y > water_level)
                    {
                        continue;
                    }
                    
					byte mat = voxels.rawVoxels[i];
                    if (mat == (byte)Vox.mat.dirt 
                    		|| mat == (byte)Vox.mat.grass
                    		|| mat == (byte)Vox.mat.sand)
                    {
                    	voxels.rawVoxels[i] = (byte)Vox.mat.shore;
                    }
                }
            }
        }
	}
}

public class ClampWithHeightmapGenerator : IVoxelGenerator
{
	FastNoise noise;
	int top_voxel;
	int voxel_depth;
	
	public ClampWithHeightmapGenerator(int seed, int in_top_voxel, int in_voxel_depth)
	{
		noise = new FastNoise(seed);
        noise.Frequency = 0.012f;
        noise.OctaveCount = 1;
        
        noise.NoiseQuality = NoiseQuality.Fast;
        
        top_voxel = in_top_voxel;
        voxel_depth = in_voxel_depth;
	}
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
		VoxelContainer voxels = chunk.voxels;
        Vector3 wsMin = chunk.wsMin;
        
        // top_voxel and voxel_depth are voxel counts, converted to world units by voxels.size.
        float base_height = top_voxel * voxels.size;
        float voxel_height = voxel_depth * voxels.size;
        float wsX, wsZ, wsVal;
        double n;
        IntVec3 vpos = new IntVec3();
        
        for (int i = 0; i < voxels.width; i++)
        {
            for (int j = 0; j < voxels.width; j++)
            {
                wsX = i * voxels.size + wsMin.x;
                wsZ = j * voxels.size + wsMin.z;
                n = noise.GetValue((double)wsX, 0f, (double)wsZ);
                n = (n + 1.0) * 0.5;
                // The cut height is base_height minus n × voxel_height, with n in 0..1. For
                // example, with size 1, top 100, depth 20 and n = 0.25 the cut is at 95, and every
                // voxel whose world y is 95 or more is set to 0. Columns therefore end between
                // top_voxel − voxel_depth and top_voxel.
                wsVal = base_height - (float)n * voxel_height;
                for (int y = 0; y < voxels.height; y++)
                {
                    float wsY = y * voxels.size + wsMin.y;
                    if(wsY >= wsVal)
                    {
                        vpos.Set(i, y, j);
                        voxels.SetVoxel(vpos, 0);
                    }
                }
            }
        }
	}
}



public class FlatLayerGenerator : IVoxelGenerator
{
	int max_height;
	byte material;
	
	public FlatLayerGenerator(int in_max_height, byte in_material)
	{
		max_height = in_max_height;	
		material = in_material;
	}
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
		VoxelContainer voxels = chunk.voxels;
		IntVec3 vpos = new IntVec3();
		// This converts the chunk's world minimum y into voxel rows, truncating toward zero, so
		// max_height is a world row count. For example, wsMin.y 64 with size 2 gives an offset of
		// 32, and with max_height 40 local rows 0–7 are filled.
		int height_offset = (int)(chunk.wsMin.y/voxels.size);
		for (int x = 0; x < voxels.width; x++)
        {
        	for (int z = 0; z < voxels.width; z++)
            {
        		for (int y = 0; y < voxels.height; y++)
                {
        			int local_height = height_offset + y;
        			if(local_height < max_height)
                    {
        				vpos.Set(x, y, z);
        				voxels.SetVoxel(vpos, material);
        			}
        		}
        	}
        }
	}
}

public class SolidFillGenerator : IVoxelGenerator
{
	byte material;
	
	public SolidFillGenerator(byte in_material)
	{
		material = in_material;
	}
	
	/// <summary>
	/// Every voxel in the chunk is overwritten with material, whatever it held before.
	/// </summary>
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
		VoxelContainer voxels = chunk.voxels;
		IntVec3 vpos = new IntVec3();
		for (int x = 0; x < voxels.width; x++)
        {
        	for (int y = 0; y < voxels.height; y++)
            {
        		for (int z = 0; z < voxels.width; z++)
                {
        			vpos.Set(x, y, z);
        			voxels.SetVoxel(vpos, material);
        		}
        	}
        }
	}
}



public class OldFlamestoneGenerator : IVoxelGenerator
{
	FastBillow noise;
	
	public OldFlamestoneGenerator(int inSeed)
    {
        // The noise uses inSeed + 7899, so its pattern differs from a FastBillow seeded with
        // inSeed alone.
        noise = new FastBillow(inSeed + 7899);
#pragma warning disable
        noise.Frequency = 0.55f;
#pragma warning restore
        noise.OctaveCount = 1;
        noise.NoiseQuality = NoiseQuality.Fast;
    }
    
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 wsOffset = chunk.wsOffset;
        IntVec3 vpos = new IntVec3();
        Vector3 wspos;

        float glowscale = 1f;

#pragma warning disable
        for (vpos.x = 0; vpos.x < voxels.width; vpos.x++)
        {
            wspos.x = wsOffset.x + vpos.x;
            for (vpos.z = 0; vpos.z < voxels.width; vpos.z++)
            {
                wspos.z = wsOffset.z + vpos.z;
                // Chunk-local rows below 10 are skipped.
                for (vpos.y = 10; vpos.y < voxels.height; vpos.y++)
                {
                    wspos.y = wsOffset.y + vpos.y;
                    if (voxels.GetVoxel(vpos) == (byte)Vox.mat.olgstone)
                    {
                        float glowy = (float)noise.GetValue((double)wspos.x * glowscale, (double)wspos.y * glowscale, (double)wspos.z * glowscale);
                        // Only olgstone whose 3D billow value at its world position exceeds 0.9
                        // becomes glowystone. With glowscale 1, the positions are sampled
                        // unscaled.
                        if (glowy > 0.9f)
                        {
                            voxels.SetVoxel(vpos, (byte)Vox.mat.glowystone);
                        }
                    }
                }
            }
        }
#pragma warning restore
    }
}

public class DebugStructuresGenerator : IVoxelGenerator
{
	public DebugStructuresGenerator() { }

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        // Each structure origin recorded on the chunk is marked with olgstone through
        // SetVoxelOuter.
        for (int i = 0; i < chunk.voxelStructureOrigins.Count; i++)
        {
            chunk.voxels.SetVoxelOuter(chunk.voxelStructureOrigins[i], (byte)Vox.mat.olgstone, true);
        }
    }
}
