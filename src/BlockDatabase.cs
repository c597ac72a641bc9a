/// <summary>
/// Named voxel ids for generators that write raw bytes.
/// </summary>
public static class BlockDatabase
{
	/// <summary>
	/// The porous dark stone (Vox.mat.BASALT, Material.TYPE_HOLY_STONE) that pairs with sandstone
	/// in the strata and boulders.
	/// </summary>
	public const byte HOLEY_STONE = (byte)Vox.mat.BASALT;
}
