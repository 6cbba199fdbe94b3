using System;
using System.IO;
using System.Linq;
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

	protected void WaitUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds && !condition(); t += 0.1f)
		{
			shell.Wait(0.1f);
		}
		Assert.True(condition(), "still waiting after " + seconds + " s");
	}

	protected static SpriteText Shown(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<SpriteText>().FirstOrDefault(t => t.name == name);
	}

	// From the character screen's Play into the run of the mode picked on the main menu.
	protected void StartRun(int mode = 0)
	{
		PlayerPrefsWrapper.SetInt("MainMenu_SelectedGameMode", mode);
		shell.Start("CharacterSelection");
		Run("tap btnPlay", "wait 1");
		WaitUntil(() => GameManager.instance != null && GameManager.instance.IsGameActive, 10f);
	}

	public virtual void Dispose()
	{
		Assert.Empty(EngineLoop.Exceptions);
		EngineLoop.Reset();
		Directory.Delete(dataDir, true);
	}
}
