using radium;

/// <summary>
/// The voxel material table. A voxel byte is a material id; 0 is air. The atlas has 128 material
/// slots (tiles 2*id and 2*id+1), so ids stay below 128. Ids written as literals by generators:
/// 1 granite, 2 dirt, 3 grass, 4 sandstone, 5 dry grass, 8/9/11 canyon stones, 12 basalt (holy
/// stone), 16 sand (low dirt), 31 sea grass, 47 desert grass, 77-94 loot, 79 the chest marker,
/// 109-111 swamp grass over granite, basalt and sandstone.
/// </summary>
#pragma warning disable CS8981 // the callers name the enum `mat`
public static class Vox
{
	/// <summary>
	/// Lowercase names are the older names of the same materials and share their numbers.
	/// </summary>
	public enum mat
	{
		air = 0,
		GRANITE = 1,
		DIRT = 2,
		GRASS = 3,
		SANDSTONE = 4,
		DRY_GRASS = 5,
		SNOW = 6,
		SANDY_GRASS = 7,
		PINK_STONE = 9,
		LIGHT_DESERT_GRASS = 10,
		BASALT = 12,
		GREY_GRASS = 13,
		SAND = 16,
		SPRUCE_FOLIAGE = 19,
		CEDAR_FOLIAGE = 20,
		petals = 21,
		petals_snow = 22,
		twig = 23,
		twig_snow = 24,
		stalk = 25,
		stalk_snow = 26,
		olgstone = 27,
		DESERT_GRASS = 47,
		EMERALD = 77,
		FLAMESTONE = 78,
		TREASURE_CHEST = 79,
		RUBY = 85,
		ADAMANT = 86,
		BITUMEN = 87,
		DIAMOND = 93,
		MANA = 94,
		GRANITE_TO_SANDGRASS = 109,
		BASALT_TO_SANDGRASS = 110,
		DARK_GRANITE_TO_SANDGRASS = 111,

		dirt = DIRT,
		grass = GRASS,
		sand = SAND,
		/// <summary>SandyShore turns low ground into sandy shore.</summary>
		shore = SAND,
		packedsnow = SNOW,
		/// <summary>OldFlamestoneGenerator turns olgstone into glowing flamestone.</summary>
		glowystone = FLAMESTONE,
	}

	/// <summary>
	/// See-through materials: faces of solids next to them are drawn, and they count as open
	/// for the surface test.
	/// </summary>
	public static bool[] transparent = new bool[256];

	/// <summary>
	/// Materials that get grass blades on top.
	/// </summary>
	public static bool[] grass = new bool[256];

	/// <summary>
	/// The material shown on the bottom (-y) face, e.g. grass shows dirt underneath.
	/// </summary>
	public static int[] bottomMaterial = new int[256];

	static Vox()
	{
		for (int i = 0; i < 256; i++) {
			bottomMaterial[i] = i;
		}

		mat[] seeThrough = { mat.air, mat.petals, mat.petals_snow, mat.SPRUCE_FOLIAGE, mat.CEDAR_FOLIAGE };
		foreach (mat m in seeThrough) {
			transparent[(int)m] = true;
		}

		int[] grassy = { (int)mat.GRASS, (int)mat.DRY_GRASS, (int)mat.SANDY_GRASS, (int)mat.DESERT_GRASS,
			(int)mat.LIGHT_DESERT_GRASS, (int)mat.GREY_GRASS, (int)Material.TYPE_SEA_GRASS,
			(int)mat.GRANITE_TO_SANDGRASS, (int)mat.BASALT_TO_SANDGRASS, (int)mat.DARK_GRANITE_TO_SANDGRASS };
		foreach (int m in grassy) {
			grass[m] = true;
		}

		bottomMaterial[(int)mat.GRASS] = (int)mat.DIRT;
		bottomMaterial[(int)mat.DRY_GRASS] = (int)mat.DIRT;
		bottomMaterial[(int)Material.TYPE_LOW_GRASS] = (int)mat.DIRT;
		bottomMaterial[(int)Material.TYPE_GRASS_BUSTED] = (int)mat.DIRT;
		bottomMaterial[(int)mat.GREY_GRASS] = (int)Material.TYPE_LOW_GRASS;
		bottomMaterial[(int)mat.SANDY_GRASS] = (int)mat.SAND;
		bottomMaterial[(int)mat.DESERT_GRASS] = (int)mat.SAND;
		bottomMaterial[(int)mat.LIGHT_DESERT_GRASS] = (int)mat.SAND;
		bottomMaterial[(int)Material.TYPE_SEA_GRASS] = (int)mat.SAND;
		// The swamp grasses are laid over the stone they replace (AddGrassToSwampGenerator).
		bottomMaterial[(int)mat.GRANITE_TO_SANDGRASS] = (int)mat.GRANITE;
		bottomMaterial[(int)mat.BASALT_TO_SANDGRASS] = (int)mat.BASALT;
		bottomMaterial[(int)mat.DARK_GRANITE_TO_SANDGRASS] = (int)mat.SANDSTONE;
	}
}
