using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts an empty engine over a temporary data folder, with the host's scenes installed.
/// </summary>
public abstract class World : IDisposable
{
	protected readonly string dataPath;

	protected World()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Engine.Reset();
		Host.Scenes.Install();
	}

	/// <summary>
	/// Types a line as a user does at the start command, returning what it printed.
	/// </summary>
	protected string Type(string line)
	{
		StringWriter output = new StringWriter();
		Host.Program.Command(line, output);
		return output.ToString();
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(dataPath, true);
	}
}
