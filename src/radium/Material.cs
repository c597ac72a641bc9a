namespace radium
{
	/// <summary>
	/// Material ids under the names the older generators use. They are the same bytes as Vox.mat:
	/// one material has one number under either name.
	/// </summary>
	public enum Material
	{
		TYPE_GRANITE = (int)Vox.mat.GRANITE,
		TYPE_GRASS = (int)Vox.mat.GRASS,
		TYPE_SANDSTONE = (int)Vox.mat.SANDSTONE,
		TYPE_FLOWSTONE = 11,
		TYPE_HOLY_STONE = (int)Vox.mat.BASALT,
		TYPE_GREY_GRASS = (int)Vox.mat.GREY_GRASS,
		TYPE_LOW_GRASS = 14,
		TYPE_GRASS_BUSTED = 15,
		TYPE_DIRT_LOW = (int)Vox.mat.SAND,
		TYPE_CACTUS_BUSH = 17,
		TYPE_SWAMP_WEED = 18,
		TYPE_SEA_GRASS = 31,
	}
}
