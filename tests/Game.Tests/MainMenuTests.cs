/*
 * Drives the main menu scene through taps and key presses. It checks where the GUI camera has
 * moved, which pop-ups are open, what the labels show and what the game saved. Console output is
 * captured so tests can assert on the log lines the platform plugins print. Dispose restores both
 * the console and the GAME_WWW_ROOT variable that one test overrides. StartMenu loads the scene
 * and waits a second, and the settings test rebuilds memory from the saved files to prove the
 * settings survive a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The main menu's jobs, through the scene the host builds.
public class MainMenuTests : Harness
{
	/// <summary>
	/// Collects everything written to the console during the test.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	/// <summary>
	/// Captured at construction so Dispose can restore it; if it was unset, setting it to null in
	/// Dispose removes it again.
	/// </summary>
	readonly string wwwRoot = Environment.GetEnvironmentVariable("GAME_WWW_ROOT");

	public MainMenuTests()
	{
		Console.SetOut(output);
		PlayerManager.Reset();
	}

	public override void Dispose()
	{
		Console.SetOut(console);
		Environment.SetEnvironmentVariable("GAME_WWW_ROOT", wwwRoot);
		base.Dispose();
	}

	void StartMenu()
	{
		shell.Start("MainMenu");
		// The one-second wait lets the scene finish starting before the first tap.
		shell.Wait(1f);
	}

	static IEnumerable<string> Texts(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<SpriteText>().Where(t => t.name == name).Select(t => t.Text);
	}

	static T Control<T>(string name) where T : Component
	{
		// First throws when no component has the name, so a missing control fails the test.
		return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
	}

	static bool PopupShown(string popup)
	{
		// A pop-up counts as shown while its GuiElements child is found under it; GameObject.Find
		// finds only active objects.
		return GameObject.Find(popup + "/GuiElements") != null;
	}

	static bool CameraShows(string panel)
	{
		// A panel is shown once the camera has stopped moving and sits within 0.01 of that panel's
		// CamPos marker.
		return CameraMgr.instance.IsIdle() && Vector3.Distance(CameraMgr.instance.m_GUICamera.transform.position, GameObject.Find("CamPos" + panel).transform.position) < 0.01f;
	}

	[Fact]
	public void HomeShowsTheBestScoreAndTheMenuOpensEachPanelThatBackReturnsFrom()
	{
		PlayerManager.HighScore = 4321;
		StartMenu();
		Assert.EndsWith(" 4321", Shown("txtHighScore").Text);
		Assert.True(CameraShows("Home"));

		Run("tap btnMenu", "wait 1");
		Assert.True(CameraShows("Menu"));
		string[] panels = { "Audio", "Social", "Stats", "Achievements", "Credits" };
		for (int i = 0; i < panels.Length; i++)
		{
			Run("tap btn" + panels[i], "wait 2");
			Assert.True(CameraShows(panels[i]), panels[i]);
			// Even-index panels go back with the Back button and odd ones with Escape, so both
			// ways are covered. Audio, Stats and Credits use Back; Social and Achievements use
			// Escape.
			Run(i % 2 == 0 ? "tap btnBack" : "key Escape", "wait 1");
			Assert.True(CameraShows("Menu"), panels[i] + " back");
		}
		// Escape from the menu returns to the home panel.
		Run("key Escape", "wait 1");
		Assert.True(CameraShows("Home"));
	}

	[Fact]
	public void NormalModeLoadsCharacterSelection()
	{
		StartMenu();
		Run("tap btnPlay");
		// Play only opens the mode choice; no scene is loaded until a mode is tapped.
		Assert.NotNull(Control<UIButton>("btnPlayModeFree"));
		Run("tap btnPlayModeNormal", "wait 1");
		Assert.Equal("CharacterSelection", Application.loadedLevelName);
		// Normal mode is saved as 0; time trial is saved as 1 further down.
		Assert.Equal(0, PlayerPrefs.GetInt("MainMenu_SelectedGameMode"));
	}

	[Fact]
	public void TimeTrialIsRefusedUntilEnoughLeaves()
	{
		int needed = Convert.ToInt32(SettingsManager.GetSettingsItem("LEAVES_NEEDED_FOR_CHALLENGE_UNLOCK", -1));
		// Seven leaves short of the need, so the pop-up's info text must mention the 7 still
		// missing.
		PlayerManager.TotalLeaves = needed - 7;
		StartMenu();
		Run("tap btnPlay", "tap btnPlayModeChallenge", "wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(PopupShown("PopupUnlockChallenge"));
		Assert.Contains("7", Shown("txtUnlockChallengeInfo").Text);

		Run("tap btnUnlockChallengeOK");
		// Leaves exactly equal to the need are enough for the unlock.
		PlayerManager.TotalLeaves = needed;
		Run("tap btnPlayModeChallenge", "wait 1");
		Assert.Equal("CharacterSelection", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("MainMenu_SelectedGameMode"));
		Assert.Equal(1, PlayerPrefs.GetInt("CHECKPOINT_CHALLENGE_UNLOCKED"));
	}

	[Fact]
	public void SettingsTogglesAreSavedAndKeptAfterARestart()
	{
		StartMenu();
		Run("tap btnMenu", "wait 1", "tap btnAudio", "wait 2");
		Run("tap toggleMusic1", "tap toggleSound2", "tap toggleQuality1", "tap togglePushNotifications1", "tap toggleReplayTutorial1");
		Assert.False(PlayerManager.MusicOn);
		Assert.False(PlayerManager.SoundOn);
		Assert.False(PlayerManager.QualityHigh);
		Assert.False(PlayerManager.EveryplayOn);
		Assert.False(PlayerManager.PushNotificationsOn);
		Assert.Contains("PushNotificationsAndroid: unregistered", output.ToString());
		Assert.Equal(1, PlayerPrefs.GetInt("ShowTutorial"));
		// After turning music off, its paired toggleMusic2 reads state 0.
		Assert.Equal(0, Control<UIStateToggleBtn>("toggleMusic2").StateNum);

		// A restart: the game's memory back to its defaults, its saved files as it left them.
		Dictionary<string, byte[]> saved = Directory.GetFiles(dataDir, "*", SearchOption.AllDirectories).ToDictionary(f => f, File.ReadAllBytes);
		EngineLoop.Reset();
		PlayerManager.Reset();
		foreach (KeyValuePair<string, byte[]> file in saved)
		{
			File.WriteAllBytes(file.Key, file.Value);
		}
		// LoadPlayerData runs before StartMenu, so the menu builds its toggles from the reloaded
		// settings.
		PlayerManager.LoadPlayerData();
		StartMenu();
		foreach (string toggle in new[] { "toggleMusic1", "toggleSound1", "toggleQuality1", "togglePushNotifications1", "toggleEveryplay1" })
		{
			Assert.Equal(0, Control<UIStateToggleBtn>(toggle).StateNum);
		}
		Assert.Equal(1, Control<UIStateToggleBtn>("toggleReplayTutorial2").StateNum);
		Assert.Equal(TextManager.GetText("SETTINGS_QUALITY_LOW"), Shown("txtQuality").Text);
	}

	[Fact]
	public void CreditsListTheCreditsTextLineByLine()
	{
		StartMenu();
		string[] expected = TextManager.GetText("CREDITS_LIST").Split('\n')
			.Where(l => l.Length > 0 && !l.Contains("#")).ToArray();
		string[] shown = UnityEngine.Object.FindObjectsOfType<SpriteText>()
			.Where(t => t.name == "txtCreditsSmall" || t.name == "txtCreditsLarge").Select(t => t.Text).ToArray();
		Assert.NotEmpty(expected);
		Assert.Equal(expected, shown);
	}

	[Fact]
	public void StatsListTheSavedTotals()
	{
		PlayerManager.TotalRuns = 3;
		PlayerManager.TotalRunsTT = 2;
		PlayerManager.LongestRun = 987;
		PlayerManager.TotalLeaves = 654;
		PlayerManager.TotalTricks = 32;
		PlayerManager.CharsUsed = 11;
		StartMenu();
		// Runs show 3 + 2 = 5, normal and time-trial runs summed; the other values follow in
		// order, with CharsUsed 11 shown as 3/7.
		Assert.Equal(new[] { "5", "987", "654", "32", "3/7" }, Texts("txtStatValue"));
		Assert.Equal(TextManager.GetText("STATS_NUMRUNS"), Texts("txtStatName").First());
	}

	[Fact]
	public void AchievementsListEighteenRowsWithEarnedOnesMarked()
	{
		PlayerManager.HighStage = eGameStage.CITY;
		StartMenu();
		PackedSprite[] icons = UnityEngine.Object.FindObjectsOfType<PackedSprite>().Where(s => s.name == "sprAchievement").ToArray();
		// Eighteen rows. With CITY as the highest stage, the first row is marked with its done
		// text and animation index 1, while the eighteenth uses index 2 × 17 = 34.
		Assert.Equal(18, icons.Length);
		Assert.Equal(1, icons[0].CurAnimIndex);
		Assert.Equal(TextManager.GetText("ACH_DONE_1"), Texts("txtAchievementDescription").First());
		Assert.Equal(2 * 17, icons[17].CurAnimIndex);
	}

	[Fact]
	public void SocialButtonsOpenTheirPages()
	{
		StartMenu();
		// Each social button opens its page in the in-app web view, which logs the address to the
		// captured console.
		Run("tap btnMenu", "wait 1", "tap btnSocial", "wait 2", "tap btnFacebook", "tap btnTwitter", "tap btnGooglePlus");
		string log = output.ToString();
		Assert.Contains("EtceteraAndroid web view: https://www.facebook.com/examplegame", log);
		Assert.Contains("EtceteraAndroid web view: https://twitter.com/examplegame", log);
		Assert.Contains("EtceteraAndroid web view: https://plus.google.com/+ExampleGame", log);
	}

	[Fact]
	public void DailyChallengeButtonListsTodaysChallengesAndCounts()
	{
		StartMenu();
		// The counters are set before the tap, so the pop-up reads them when it opens.
		PlayerManager.UpdateDailyChallengeData(12, 3, 2, 1, 1, 1, 1, false);
		Run("tap toggleDailyChallenge");
		Assert.True(PopupShown("PopupDailyChallenge"));
		List<DailyChallengeData> today = DailyChallengeManager.ChallengeData;
		Assert.NotEmpty(today);
		// The description is the challenge's text, a newline, the target label, a space and the
		// target number.
		Assert.Equal(TextManager.GetText(today[0].Description) + "\n" + TextManager.GetText("DAILYCHALLENGE_TARGET") + " " + today[0].Target,
			Shown("txtChallenge1Description").Text);
		Assert.Equal(DailyChallengeManager.GetCurrentCountForChallenge(today[0].Id).ToString(), Shown("txtChallenge1Count").Text);
		// A second challenge row exists only when today has more than one challenge.
		Assert.Equal(today.Count > 1, Shown("txtChallenge2Title") != null);
		Run("tap btnDailyChallengeOK");
		Assert.False(PopupShown("PopupDailyChallenge"));
	}

	[Fact]
	public void ACompletedDailyChallengePaysItsRewardOnce()
	{
		StartMenu();
		foreach (DailyChallengeData challenge in DailyChallengeManager.ChallengeData)
		{
			// With every challenge done, opening the pop-up pays the reward. Opening it again
			// after OK must not pay a second time.
			challenge.IsCompleted = true;
		}
		int before = PlayerManager.GetPaperclips();
		Run("tap toggleDailyChallenge", "tap btnDailyChallengeOK", "tap toggleDailyChallenge");
		Assert.Equal(before + DailyChallengeManager.RewardPaperclips, PlayerManager.GetPaperclips());
		Assert.True(DailyChallengeManager.IsDailyChallengeCompleted());
		Assert.True(Control<PackedSprite>("sprChallenge1Tick").enabled);
	}

	[Fact]
	public void TheNewsFileShowsInTheNewsPopup()
	{
		StartMenu();
		// The extra second gives the news check time to open its pop-up.
		shell.Wait(1f);
		Assert.True(PopupShown("PopupNewsFlash"));
		Assert.Equal("Two new runners wait in the shop.", Shown("txtGfxLightText2").Text);
		// The version of the news shown is saved, 1 here.
		Assert.Equal(1, PlayerPrefs.GetInt("NewsFlashVersion"));
		Run("tap btnNewsFlashOK");
		Assert.False(PopupShown("PopupNewsFlash"));
		Assert.NotNull(GameObject.Find("Home/toggleNewsFlash"));
	}

	[Fact]
	public void NewsNamingNoServedServerStaysHidden()
	{
		string root = Path.Combine(dataDir, "www");
		// A news file under a local web root whose data and image addresses name hosts that serve
		// nothing. GAME_WWW_ROOT makes the game read news from this root.
		Directory.CreateDirectory(Path.Combine(root, "news.example", "android"));
		File.WriteAllText(Path.Combine(root, "news.example", "android", "newsinfo.txt"),
			"{\"newsData\":{\"version\":3,\"liveDataVersion\":9,\"liveDataURL\":\"https://data.unserved.example/shredit_00000000.zip\",\"type\":\"textHeavy\",\"text1\":\"a\",\"text2\":\"b\",\"gfx1\":\"https://images.unserved.example/gfx1.png\"}}");
		Environment.SetEnvironmentVariable("GAME_WWW_ROOT", root);
		StartMenu();
		shell.Wait(2f);
		// Neither the news pop-up nor the home toggle may appear.
		Assert.False(PopupShown("PopupNewsFlash"));
		Assert.Null(GameObject.Find("Home/toggleNewsFlash"));
	}

	[Fact]
	public void TheStoreAnswersUnpaidAndRateUsGoesToUniRate()
	{
		StartMenu();
		// Without an approved purchase, tapping Remove Ads leaves adverts on and the button in
		// place.
		Run("tap btnRemoveAds");
		Assert.True(PlayerManager.AdvertsOn);
		Assert.NotNull(GameObject.Find("Home/btnRemoveAds"));

		Run("tap btnMenu", "wait 1", "tap btnAudio", "wait 2", "tap btnRestorePurchases");
		Assert.True(PopupShown("PopupRestorePurchase"));
		Assert.NotNull(GameObject.Find("PopupRestorePurchase/GuiElements/sprRestoreFailure"));
		Assert.Null(GameObject.Find("PopupRestorePurchase/GuiElements/sprRestoreSuccess"));
		// Input must be unblocked again after the failed restore.
		Assert.False(UIManager.instance.blockInput);

		Run("tap btnRateUs");
		Assert.Contains("UniRate: opening the store's rating page", output.ToString());
	}

	[Fact]
	public void APaidRemoveAdsPurchaseTurnsAdvertsOffForGood()
	{
		StartMenu();
		// Approving the next store purchase makes the tap succeed: removeads is saved as 1 and the
		// button is removed.
		BillingStore.ApproveNextPurchase();
		Run("tap btnRemoveAds");
		Assert.False(PlayerManager.AdvertsOn);
		Assert.Null(GameObject.Find("Home/btnRemoveAds"));
		Assert.Equal(1, PlayerPrefs.GetInt("IAPInventory_removeads"));
	}
}
