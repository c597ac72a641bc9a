/*
 * Holds the data types used to place voxel assets: an axis-and-sign direction with grid offsets, a
 * material filter, scatter settings that gather voxel files from a Resources folder, and landmark
 * sets that wrap TextAssets loaded by name or by folder. The serializable classes set their
 * defaults in their constructors.
 */
using System.Collections.Generic;
using radium;
using UnityEngine;

public class Direction
{
    public enum Axis { X = 0, Y = 1, Z = 2 }
    public Axis axis;
    public int sign;

    public Direction() {}

    public Direction( Axis in_axis , int s )
    {
        axis = in_axis;
        sign = s;
    }

    /// <summary>
    /// Sets only the chosen axis to sign; the other components keep what a new IntVec3 holds.
    /// </summary>
    public IntVec3 AsIntVec3()
    {
        IntVec3 rv = new IntVec3 ();
        rv [ (int)axis ] = sign;
        return rv;
    }
    // voxel = voxel size
    public Vector3 VoxelOffset( float voxel )
    {
        // Starts at the voxel's centre on every axis and moves half a voxel further along the
        // chosen axis: size 1, X and sign 1 give (1, 0.5, 0.5), and sign -1 gives (0, 0.5, 0.5),
        // the centre of that face.
        float offset = voxel * 0.5f ;
        Vector3 rv = new Vector3 (offset, offset, offset);

        rv [(int)axis]  += offset * sign;

        return rv;
    }
}

[System.Serializable]
public class BlockList
{
    public Vox.mat[] types;

    /// <summary>
    /// Leaves types unassigned; it must be set before HasType runs, since the loop reads
    /// types.Length.
    /// </summary>
    public BlockList() {}

    public BlockList( int numTypes ) {
        types = new Vox.mat[numTypes];
    }

    /// <summary>
    /// Linear scan comparing the raw byte against each listed material cast to byte; an empty array
    /// matches nothing.
    /// </summary>
    public bool HasType( byte m )
    {
        for(int i = 0; i < types.Length; i ++)
        {
            if( m == (byte)types[i] )
                return true;
        }
        return false;
    }
}

[System.Serializable]
public class ScatterSet
{
    public List<TextAsset> byteFiles;

    public uint numInLevel;
    public Vector2 heightRange;
    public BlockList foundOn;
    public Orientation orientation;
    public bool replaceAll = true;
    public List<Direction> directions = new List<Direction>();

    public List<VoxelModel> models = new List<VoxelModel>();
    public BiomeColor biome;

    /// <summary>
    /// Defaults: 200 placements, heights 14 to 255, on-top orientation, any biome, and a foundOn
    /// with no types array.
    /// </summary>
    public ScatterSet()
    {
        byteFiles = new List<TextAsset>();
        numInLevel = 200;
        heightRange = new Vector2( 14 , 255);
        foundOn = new BlockList();
        orientation = Orientation.ONTOP;
        replaceAll = true;
        biome = BiomeColor.ANY;
    }

    public void AddAllByteFilesInFolder( string resourceFolder)
    {
        TextAsset[] rezAssets = Resources.LoadAll<TextAsset>( resourceFolder );

        // A folder with no TextAssets logs an error and leaves byteFiles unchanged; otherwise
        // every asset is appended, so loading one folder twice adds each asset twice.
        if ( rezAssets.Length == 0)
        {
            Debug.LogError("No voxel assets found in: " + resourceFolder);
            return;
        }
        for (int i = 0; i < rezAssets.Length ; i ++ )
        {
            byteFiles.Add(rezAssets[i]);
        }
    }
}


// used for placing landmark assets
public class LandmarkVoxelAsset
{
    public TextAsset data;
    public List<IntVec3> keyPoints;

    public LandmarkVoxelAsset()
    {
        keyPoints = new List<IntVec3>();
    }

    public void SetByteFileResource( string resourceName )
    {
        TextAsset asset = Resources.Load<TextAsset>( resourceName );
        // On a failed load the error is logged and any earlier data is kept.
        if( asset == null )
        {
            Debug.LogError("Missing voxel asset: " + resourceName );
            return;
        }

        data = asset;
    }

    public void SetTextAsset( TextAsset asset )
    {
        data = asset;
    }
}

[System.Serializable]
public class LandmarkVoxelAssetSet
{
    public VoxelLandmark type;
    public bool placeOnSurface;
    public IntVec3 offset;
    public List<LandmarkVoxelAsset> assets;

    public int cutOutRadius;
    public bool damageWithNoise;

    public Vector2 depthMinMax;
    public Vector2 widthMinMax;
    public bool useDebugLocation;

    // Used solely in local device generation only
    [HideInInspector]
    public LandmarkVoxelAsset asset;
    [HideInInspector]
    public VoxelModel voxelModel;
    [HideInInspector]
    public IntVec3 location;
    [HideInInspector]
    public IntVec3 homeChunk;
    [HideInInspector]
    public bool locationFinalized;

    
    public LandmarkVoxelAssetSet()
    {
        offset = new IntVec3();
        placeOnSurface = false;
        assets = new List<LandmarkVoxelAsset>();
        cutOutRadius = 50;
        damageWithNoise = false;
        depthMinMax = new Vector2(0.1f, 0.9f);
        widthMinMax = new Vector2(0.1f, 0.9f);
        useDebugLocation = false;
    }

    /// <summary>
    /// Wraps each TextAsset in its own LandmarkVoxelAsset with no key points; unlike ScatterSet, an
    /// empty folder adds nothing and logs nothing.
    /// </summary>
    public void LoadAllInFolder( string path )
    {
        TextAsset[] resources = Resources.LoadAll<TextAsset>( path  );

        for(int t = 0; t < resources.Length; t ++ )
        {
            LandmarkVoxelAsset lvx = new LandmarkVoxelAsset();
            lvx.SetTextAsset(resources[t]);
            assets.Add(lvx);
        }
    }

}
