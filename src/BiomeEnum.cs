/// <summary>
/// Ten named biomes, followed by NONE for no biome.
/// </summary>
public enum BiomeEnum
{
    DEEPROOT_GROVE,
    FLORID_VALE,
    FLORID_PEAKS,
    GOLDEN_FOREST,
    GOLDEN_WASTE,
    MOTTLED_SWAMP,
    MOTTLED_SLAG,
    SINKING_WOOD,
    SINKING_CLIFFS,
    GASPING_BURROWS,
    NONE,
}
