using radium;

/// <summary>
/// Groups a terrain chunk, an integer coordinate and a material byte.
/// </summary>
public struct EditVoxel
{
    public TerrainChunk chunk;
    public IntVec3 coord;
    public byte material;
}
