/*
 * Drives the run scene's HUD and pop-ups through the harness's Run and WaitUntil commands, and
 * checks both what the HUD shows and what PlayerManager saved. Each test starts from a reset
 * player and a fixed random seed, so the run repeats the same way every time.
 * CrashUntilContinueOffered waits for the continue pop-up that every game-over test builds on.
 * From there a test either refuses the continue, lets it run out, or reaches game over and uses
 * its buttons.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The run's jobs that go through the HUD and its pop-ups (the ones RunTests does not walk), each
// from the start command: the character screen's Play loads the run scene.
public class HudTests : Harness
{
	/// <summary>
	/// Resets the saved player and seeds Unity's random generator with 6, so random draws repeat
	/// from one test to the next.
	/// </summary>
	public HudTests()
	{
		PlayerManager.Reset();
		UnityEngine.Random.InitState(6);
	}

	// The course brings a crash; the free life takes the first one by itself.
	void CrashUntilContinueOffered()
	{
		// Waits up to 60 seconds for the continue pop-up, then checks that its price reads 50.
		WaitUntil(() => PopupContinue.instance.IsPanelActive(), 60f);
		Assert.Equal("50", Shown("txtCost").Text);
	}

	[Fact]
	public void ContinueWithTooFewPaperclipsIsRefusedAndEndsTheRun()
	{
		// With no paperclips the 50-paperclip continue can't be paid, so tapping it must close the
		// pop-up and end the run instead of resuming it.
		PlayerManager.SetPaperclips(0);
		StartRun();
		CrashUntilContinueOffered();

		Run("tap btnContinue", "wait 1");

		Assert.True(GameManager.instance.IsGameOver);
		Assert.False(PopupContinue.instance.IsPanelActive());
		Assert.NotNull(Shown("txtScore"));
	}

	[Fact]
	public void ContinueNotTakenEndsTheRunAndGameOverCountsUpThePaperclipsKeepsTheBestAndRetries()
	{
		// A stored best of 1000 lets the test check that the game-over screen shows the old best
		// and that the save keeps it unchanged.
		PlayerManager.HighScore = 1000;
		StartRun();
		CrashUntilContinueOffered();
		int bonus = PlayerManager.GetPaperclipsBonus();
		int paperclips = PlayerManager.GetPaperclips();
		Assert.True(bonus > 0);

		// The continue offer ends between 2.5 and 3.5 seconds after it appears: still no game over
		// after 2.5, game over by 3.5.
		Run("wait 2.5");
		Assert.False(GameManager.instance.IsGameOver);
		Run("wait 1");
		Assert.True(GameManager.instance.IsGameOver);
		Assert.False(PopupContinue.instance.IsPanelActive());

		// The extra half second lets the game-over screen fill in its texts before they are read.
		Run("wait 0.5");
		int score = GameManager.instance.Score;
		Assert.Equal(score.ToString(), Shown("txtScore").Text);
		Assert.Equal("1000", Shown("txtScoreBest").Text);
		Assert.Equal(TextManager.GetText("POPUP_GO_SCORE"), Shown("txtScoreTitle").Text);
		Assert.Equal(bonus.ToString(), Shown("txtPaperclips").Text);
		// The total uses thousands separators, so for example 1200 + 35 shows as 1,235.
		Assert.Equal((paperclips + bonus).ToString("#,##0"), Shown("txtPaperclipsTotal").Text);
		// The bonus is moved into the total and cleared. Reloading the player file proves that the
		// sum, run count, longest run and leaf total were written to disk, not only held in
		// memory.
		Assert.Equal(0, PlayerManager.GetPaperclipsBonus());
		PlayerManager.LoadPlayerData();
		Assert.Equal(paperclips + bonus, PlayerManager.GetPaperclips());
		Assert.Equal(1000, PlayerManager.HighScore);
		Assert.Equal(1, PlayerManager.TotalRuns);
		Assert.Equal(GameManager.instance.Distance, PlayerManager.LongestRun);
		Assert.Equal(score, PlayerManager.TotalLeaves);

		// Retry must reset the score and remove the game-over texts by the time the new run is
		// active.
		Run("tap btnRetry");
		WaitUntil(() => GameManager.instance.IsGameActive, 10f);
		Assert.Equal(0, GameManager.instance.Score);
		Assert.Null(Shown("txtScore"));
		// The new run's pause holds the camera as the first run's does.
		Run("hold left 1", "tap btnPause");
		Quaternion view = CameraController.instance.transform.rotation;
		Run("wait 1");
		Assert.Equal(view, CameraController.instance.transform.rotation);
	}

	[Fact]
	public void ARetryAfterTheRunnerKeptFallingStartsARunOnTheCourse()
	{
		StartRun();
		CrashUntilContinueOffered();
		// Game over here comes from letting the continue offer run out.
		WaitUntil(() => GameManager.instance.IsGameOver, 5f);
		// As a crash just before a bridge's gap leaves it: the body drops on during the game over.
		Rigidbody body = PlayerController_EMS.instance.GetComponent<Rigidbody>();
		// Making the body non-kinematic and throwing it far below the course at -70 on y
		// reproduces the fall. The retry must still put the runner back at height 0 and moving,
		// with 30 or more distance after 2 seconds.
		body.isKinematic = false;
		body.transform.position = new Vector3(0f, -100f, 0f);
		body.velocity = new Vector3(0f, -70f, 0f);
		Run("wait 1");

		Run("tap btnRetry");
		WaitUntil(() => GameManager.instance.IsGameActive, 10f);
		Run("wait 2");

		Assert.InRange(PlayerController_EMS.instance.Position.y, -0.1f, 0.1f);
		Assert.True(GameManager.instance.Distance >= 30);
	}

	[Fact]
	public void GameOverPastTheLeavesNeededUnlocksTheCheckpointChallenge()
	{
		PlayerManager.TotalLeaves = 600;
		StartRun();
		CrashUntilContinueOffered();

		// With 600 leaves already counted, this game over shows the unlock pop-up and saves the
		// unlock flag as 1.
		WaitUntil(() => Shown("txtUnlockChallengeHeader") != null, 10f);
		Assert.Equal(TextManager.GetText("POPUP_CHALLENGE_UNLOCKED_TITLE"), Shown("txtUnlockChallengeHeader").Text);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("CHECKPOINT_CHALLENGE_UNLOCKED"));
		Run("tap btnUnlockChallengeOK");
		Assert.Null(Shown("txtUnlockChallengeHeader"));

		// Button A with the pop-up gone plays no click.
		Run("wait 1.5", "button A");
		Assert.False(SoundFXManager.instance.GetComponent<AudioSource>().isPlaying);
	}

	[Theory]
	[InlineData("btnMainMenu", "MainMenu")]
	[InlineData("btnCharacters", "CharacterSelection")]
	[InlineData("btnShop", "ShopScene")]
	public void GameOverButtonsLoadTheirScenes(string button, string scene)
	{
		StartRun();
		CrashUntilContinueOffered();
		WaitUntil(() => Shown("txtScore") != null, 10f);

		// Each button is tapped only once the score text shows, and the two seconds give its scene
		// time to load.
		Run("tap " + button, "wait 2");

		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Fact]
	public void PauseRestartStartsANewRun()
	{
		StartRun();
		Run("wait 3");
		Assert.True(GameManager.instance.Distance > 0);

		// Restart from pause removes both the pause and the game-over texts.
		Run("tap btnPause", "tap btnRestart", "wait 1");
		Assert.Null(Shown("txtPaused"));
		Assert.Null(Shown("txtScore"));

		WaitUntil(() => GameManager.instance.IsGameActive, 10f);
		// The new run is active while the loaded level name still reads LoadingScreen. The run
		// count stays 0, so a restart is not counted as a finished run.
		Assert.Equal("LoadingScreen", Application.loadedLevelName);
		Assert.Equal(0, GameManager.instance.Score);
		Assert.True(GameManager.instance.Distance < 10);
		Assert.Equal(0, PlayerManager.TotalRuns);
	}

}
