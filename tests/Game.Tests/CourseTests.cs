/*
 * Each test builds a run through the loading scene, with its character and game mode written to
 * player prefs, then narrows the course generator's platform and collidable lists to the prefab
 * names it gives, so the course holds only the pieces under test. The test then drives the runner
 * with held or swiped input and waits, each time with a timeout, on game state such as score,
 * counters, stage or which animation clips are enabled. It then asserts on GameManager,
 * PlayerManager and scene objects found by name. The helpers read positions as the course goes
 * past the runner: objects already passed have z below zero, which the waits on z < -1 and the
 * behind margins rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The course's jobs, in the run the host builds (LoadingScreen), with the generator held to the
// pieces under test (a collidable under test on every platform past distance 100).
public class CourseTests : Harness
{
	public CourseTests()
	{
		// Random.InitState(8) makes any use of UnityEngine.Random during the run start from the
		// same seed in every test.
		PlayerManager.Reset();
		UnityEngine.Random.InitState(8);
	}

	void StartRun(string[] platforms, string[] collidables = null, eCharacter character = eCharacter.BOY, eGameMode mode = eGameMode.NORMAL)
	{
		// The character and mode are stored under the same prefs keys the main menu uses. After
		// Load returns, both lists are filtered by prefab name, which carries no "(Clone)" suffix.
		// A null collidables list keeps none, so the course has only platform pieces. The filters
		// are in place before the 10 s wait for IsGameActive.
		PlayerPrefsWrapper.SetInt("MainMenu_SelectedCharacter", (int)character);
		PlayerPrefsWrapper.SetInt("MainMenu_SelectedGameMode", (int)mode);
		EngineLoop.Load("LoadingScreen");
		InfiniteObjectGenerator generator = InfiniteObjectGenerator.instance;
		generator.platforms = generator.platforms.Where(p => platforms.Contains(p.name)).ToArray();
		generator.collidables = generator.collidables.Where(c => collidables != null && collidables.Contains(c.name)).ToArray();
		foreach (CollidableObject collidable in generator.collidables)
		{
			RunScene.SetProbability(collidable.GetComponent<AppearanceProbability>(), 100, 1f);
		}
		WaitUntil(() => Game.IsGameActive, 10f);
		Run("wait 1");
	}

	static GameManager Game
	{
		get { return GameManager.instance; }
	}

	static PlayerController_EMS Runner
	{
		get { return PlayerController_EMS.instance; }
	}

	// The nearest object of that name still ahead of the runner.
	static Transform Ahead(string name, float behind = 0f)
	{
		// Scans every Transform for an exact name (spawned copies end in "(Clone)"), drops those
		// more than behind units below z = 0, and returns the one with the smallest z, or null.
		// With behind = 40, an object up to 40 units past the runner still counts.
		return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name && t.position.z > -behind).OrderBy(t => t.position.z).FirstOrDefault();
	}

	// Holds left or right until the runner is at x.
	void Steer(float x)
	{
		// Each pass holds toward x for 0.05 s and stops once within 0.3 of it or when the run
		// ends. After 60 passes, about 3 s of input, it gives up without failing, so callers
		// assert on the outcome.
		for (int i = 0; i < 60 && Game.IsGameActive && Mathf.Abs(Runner.Position.x - x) > 0.3f; i++)
		{
			shell.Hold(Runner.Position.x > x ? "left" : "right", 0.05f);
		}
	}

	// A run whose course has only bridges once the plain start is behind.
	void StartBridges()
	{
		StartRun(new[] { "pfbPlatform", "pfbPlatformBridge" });
		// This second filter is set only after StartRun has waited for the run to be active, so
		// pieces placed before then can still be plain platforms.
		InfiniteObjectGenerator.instance.platforms = InfiniteObjectGenerator.instance.platforms.Where(p => p.name == "pfbPlatformBridge").ToArray();
	}

	// The runner is that far from a bridge's start (past it when negative).
	static bool BridgeWithin(float z)
	{
		// Picks the lowest bridge start no more than 40 behind. For example, BridgeWithin(-33f)
		// holds once that start is between 33 and 40 units behind the runner, and it is false when
		// no bridge is found.
		Transform bridge = Ahead("pfbPlatformBridge(Clone)", 40f);
		return bridge != null && bridge.position.z < z;
	}

	static bool Playing(Animation animation, string clip)
	{
		// A clip counts as playing when its AnimationState is enabled.
		return animation[clip].enabled;
	}

	static string Text(string name)
	{
		// First throws when no SpriteText has that name, so a missing label fails the test rather
		// than comparing against null.
		return UnityEngine.Object.FindObjectsOfType<SpriteText>().First(t => t.name == name).Text;
	}

	[Fact]
	public void LeavesOnTreesScoreOneAndLeafPilesFive()
	{
		StartRun(new[] { "pfbPlatformTreeLeaves" });
		WaitUntil(() => Game.Score > 0, 10f);
		Assert.Equal(1, Game.Score);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<LeafSnowCollidable>(), l => !l.GetComponent<BoxCollider>().enabled);

		// A second run replaces the first. A leaf pile's first score must be 5, and the on-screen
		// counter must show 5 after a further 0.1 s.
		StartRun(new[] { "pfbPlatformLeafPiles" });
		WaitUntil(() => Game.Score > 0, 10f);
		Assert.Equal(5, Game.Score);
		Run("wait 0.1");
		Assert.Equal("5", Text("txtLeafSnowflakeCounter"));
	}

	[Fact]
	public void HoopsJumpedThroughCountUpAndOneRunUnderResetsTheCount()
	{
		StartRun(new[] { "pfbPlatformHoop" });
		int bonus = PlayerManager.GetPaperclipsBonus();
		for (int hoops = 1; hoops <= 2; hoops++)
		{
			WaitUntil(() => !Runner.IsJumping && Ahead("Hoop").position.z < 11f, 5f);
			// The hoop is held in a local before the swipe. Once the runner passes it, Ahead would
			// return the next hoop and the wait below could never end.
			Transform hoop = Ahead("Hoop");
			Run("swipe up");
			WaitUntil(() => hoop.position.z < -1f, 2f);
			Assert.Equal(hoops, Game.NumHoops);
		}
		// The expected bonus adds 1 for the first hoop and 2 for the second, 3 above the bonus
		// read at the start.
		Assert.Equal(bonus + 1 + 2, PlayerManager.GetPaperclipsBonus());

		// With no swipe, the next hoop is run under, which must set the count back to 0.
		WaitUntil(() => !Runner.IsJumping, 2f);
		Transform next = Ahead("Hoop");
		WaitUntil(() => next.position.z < -1f, 4f);
		Assert.Equal(0, Game.NumHoops);
	}

	[Fact]
	public void ATrickJumpOffARampPaysItsBonus()
	{
		StartRun(new[] { "pfbPlatformRamp" });
		int bonus = PlayerManager.GetPaperclipsBonus();
		// The ramp is looked up with a 10-unit margin so it is still found after the runner has
		// crossed it, and the jump is swiped once it is 2 units behind.
		WaitUntil(() => Ahead("Ramp", 10f).position.z < -2f, 5f);
		Run("swipe up");
		WaitUntil(() => !Runner.IsJumping, 3f);

		// One trick jump must pay 5 paperclips above the bonus read at the start, and the score
		// must reach 3 within a second of landing.
		Assert.Equal(1, Game.NumTrickJumps);
		Assert.Equal(bonus + 5, PlayerManager.GetPaperclipsBonus());
		WaitUntil(() => Game.Score == 3, 1f);
	}

	[Fact]
	public void AStagesFeathersShowTheBonusLeavesAtItsTransition()
	{
		StartRun(new[] { "pfbPlatformFeather" });
		// Collecting the stage's maximum of feathers unlocks one bonus-leaves set. That set must
		// then appear on the course and be announced on the message label when stage 2 starts.
		WaitUntil(() => Game.NumFeathersCollected == Game.MaxFeathersPerStage, 60f);
		Assert.Equal(1, Game.NumBonusLeavesUnlocked);
		WaitUntil(() => Ahead("BonusLeaves") != null, 20f);

		WaitUntil(() => PlatformTransitionManager.instance.CurrentStageInGame == eGameStage.STAGE_02, 20f);
		Assert.Equal(TextManager.GetText("MSG_BONUS_ACTIVATED"), Text("txtMessage"));
		WaitUntil(() => Game.Score == 3, 2f);
	}

	[Fact]
	public void AStickerPickedUpIsAwardedAtGameOver()
	{
		StartRun(new[] { "pfbPlatformSticker" });
		// The picked-up sticker is awarded only when the run ends. Before quitting no new sticker
		// is available; after pause then quit one is, and the main menu must then load.
		WaitUntil(() => Game.IsStickerCollected(), 60f);
		Assert.False(PlayerManager.AreNewStickersAvailable());

		Run("tap btnPause", "tap btnQuit");
		Assert.True(PlayerManager.AreNewStickersAvailable());
		WaitUntil(() => Application.loadedLevelName == "MainMenu", 5f);
	}

	[Fact]
	public void TheFreeLifeContinuesTheRunByItselfOnce()
	{
		StartRun(new[] { "pfbPlatformLog" });
		// With only logs and no input, the first end of the run must restart it within 5 s without
		// the continue popup. The second end must show the popup.
		WaitUntil(() => !Game.IsGameActive, 30f);
		WaitUntil(() => Game.IsGameActive, 5f);
		Assert.False(PopupContinue.instance.IsPanelActive());

		WaitUntil(() => !Game.IsGameActive, 30f);
		WaitUntil(() => PopupContinue.instance.IsPanelActive(), 5f);
	}

	[Fact]
	public void ADogsBarkScaresTheSquirrelOffItsAcornWhichThenPays()
	{
		StartRun(new[] { "pfbPlatform" }, new[] { "pfbAcornAnimal" }, eCharacter.DOG);
		WaitUntil(() => Ahead("pfbAcornAnimal(Clone)") != null, 20f);
		// Emptying the collidable list once the first animal appears keeps any more from being
		// placed later in the run.
		InfiniteObjectGenerator.instance.collidables = new CollidableObject[0];
		Transform animal = Ahead("pfbAcornAnimal(Clone)");
		Transform squirrel = animal.Find("AnimalContainer");
		Transform acorn = animal.Find("AcornContainer");
		int bonus = PlayerManager.GetPaperclipsBonus();

		// The bark is tapped 0.2 s after the animal is found. 0.6 s later, the squirrel must be
		// playing Scared and the runner's woof sign must be shown.
		Run("wait 0.2", "tap btnBark", "wait 0.6");
		Assert.True(Playing(squirrel.GetComponentInChildren<Animation>(), "Scared"));
		GameObject woof = Runner.transform.Find("pfbWoofSign").gameObject;
		Assert.True(woof.activeSelf);
		// The runner is steered onto the acorn's lane. Once the acorn is passed, one acorn pays 5
		// paperclips, the squirrel is more than 3 units sideways from the runner, the run goes on
		// and the woof sign is hidden.
		Steer(acorn.position.x);
		WaitUntil(() => acorn.position.z < -1f, 10f);

		Assert.Equal(1, Game.NumAcorns);
		Assert.Equal(bonus + 5, PlayerManager.GetPaperclipsBonus());
		Assert.True(Mathf.Abs(squirrel.position.x - Runner.Position.x) > 3f);
		Assert.True(Game.IsGameActive);
		Assert.False(woof.activeSelf);
	}

	[Fact]
	public void ASquirrelInTheRunnersLaneCrashesIt()
	{
		StartRun(new[] { "pfbPlatform" }, new[] { "pfbAcornAnimal" });
		// Runs for up to 30 s in 0.05 s steps, steering into the lane of the nearest squirrel that
		// has left its acorn. The loop stops as soon as the run ends.
		for (float t = 0f; t < 30f && Game.IsGameActive; t += 0.05f)
		{
			// The nearest squirrel ahead that has taken its acorn and sits in the course.
			Transform sitting = UnityEngine.Object.FindObjectsOfType<ObstacleAnimal>()
				.Where(a => !a.transform.Find("AcornContainer").gameObject.activeSelf && a.transform.position.z > 3f)
				.OrderBy(a => a.transform.position.z).Select(a => a.transform.Find("AnimalContainer")).FirstOrDefault();
			if (sitting != null && Mathf.Abs(Runner.Position.x - sitting.position.x) > 0.3f)
			{
				shell.Hold(Runner.Position.x > sitting.position.x ? "left" : "right", 0.05f);
			}
			else
			{
				shell.Wait(0.05f);
			}
		}

		Assert.False(Game.IsGameActive);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<TriggerAnimal>(), squirrel =>
			new[] { "WalkLeftImpact", "WalkRightImpact", "AcornLeftImpact", "AcornRightImpact" }.Any(clip => Playing(squirrel.GetComponent<Animation>(), clip)));

		// A critter squirrel at its acorn takes the impact on the side it came from.
		StartRun(new[] { "pfbPlatformCritters" });
		// ObstacleManagers already under Course and those in the platform prefab are both cut down
		// to squirrel prefabs, inactive ones included, so critter pieces placed now or later hold
		// only squirrels.
		foreach (ObstacleManager critters in GameObject.Find("Course").GetComponentsInChildren<ObstacleManager>(true).Concat(InfiniteObjectGenerator.instance.platforms[0].GetComponentsInChildren<ObstacleManager>(true)))
		{
			critters.prefabs = critters.prefabs.Where(p => p.GetComponent<ObstacleSquirrel>() != null).ToArray();
		}
		// Raccoons placed before the filter must all be more than 2 units behind before sides are
		// recorded.
		WaitUntil(() => !UnityEngine.Object.FindObjectsOfType<ObstacleRaccoon>().Any(r => r.transform.position.z > -2f), 5f);
		Dictionary<Animation, string> sides = new Dictionary<Animation, string>();
		// For 10 s, each squirrel's side is noted from the Left or Right idle clip it plays, while
		// the runner is held right until x reaches 2.2. The dictionary keeps the last side seen.
		for (float t = 0f; t < 10f && Game.IsGameActive; t += 0.05f)
		{
			foreach (Animation squirrel in UnityEngine.Object.FindObjectsOfType<ObstacleSquirrel>().Select(s => s.GetComponentInChildren<Animation>()))
			{
				foreach (string side in new[] { "Left", "Right" }.Where(side => Playing(squirrel, side + "OffScreenIdle") || Playing(squirrel, "Acorn" + side + "Idle")))
				{
					sides[squirrel] = side;
				}
			}
			if (Runner.Position.x < 2.2f)
			{
				shell.Hold("right", 0.05f);
			}
			else
			{
				shell.Wait(0.05f);
			}
		}

		Assert.False(Game.IsGameActive);
		// Single needs exactly one squirrel playing an acorn impact. The a != null test skips
		// destroyed squirrels, which Unity's == treats as null. That squirrel's impact must be on
		// the side recorded for it.
		Animation hit = sides.Keys.Single(a => a != null && (Playing(a, "AcornLeftImpact") || Playing(a, "AcornRightImpact")));
		Assert.True(Playing(hit, "Acorn" + sides[hit] + "Impact"));
	}

	[Fact]
	public void AnOwlHitInTheMiddlePaysAndOneToTheSideOnlyLooks()
	{
		StartRun(new[] { "pfbPlatformOwl" });
		// The first owl is met in the middle lane with no steering. Passing it must add one owl, 2
		// paperclips and its Impact clip.
		Transform owl = Ahead("Owl");
		int owls = Game.NumOwls;
		int bonus = PlayerManager.GetPaperclipsBonus();
		WaitUntil(() => owl.position.z < -1f, 10f);
		Assert.Equal(owls + 1, Game.NumOwls);
		Assert.Equal(bonus + 2, PlayerManager.GetPaperclipsBonus());
		Assert.True(Playing(owl.GetComponent<Animation>(), "Impact"));

		// At x = -2.5 the next owl is passed to the side. The count stays the same, and the owl
		// plays LookLeftIdle or SquarkLeft.
		Steer(-2.5f);
		owls = Game.NumOwls;
		owl = Ahead("Owl");
		WaitUntil(() => owl.position.z < -1f, 10f);
		Assert.Equal(owls, Game.NumOwls);
		Animation animation = owl.GetComponent<Animation>();
		Assert.True(Playing(animation, "LookLeftIdle") || Playing(animation, "SquarkLeft"));
	}

	[Fact]
	public void ABearSwipesAtOrWatchesARunnerGoingByAndCrashesOneRunningIntoIt()
	{
		StartRun(new[] { "pfbPlatform" }, new[] { "pfbBear" });
		WaitUntil(() => Ahead("pfbBear(Clone)") != null, 20f);
		Transform bear = Ahead("pfbBear(Clone)");
		ObstacleBear obstacle = bear.GetComponent<ObstacleBear>();
		Animation animation = bear.GetComponentInChildren<Animation>();
		// Whether the bear sleeps is read from its sleep particles and must match its Asleep clip.
		// The runner passes 2.5 units to the side nearer x = 0; a bear at x = 2.5, for example, is
		// passed at x = 0.
		bool asleep = obstacle.particleSleep.isPlaying;
		Assert.Equal(asleep, Playing(animation, "Asleep"));
		Steer(bear.position.x > 0f ? bear.position.x - 2.5f : bear.position.x + 2.5f);
		WaitUntil(() => bear.position.z < -4f, 10f);
		Assert.True(Game.IsGameActive);
		Assert.Equal(asleep, obstacle.particleSleep.isPlaying);
		Assert.Equal(!asleep, obstacle.particleAlert.isPlaying || Playing(animation, "UprightLookAtPlayer"));

		// First throws, failing the test, if no awake bear lies more than 35 units ahead. The
		// runner is steered into that bear's lane.
		ObstacleBear awake = UnityEngine.Object.FindObjectsOfType<ObstacleBear>().Where(b => b.transform.position.z > 35f && !b.particleSleep.isPlaying).OrderBy(b => b.transform.position.z).First();
		Steer(awake.transform.position.x);
		WaitUntil(() => !Game.IsGameActive, 10f);
		// The crash must happen beside a bear: within 2.5 units in x and between 4 behind and 6
		// ahead in z.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<ObstacleBear>(), b =>
			Mathf.Abs(b.transform.position.x - Runner.Position.x) < 2.5f && b.transform.position.z > -4f && b.transform.position.z < 6f);
		Assert.True(Playing(awake.GetComponentInChildren<Animation>(), "UprightSwipe"));
		Assert.True(Playing(Runner.GetComponent<Animation>(), Runner.animLeftDeath));
	}

	[Fact]
	public void OnABridgeTheRunnerTopplesOffItsSideOrEndIsThrownBackByTheWallAndDiesInThePit()
	{
		StartBridges();
		Animation animation = Runner.GetComponent<Animation>();
		WaitUntil(() => BridgeWithin(8f), 20f);
		// Holding left for 1.2 s as a bridge comes within 8 units takes the runner off its side.
		// The left bridge death must play, and the runner must be more than 3 units down when the
		// run stops.
		Run("hold left 1.2");
		Assert.True(Playing(animation, Runner.animDeathBridgeLeft));
		WaitUntil(() => !Game.IsGameActive, 5f);
		Assert.True(Runner.Position.y < -3f);

		// Off a deck's end, at the first stage's speed and at about the last's (30 m/s).
		foreach (float faster in new[] { 0f, 10f })
		{
			StartBridges();
			// The extra speed is set after the run starts. With no input, the runner stays on the
			// deck until y first drops below -0.1 past the end.
			Runner.additionalForwardSpeed = faster;
			animation = Runner.GetComponent<Animation>();
			WaitUntil(() => BridgeWithin(-3f), 20f);
			WaitUntil(() => Runner.Position.y < -0.1f, 5f);
			Assert.True(Playing(animation, Runner.animDeathBridgeForward));
			WaitUntil(() => !Game.IsGameActive, 5f);
			Assert.True(Runner.Position.y < -3f);
			// A z below -1 when the run ends means the runner finished behind its place on the
			// course rather than carried on past the end.
			Assert.True(Runner.Position.z < -1f);
		}
	}

	[Fact]
	public void AfterABridgeGapIsJumpedTheRunnerJumpsAgain()
	{
		StartBridges();
		// Jumping 2 units past a bridge start, the runner must be 33 units past it within 2 s and
		// on the ground within another second, still running. A second swipe must then start a
		// jump at once.
		WaitUntil(() => BridgeWithin(-2f), 20f);
		Run("swipe up");
		WaitUntil(() => BridgeWithin(-33f), 2f);
		WaitUntil(() => !Runner.IsJumping, 1f);
		Assert.True(Game.IsGameActive);
		Run("swipe up");
		Assert.True(Runner.IsJumping);
	}

	[Fact]
	public void IceReversesTheControlsForAWhileButNotTheSnowmans()
	{
		StartRun(new[] { "pfbPlatform" }, new[] { "pfbIce" });
		WaitUntil(() => Ahead("pfbIce(Clone)") != null, 20f);
		// Collidables are emptied after the first ice appears, so the counts below concern that
		// one piece.
		InfiniteObjectGenerator.instance.collidables = new CollidableObject[0];
		WaitUntil(() => Runner.IsInputReversed, 10f);
		Assert.Equal(TextManager.GetText("MSG_CONTROLS_REVERSED"), Text("txtMessage"));
		WaitUntil(() => !Runner.IsInputReversed, 10f);
		// The reversal must end within 10 s and then be counted once within 3 s.
		WaitUntil(() => Game.NumIceReversals == 1, 3f);
		Assert.True(Game.IsGameActive);

		// The snowman crosses the same ice. A second after the ice is 2 units behind, controls are
		// not reversed and no reversal is counted.
		StartRun(new[] { "pfbPlatform" }, new[] { "pfbIce" }, eCharacter.SNOWMAN);
		WaitUntil(() => Ahead("pfbIce(Clone)") != null, 20f);
		InfiniteObjectGenerator.instance.collidables = new CollidableObject[0];
		Transform ice = Ahead("pfbIce(Clone)");
		WaitUntil(() => ice.position.z < -2f, 10f);
		Run("wait 1");
		Assert.False(Runner.IsInputReversed);
		Assert.Equal(0, Game.NumIceReversals);
	}

	[Fact]
	public void EachStageTransitionChangesTheSkyLightsCloudsMountainsBalloonAndWeather()
	{
		StartRun(new[] { "pfbPlatform" });
		BackgroundManager sky = BackgroundManager.instance;
		Transform light = LightManager.instance.characterLight;
		// The light's starting position is kept to show that it has moved 6 s into the second
		// stage.
		Vector3 lightAtStart = light.position;
		Assert.False(AirBalloonManager.instance.balloon.gameObject.activeSelf);

		WaitUntil(() => PlatformTransitionManager.instance.CurrentStageInGame == eGameStage.STAGE_02, 60f);
		Assert.True(AirBalloonManager.instance.balloon.gameObject.activeSelf);
		Assert.True(sky.sky02.gameObject.activeSelf);
		Run("wait 6");
		Assert.NotEqual(lightAtStart, light.position);
		Assert.False(sky.sky01.gameObject.activeSelf);

		WaitUntil(() => PlatformTransitionManager.instance.CurrentStageInGame == eGameStage.STAGE_03, 60f);
		Assert.Equal("Sky03", sky.matSky01.GetTexture("_MainTex").name);
		Assert.False(AirBalloonManager.instance.balloon.gameObject.activeSelf);
		WaitUntil(() => MountainManager.instance.GetComponentsInChildren<Mountain>().Length > 0, 40f);
		Assert.False(WeatherManager.instance.snowHeavy.isPlaying);

		WaitUntil(() => PlatformTransitionManager.instance.CurrentStageInGame == eGameStage.STAGE_04, 60f);
		Assert.True(WeatherManager.instance.snowHeavy.isPlaying);
		Assert.Equal("Sky04", sky.matSky02.GetTexture("_MainTex").name);
	}

	[Fact]
	public void TheHummingBirdsStartHiddenAndFlyAtTheCountdown()
	{
		// Loading without StartRun keeps every platform. The birds must be on Hidden 0.05 s in and
		// reach FlyAnim within 10 s.
		EngineLoop.Load("LoadingScreen");
		Animation birds = HummingBirds.instance.GetComponent<Animation>();
		Run("wait 0.05");
		Assert.True(Playing(birds, "Hidden"));
		WaitUntil(() => Playing(birds, "FlyAnim"), 10f);
	}

	[Fact]
	public void InATimeTrialTheEndTransitionCompletesTheTrial()
	{
		// Daily challenges are set up before the time-trial run starts.
		DailyChallengeManager.Init();
		StartRun(new[] { "pfbPlatform" }, null, eCharacter.BOY, eGameMode.TIME_TRIAL);
		InfiniteObject[] transitions = InfiniteObjectGenerator.instance.stageTransitions;
		Assert.Equal(eGameStage.END, transitions.Last().GetComponentsInChildren<TriggerTransitionManager>(true)[0].stage);
		// Only the last transition is kept, once shown to lead to END, so the first transition
		// reached completes the trial.
		InfiniteObjectGenerator.instance.stageTransitions = new[] { transitions.Last() };

		WaitUntil(() => Game.IsTimeTrialCompleted, 30f);
		Assert.Equal(eGameStage.END, PlatformTransitionManager.instance.CurrentStageTransition);
		WaitUntil(() => Game.IsGameOver, 10f);
		// At game over the time-trial score must be positive, and today's leaves must equal the
		// run's score.
		Assert.True(Game.ScoreTT > 0);
		Assert.Equal(Game.Score, PlayerManager.TodaysLeaves);
	}

	[Fact]
	public void InFreeModeTheClockCountsDownACheckpointGivesNoTimeAndAtZeroTheRunEnds()
	{
		PlayerPrefsWrapper.SetInt("MainMenu_SelectedGameMode", (int)eGameMode.FREE_MODE);
		EngineLoop.Load("LoadingScreen");
		// The mode is written and the scene loaded directly, without StartRun, so every platform
		// stays but no collidables are placed. The first section's end distance is set to 300
		// before the run starts.
		InfiniteObjectGenerator.instance.collidables = new CollidableObject[0];
		SectionSelection.instance.sectionList.values[0].endDistance = 300;
		WaitUntil(() => Game.IsGameActive, 10f);
		float total = Game.TimeTotalTT;
		float left = Game.TimeRemainingTT;

		Run("wait 2");
		// After 2 s the clock must have lost between 1.8 and 2.2 s. At stage 2 the total must be
		// unchanged, and once the clock reads exactly 0 the run must end within 12 s.
		Assert.InRange(left - Game.TimeRemainingTT, 1.8f, 2.2f);
		WaitUntil(() => PlatformTransitionManager.instance.CurrentStageInGame == eGameStage.STAGE_02, 30f);
		Assert.Equal(total, Game.TimeTotalTT);

		WaitUntil(() => Game.TimeRemainingTT == 0f, 40f);
		WaitUntil(() => !Game.IsGameActive, 12f);
	}

	[Fact]
	public void TheCKeyTogglesVideoCaptureMode()
	{
		Environment.SetEnvironmentVariable("GAME_VIDEO_BUILD", "1");
		StartRun(new[] { "pfbPlatform" });
		// The variable is set only while the run loads and cleared right after, so later tests
		// start without it.
		Environment.SetEnvironmentVariable("GAME_VIDEO_BUILD", null);
		Transform left = GameObject.Find("UIContainerLeft").transform.Find("Container");
		Run("key C");
		// Each C press flips godMode and the visibility of the left UI container together.
		Assert.True(Game.godMode);
		Assert.False(left.gameObject.activeSelf);
		Run("key C");
		Assert.False(Game.godMode);
		Assert.True(left.gameObject.activeSelf);
	}

	[Fact]
	public void TheFrameRateIsShownOnTheUiCamera()
	{
		StartRun(new[] { "pfbPlatform" });
		Assert.NotNull(GameObject.Find("UICamera").GetComponent<FPSCounter>());
		Assert.Equal("30 FPS", Text("txtFPS"));
	}

	[Fact]
	public void MfiTestShowsTheLastEdgeOfEachControllerButton()
	{
		shell.Start("MFI_Test");
		// With no controller set, the label reports none. Buttons pressed and released through Run
		// leave OFF. Slide held across one Step shows A-ON, Pause leaves it alone, and releasing
		// Slide gives A-OFF after the next Step.
		Assert.Equal("Joystick not found", Text("txtJoystickNames"));
		Run("button A", "button Y");
		Assert.Equal("A-OFF", Text("txtA"));
		Assert.Equal("Y-OFF", Text("txtY"));
		Input.PressButton("Slide");
		EngineLoop.Step();
		Assert.Equal("A-ON", Text("txtA"));
		Run("button Pause");
		Assert.Equal("A-ON", Text("txtA"));
		Assert.Equal("Pause-OFF", Text("txtPause"));
		Input.ReleaseButton("Slide");
		EngineLoop.Step();
		Assert.Equal("A-OFF", Text("txtA"));
	}

	[Fact]
	public void AControllerConnectedAtTheStartIsListedAndItsButtonsDriveTheRunFromItsStart()
	{
		Environment.SetEnvironmentVariable("GAME_CONTROLLER", "Pad");
		shell.Start("MFI_Test");
		// The listed name ends in a space. The variable stays set through both scene starts, so
		// the run scene also sees the pad, and it is cleared before the wait for the run.
		Assert.Equal("Pad ", Text("txtJoystickNames"));
		shell.Start("LoadingScreen");
		Environment.SetEnvironmentVariable("GAME_CONTROLLER", null);
		WaitUntil(() => Game.IsGameActive, 10f);
		Run("button Y");
		Assert.True(Runner.IsJumping);
	}
}
