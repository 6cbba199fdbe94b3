using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh engine with its own data folder, and runs the host's commands.
public abstract class Harness : IDisposable
{
	protected readonly Shell shell = new Shell();
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected Harness()
	{
		Directory.CreateDirectory(dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		EngineLoop.Reset();
		EngineLoop.SceneLoader = SceneRegistry.Build;
	}

	protected void Run(params string[] commands)
	{
		foreach (string c in commands)
		{
			shell.Run(c);
		}
	}

	public virtual void Dispose()
	{
		Assert.Empty(EngineLoop.Exceptions);
		EngineLoop.Reset();
		Directory.Delete(dataDir, true);
	}
}
