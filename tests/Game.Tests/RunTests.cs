/*
 * Each test starts from a reset player and a fixed random seed, drives the run with scripted
 * commands ("swipe", "hold", "tap", "wait", "background") and reads its state back from the
 * GameManager, PlayerController_EMS, PopupContinue and CameraController singletons. On-screen
 * readouts are found through Shown and parsed by Number, so text and game state can be checked
 * against each other. WaitUntil pairs a condition with a limit, letting tests wait for game events
 * such as a crash, a stage change or a hint appearing instead of a fixed time. Tests that change
 * shared input or saved flags set them before StartRun, since the run reads them when it starts.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The run's jobs, each from the start command: the character screen's Play loads the run scene
// (LoadingScreen or a tutorial loading screen, by the mode picked on the main menu).
public class RunTests : Harness
{
	public RunTests()
	{
		// Resetting the player first gives every test the same paperclips, flags and run count,
		// whatever an earlier test bought or saved.
		PlayerManager.Reset();
		// A fixed seed makes UnityEngine.Random draw the same sequence each time, so the course
		// and its obstacles repeat between test runs.
		UnityEngine.Random.InitState(6);
	}

	static int Number(string name)
	{
		// A readout that is missing or holds non-numeric text throws here, which fails the calling
		// test.
		return int.Parse(Shown(name).Text);
	}

	static PlayerController_EMS Runner
	{
		get { return PlayerController_EMS.instance; }
	}

	void CrashUntilContinueOffered()
	{
		// No input is given, so this waits until the run stops on its own and the continue panel
		// comes up.
		WaitUntil(() => PopupContinue.instance.IsPanelActive(), 60f);
	}

	[Fact]
	public void NormalRunMovesTheCourseAndCountsTheDistance()
	{
		StartRun();
		Assert.Equal("LoadingScreen", Application.loadedLevelName);
		Transform course = GameObject.Find("Course").transform;
		float courseZ = course.position.z;
		int distance = Number("txtDistance");

		Run("wait 2");

		// The course, not the runner, moves: over two seconds its z must drop by at least 30, that
		// is, at least 15 units a second.
		Assert.True(courseZ - course.position.z >= 30f);
		Assert.True(Number("txtDistance") >= distance + 30);
		Assert.Equal(GameManager.instance.Distance, Number("txtDistance"));
		// The runner stays at z 0 the whole time, which is why distance is read from the course
		// and GameManager.
		Assert.Equal(0f, Runner.Position.z);
	}

	[Fact]
	public void SteeringJumpingAndSliding()
	{
		StartRun();

		// The run's first move is a slide.
		Run("swipe down");
		Assert.True(Runner.IsSliding);
		// A slide halves the capsule height from 2 to 1; two seconds later it is back to 2.
		Assert.Equal(1f, Runner.GetComponent<CapsuleCollider>().height);
		Run("wait 2");
		Assert.False(Runner.IsSliding);
		Assert.Equal(2f, Runner.GetComponent<CapsuleCollider>().height);

		Run("hold left 1");
		// One second held left carries the runner more than one unit past the centre line.
		Assert.True(Runner.Position.x < -1f);
		Run("wait 1");
		float left = Runner.Position.x;
		Run("hold right 1.5");
		// The right hold is longer than the left one, so the runner ends more than one unit right
		// of where it stood.
		Assert.True(Runner.Position.x > left + 1f);

		Run("swipe up");
		Assert.True(Runner.IsJumping);
		Run("wait 0.4");
		// At 0.4 s the jump is above 1; by 1.9 s the runner has landed back below 0.1.
		Assert.True(Runner.Position.y > 1f);
		Run("wait 1.5");
		Assert.False(Runner.IsJumping);
		Assert.True(Runner.Position.y < 0.1f);
	}

	[Fact]
	public void TiltSteersFromTheAngleTheRunStartedAt()
	{
		PlayerManager.AccelerometerOn = true;
		// The starting tilt of 0.3 becomes the neutral angle, so the runner holds near the centre
		// without steering.
		Input.acceleration = new Vector3(0.3f, 0f, -1f);
		StartRun();

		Run("wait 1");
		Assert.InRange(Runner.Position.x, -0.5f, 0.5f);
		Input.acceleration = new Vector3(0.5f, 0f, -1f);
		Run("wait 1");
		// Raising the tilt to 0.5, 0.2 past the start, steers the runner more than one unit right.
		Assert.True(Runner.Position.x > 1f);
		// The tilt is set back level so tests run afterwards don't start tilted.
		Input.acceleration = new Vector3(0f, 0f, -1f);
	}

	[Fact]
	public void LeavesScoreWithMessagesBonusesAndANewBest()
	{
		StartRun();

		WaitUntil(() => GameManager.instance.Score >= 10, 20f);

		// The leaf counter may lag the score, so it gets two seconds to catch up to ten.
		WaitUntil(() => Number("txtLeafSnowflakeCounter") >= 10, 2f);
		Assert.True(PlayerManager.GetPaperclipsBonus() >= 1);
		Assert.NotNull(Shown("txtBest"));
		WaitUntil(() => GameManager.instance.Score % 5 == 0 && Shown("txtMessage01") != null, 20f);
		// Messages appear at multiples of five and show the score itself.
		Assert.Equal(GameManager.instance.Score.ToString(), Shown("txtMessage01").Text);
	}

	[Fact]
	public void CrashOffersAContinueThatPaperclipsPayFor()
	{
		StartRun();

		CrashUntilContinueOffered();
		Assert.False(GameManager.instance.IsGameActive);
		int paperclips = PlayerManager.GetPaperclips();

		Run("tap btnContinue");

		Assert.False(PopupContinue.instance.IsPanelActive());
		Assert.True(GameManager.instance.IsGameActive);
		Assert.True(Runner.IsRecovering);
		// The continue is paid for: the paperclip count falls below what it was at the crash.
		Assert.True(PlayerManager.GetPaperclips() < paperclips);
		Run("wait 0.5");
		// Half a second after continuing, god mode is on while the runner recovers.
		Assert.True(GameManager.instance.godMode);
	}

	[Fact]
	public void PauseFreezesResumesAndQuits()
	{
		StartRun();

		// Paused just after a turn, the camera stops turning after the runner.
		Run("hold left 1", "tap btnPause");
		Assert.True(GameManager.instance.IsGamePaused);
		int distance = GameManager.instance.Distance;
		Quaternion view = CameraController.instance.transform.rotation;
		Run("wait 2");
		Assert.Equal(distance, GameManager.instance.Distance);
		// While paused, neither the distance nor the camera's rotation may change over two
		// seconds.
		Assert.Equal(view, CameraController.instance.transform.rotation);

		Run("tap btnResume", "wait 1");
		Assert.True(GameManager.instance.IsGameActive);
		Assert.True(GameManager.instance.Distance > distance);

		Run("tap btnPause", "tap btnQuit", "wait 3");
		// Quitting from the pause menu leaves for the main menu within three seconds.
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TheAppSentToTheBackgroundMidRunComesBackPaused()
	{
		// Back before the run got under way, the run goes on unpaused.
		shell.Start("CharacterSelection");
		Run("tap btnPlay", "background 10");
		Assert.True(GameManager.instance.IsGameActive);
		Assert.Null(Shown("txtPaused"));

		// One second in the background mid-run is enough to come back paused, with txtPaused
		// shown.
		Run("background 1");

		Assert.True(GameManager.instance.IsGamePaused);
		Assert.NotNull(Shown("txtPaused"));
	}

	[Fact]
	public void TimeTrialClockCountsDownGainsAtACheckpointAndEndsTheRun()
	{
		StartRun(1);
		// Time used is total minus remaining, which stays correct when awards raise both.
		float used = GameManager.instance.TimeTotalTT - GameManager.instance.TimeRemainingTT;
		string first = Shown("txtGameTimer").Text;
		int checkpoint = SectionSelection.instance.sectionList.values[0].endDistance;
		// This mode has no leaf counter on screen.
		Assert.Null(Shown("txtLeafSnowflakeCounter"));

		// The time used grows with the clock (awards raise the total and the time left alike).
		Run("wait 2");
		Assert.InRange(GameManager.instance.TimeTotalTT - GameManager.instance.TimeRemainingTT - used, 1.8f, 2.2f);
		float time = GameManager.instance.TimeRemainingTT;
		// The timer reads minutes, seconds and hundredths: 75.25 s left shows "01:15:25".
		Assert.Equal(((int)(time / 60)).ToString("00") + ":" + ((int)(time % 60)).ToString("00") + ":" + ((int)((time * 100) % 100)).ToString("00"), Shown("txtGameTimer").Text);
		Assert.NotEqual(first, Shown("txtGameTimer").Text);
		// The checkpoint readout is four digits: a checkpoint at 500 with 120 run shows "0380".
		Assert.Equal((checkpoint - GameManager.instance.Distance).ToString("0000"), Shown("txtCheckpointDistance").Text);

		// A crash with time left goes on by itself after the fall.
		WaitUntil(() => PlatformTransitionManager.instance.CurrentStageInGame == eGameStage.STAGE_02, 60f);
		// Reaching the second stage must still leave more than 25 seconds.
		Assert.True(GameManager.instance.TimeRemainingTT > 25f);

		// Each crash drops the leaves past the last full ten, whether or not the counter has caught up
		// (leaves the falling runner still touches count again).
		int offTen = 0;
		bool wasActive = true;
		WaitUntil(() =>
		{
			// Counts each change from active to stopped where the score is not a whole ten;
			// wasActive starts true so the first stop counts too.
			offTen += wasActive && !GameManager.instance.IsGameActive && GameManager.instance.Score % 10 != 0 ? 1 : 0;
			wasActive = GameManager.instance.IsGameActive;
			// The loop ends only when the clock reaches exactly zero.
			return GameManager.instance.TimeRemainingTT == 0f;
		}, 300f);
		Assert.Equal(0, offTen);
		// When time runs out, the run ends with either the continue panel or game over within
		// twelve seconds.
		WaitUntil(() => PopupContinue.instance.IsPanelActive() || GameManager.instance.IsGameOver, 12f);
		Assert.False(GameManager.instance.IsGameActive);
	}

	// The nearest object of that name still ahead of the runner, this far ahead.
	static float Ahead(string name)
	{
		// Min throws when no object of that name lies ahead, so the caller's wait gets no value
		// until one does.
		return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name && t.position.z > 0f).Min(t => t.position.z);
	}

	[Fact]
	public void TutorialShowsEachSectionsHintAndFinishingClearsTheFlag()
	{
		PlayerPrefsWrapper.SetInt("ShowTutorial", 1);
		StartRun();
		// The tutorial flag picks the tutorial loading screen instead of the normal one.
		Assert.Equal("TutorialLoadingScreen", Application.loadedLevelName);
		Assert.True(GameManager.instance.IsTutorialActive);

		WaitUntil(() => Shown("txtTutorialMove") != null, 10f);
		Run("hold left 1");
		WaitUntil(() => Shown("txtTutorialJump") != null, 5f);
		// The jump is timed for a log within 12 units ahead, and the slide for a branch within 10.
		WaitUntil(() => Ahead("pfbLog") < 12f, 2f);
		Run("swipe up");
		WaitUntil(() => Shown("txtTutorialSlide") != null, 5f);
		WaitUntil(() => Ahead("pfbBranch") < 10f, 2f);
		Run("swipe down");
		WaitUntil(() => Shown("txtTutorialGoodLuck") != null, 10f);
		WaitUntil(() => !GameManager.instance.IsTutorialActive, 10f);

		Assert.True(GameManager.instance.IsGameActive);
		// Finishing the tutorial saves the flag as 0, so the next run is a normal one.
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("ShowTutorial"));
		Assert.Null(Shown("txtTutorialGoodLuck"));
	}

	[Fact]
	public void ACrashInTheTutorialShowsTheMoveThatFailedAndRestartsIt()
	{
		PlayerPrefsWrapper.SetInt("ShowTutorial", 1);
		StartRun();

		CrashUntilContinueOffered();
		Assert.NotNull(Shown("txtTutorialDescMove"));
		// The tutorial's continue panel shows which move failed and no price.
		Assert.Null(Shown("txtCost"));

		WaitUntil(() => GameManager.instance.IsGameActive, 10f);
		Assert.True(GameManager.instance.IsTutorialActive);
		// The restarted tutorial still counts no runs.
		Assert.Equal(0, PlayerManager.TotalRuns);
	}
}
