/// <summary>
/// Five surface materials: dirt, foliage, water, stone and sand.
/// </summary>
public enum AudioMat
{
    DIRT,
    FOLIAGE,
    WATER,
    STONE,
    SAND,
}
