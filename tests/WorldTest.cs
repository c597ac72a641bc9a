/*
 * Loads levels for each biome and for a non-square size, steps frames until enough terrain chunks
 * are active, then checks that voxels, meshes, landmarks and PREFABS children exist. It also walks
 * the ship start from its loading text, through player and HUD setup, to the first objective text.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTest : LevelWorld
{
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	[InlineData(5)]
	[InlineData(6)]
	[InlineData(7)]
	[InlineData(8)]
	[InlineData(9)]
	public void WorldOfEachBiomeGenerates(int biome)
	{
		TerrainManager terrain = LoadLevel(biome, 10);
		// Twenty active chunks are waited for before checking, so at least some have built voxels
		// and meshes.
		RunUntil(() => terrain.chunks_active.Count >= 20);

		TerrainChunk[] active = terrain.chunks_active.Values.ToArray();
		// A chunk must be both not marked empty and holding a nonzero voxel, so a level of
		// all-empty chunks fails.
		Assert.Contains(active, c => !c.isEmpty && c.voxels.rawVoxels.Any(v => v != 0));
		Assert.Contains(active, c => c.meshes.Any(m => m.mesh.vertices.Length > 0));
		Assert.NotEmpty(terrain.assets.landmarks);
		Assert.True(GameObject.Find("/PREFABS").transform.childCount > 0);
	}

	[Fact]
	public void AWorldLongerAlongXThanZGenerates()
	{
		TerrainManager terrain = LoadLevel(1, 12, 10);
		RunUntil(() => terrain.chunks_active.Count >= 20);
		Assert.Contains(terrain.chunks_active.Values, c => !c.isEmpty && c.voxels.rawVoxels.Any(v => v != 0));
	}

	[Fact]
	public void LevelStartsWithThePlayerOnTheShip()
	{
		// A size of 0 skips the chunk check, and only the ship sequence is tested.
		LoadLevel(1, 0);
		LevelStartingOnShip start = (LevelStartingOnShip)Object.FindObjectOfType(typeof(LevelStartingOnShip));
		Type("wait 1");
		Assert.Contains("Loading the island", Type("look"));
		RunUntil(() => start.ready.activeSelf);
		Assert.Contains("The island is ready", Type("look"));

		Type("Return");
		Type("wait 120");
		FPSPlayer player = LocalPlayerRegistry.instance.player;
		Assert.NotNull(player);
		// The HUD must hold the same player the registry gives out.
		Assert.Same(player, ArgonHUD.instance.player);
		Assert.Contains("HUDPanel", Type("look"));

		Type("wait 30");
		Type("Return");
		Type("wait 300");
		string screen = Type("look");
		Assert.Contains("Florid Vale / Traveling to the Florid Peak", screen);
		Assert.Contains("Find Vita's tree on this island.", screen);
	}
}
