/*
 * Maps each scene name to the method that builds it in code and runs that builder between
 * EngineLoop.BeginBuild and EndBuild. The three loading-screen names share RunScene.Build. An
 * unknown name only logs a line and builds nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The scenes the game loads by name, each built in code by one builder.
public static class SceneRegistry
{
	static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
	{
		{ "MainMenu", MainMenuScene.Build },
		{ "CharacterSelection", CharacterSelectionScene.Build },
		{ "ShopScene", ShopScene.Build },
		{ "MFI_Test", MfiTestScene.Build },
		{ "LoadingScreen", RunScene.Build },
		{ "TutorialLoadingScreen", RunScene.Build },
		{ "TutorialLoadingScreenTimeTrial", RunScene.Build },
	};

	public static void Build(string name)
	{
		Action builder;
		if (!builders.TryGetValue(name, out builder))
		{
			Console.WriteLine("scene " + name + ": no builder yet, the scene is empty");
			return;
		}
		EngineLoop.BeginBuild();
		try
		{
			builder();
		}
		finally
		{
			// This runs in finally so the build bracket closes even when a builder throws; in that
			// case the "built" line is never printed.
			EngineLoop.EndBuild();
		}
		Console.WriteLine("scene " + name + " built");
	}
}
