using System.Diagnostics;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in a generated level: loads procedural_level for a biome as the globe launches it.
/// </summary>
public abstract class LevelWorld : World
{
	/// <summary>
	/// Starts procedural_level from a new game's save set to the biome, on a terrain of the given
	/// chunk count a side (0: the game's own size), or along x and z.
	/// </summary>
	protected TerrainManager LoadLevel(int biome, int chunksAlong, int chunksAlongZ = 0)
	{
		SaveLoad save = new GameObject("SaveLoad").AddComponent<SaveLoad>();
		save.CreateNewGameData();
		save.SetInt("current_level_biome", biome);
		if (chunksAlong > 0)
		{
			Engine.Build(() =>
			{
				TerrainData data = new GameObject("TerrainData").AddComponent<TerrainData>();
				data.chunksAlongX = chunksAlong;
				data.chunksAlongZ = chunksAlongZ > 0 ? chunksAlongZ : chunksAlong;
			});
		}
		Engine.LoadScene("procedural_level");
		return TerrainManager.instance;
	}

	/// <summary>
	/// Runs frames until done holds, failing after five minutes.
	/// </summary>
	protected static void RunUntil(System.Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 300, "timed out");
			Engine.Frame();
		}
	}
}
