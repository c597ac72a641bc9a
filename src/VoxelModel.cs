/*
 * Loads voxel models from packed byte assets into a list of positioned, material-tagged voxels
 * while tracking their bounds, and rotates single voxel positions by quarter turns about the
 * vertical axis.
 */
using System.Collections.Generic;
using radium;
using Material = UnityEngine.Material;
using UnityEngine;

// single voxel as voxel, material, and of course position
[System.Serializable]
public struct ExplicitVoxel
{
    public IntVec3 pos;
    public byte material;

    // we only support 90-degree rotations
    public IntVec3 GetVoxelRotated( int rotations )
    {
        // Quarter turns about Y; y never changes. For pos (1, 0, 2) one turn gives (2, 0, -1) and
        // two give (-1, 0, -2); any count outside 0 to 3, including 4 or negatives, returns pos
        // unchanged.
        IntVec3 rv = pos;
        switch( rotations )
        {
            case 0:
                return pos;
            case 1:
                rv.x = pos.z;
                rv.z = -pos.x;
                return rv;
            case 2:
                rv.x = -pos.x;
                rv.z = -pos.z;
                return rv;
            case 3:
                rv.x = -pos.z;
                rv.z = pos.x;
                return rv;
        }
        return pos;
    }
}

public class VoxelModel
{
    public List<ExplicitVoxel> voxels;
    public IntVec3 min = new IntVec3();
    public IntVec3 max = new IntVec3();

    public VoxelModel() {}

    public void SetNumVoxels( int num_voxels )
    {
        // Replaces the list with an empty one; the number only sets its capacity.
        voxels = new List<ExplicitVoxel>( num_voxels );
    }

    public void LoadVoxels( TextAsset asset )
    {
        byte[] bytesAsBytes = asset.bytes;
        // Each voxel record is 8 bytes; trailing bytes short of a full record are ignored.
        int count = bytesAsBytes.Length / 8;
        SetNumVoxels( count );

        int i, x, y, z, baseI, tmp;
        byte mask, mat;

        for( i = 0; i < count; i++ )
        {
            baseI = i * 8;
            // Byte 7 is the material; records with material 0 are skipped and leave the bounds
            // alone.
            mat = bytesAsBytes[baseI + 7];

            if( mat == 0 )
                continue;

            // Each axis is a sign byte, non-zero meaning negative, then a magnitude byte, so
            // coordinates run -255 to 255; byte 6 is not read. Bytes 1,3,0,2,0,5 place the voxel
            // at (-3, 2, 5).
            mask = bytesAsBytes[baseI + 0];
            x = bytesAsBytes[baseI + 1];
            x = mask == 0 ? x : -x;

            mask = bytesAsBytes[baseI + 2];
            y = bytesAsBytes[baseI + 3];
            y = mask == 0 ? y : -y;

            mask = bytesAsBytes[baseI + 4];
            z = bytesAsBytes[baseI + 5];
            z = mask == 0 ? z : -z;

            ExplicitVoxel v = new ExplicitVoxel();
            v.pos = new IntVec3( x, y, z );
            v.material = mat;
            voxels.Add( v );

            // update bounds
            min.x = ( x < min.x ) ? x : min.x;
            // Bounds are only widened, never reset, so loading a second asset into one model
            // replaces the voxel list but keeps bounds grown by both.
            max.x = ( x > max.x ) ? x : max.x;
            min.y = ( y < min.y ) ? y : min.y;
            max.y = ( y > max.y ) ? y : max.y;
            min.z = ( z < min.z ) ? z : min.z;
            max.z = ( z > max.z ) ? z : max.z;
        }
    }
}
