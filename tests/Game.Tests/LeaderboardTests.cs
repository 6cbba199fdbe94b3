/*
 * Exercises the leaderboard from the main menu's panel and from the game-over tabs. Scores are
 * written straight into the leaderboard store with Saved, and the tests assert on SpriteText rows
 * found by name. The console is silenced for each test and restored in Dispose, and each test
 * resets the player and seeds the random generator. Connecting registers the player under the
 * machine's user name. PlayerId reads the id kept in PlayerPrefs, so a saved score can be made the
 * player's own row.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The leaderboard jobs (issue 7), through the scenes the host builds: the main menu's Leaderboard
// panel, the game-over tabs, and an achievement unlocked through the Play Games stand-in.
public class LeaderboardTests : Harness
{
	/// <summary>
	/// Kept so that Dispose can put back the console writer that the constructor replaces.
	/// </summary>
	readonly TextWriter console = Console.Out;

	public LeaderboardTests()
	{
		// Console output written during the test is discarded.
		Console.SetOut(TextWriter.Null);
		PlayerManager.Reset();
		UnityEngine.Random.InitState(6);
	}

	public override void Dispose()
	{
		// Restored before base.Dispose, so later code writes to the real console again.
		Console.SetOut(console);
		base.Dispose();
	}

	// A score other players (or the player) saved on the leaderboard server earlier.
	static void Saved(int mode, string id, string name, int score, int stage)
	{
		// Points are stored as score plus 50000 per stage: 3000 at stage 1 is stored as 53000,
		// while the tests expect the list to show 3000. The table name is scoreboard plus the
		// mode, so mode 0 and mode 1 scores are kept apart.
		PlayerScore ps = new PlayerScore { playerid = id, playername = name, points = score + stage * 50000, table = "scoreboard" + mode, fields = new PDictionary() };
		ps.fields.Add("character", 0);
		ps.fields.Add("stage", stage);
		ps.fields.Add("distance", 100);
		ps.fields.Add("numContinues", 1);
		Playtomic.Leaderboards.Save(ps, null);
	}

	static string[] Texts(string name)
	{
		return UnityEngine.Object.FindObjectsOfType<SpriteText>().Where(t => t.name == name).Select(t => t.Text).ToArray();
	}

	static string Text(string name)
	{
		// Single throws on no match or more than one, so Text also asserts that the label is
		// unique.
		return Texts(name).Single();
	}

	static string PlayerId
	{
		// Empty when no player has been registered.
		get { return PlayerPrefs.GetString("ScoreboardManager_PlayerID", ""); }
	}

	void OpenLeaderboardAndConnect()
	{
		shell.Start("MainMenu");
		// The waits let the menu camera finish moving between panels before the next tap; the last
		// tap connects.
		Run("wait 1", "tap btnMenu", "wait 1", "tap btnLeaderboards", "wait 2", "tap btnLeaderboardConnect", "wait 0.2");
	}

	// From the character screen's Play to the game-over screen: the course brings the crashes.
	void RunUntilGameOver()
	{
		// The character scene is started only when it isn't already loaded, so a test that is
		// already there isn't restarted.
		if (Application.loadedLevelName != "CharacterSelection")
		{
			shell.Start("CharacterSelection");
		}
		Run("tap btnPlay", "wait 1");
		// GameManager is null until the run scene has loaded, hence the null check. Up to 120
		// seconds are allowed for the crashes to end the run.
		WaitUntil(() => GameManager.instance != null && GameManager.instance.IsGameOver, 120f);
		Run("wait 1");
	}

	[Fact]
	public void ConnectingSignsInAndRegistersThePlayer()
	{
		OpenLeaderboardAndConnect();

		Assert.True(ScoreboardManager.instance.IsPlayerRegistered());
		// The registered name is the machine's user name.
		Assert.Equal(Environment.UserName, PlayerPrefs.GetString("ScoreboardManager_PlayerName", ""));
		Assert.Equal(TextManager.GetText("SETTINGS_FB_CONNECTED"), Text("txtLeaderboardConnect"));
	}

	[Fact]
	public void TheGlobalListShowsTheSavedScoresHighestFirstWithThePlayersOwnRow()
	{
		OpenLeaderboardAndConnect();
		Saved(0, "p2", "Ann", 3000, 1);
		Saved(0, PlayerId, Environment.UserName, 1200, 1);
		Saved(0, "p3", "Bob", 500, 1);

		// Switching to Friends and back to Global makes the global list show the scores saved
		// after connecting.
		Run("tap btnLeaderboardFriends", "tap btnLeaderboardGlobal");

		Assert.Equal(new[] { "Ann", Environment.UserName, "Bob" }, Texts("txtName"));
		Assert.Equal(new[] { "3000", "1200", "500" }, Texts("txtPoints"));
		Assert.Equal(new[] { "1", "2", "3" }, Texts("txtRank"));
		SpriteText[] names = UnityEngine.Object.FindObjectsOfType<SpriteText>().Where(t => t.name == "txtName").ToArray();
		// Only the player's own row is drawn in yellow.
		Assert.Equal(new[] { false, true, false }, names.Select(t => t.Color == Color.yellow).ToArray());
	}

	[Fact]
	public void TheModeToggleSwitchesBetweenTheNormalAndTimeTrialLists()
	{
		OpenLeaderboardAndConnect();
		Saved(0, "p2", "Ann", 3000, 1);
		Saved(1, "p3", "Bob", 800, 1);

		// Mode 1 is the time-trial list; its rows carry a metres label that normal-mode rows lack.
		Run("tap btnLeaderboardMode");
		Assert.Equal(TextManager.GetText("MAINMENU_GAMEMODE_TIMETRIAL_SHORT"), Text("txtLeaderboardMode"));
		Assert.Equal(new[] { "Bob" }, Texts("txtName"));
		Assert.Equal("m", Text("txtMetres"));

		Run("tap btnLeaderboardMode");
		Assert.Equal(TextManager.GetText("MAINMENU_GAMEMODE_NORMAL_SHORT"), Text("txtLeaderboardMode"));
		Assert.Equal(new[] { "Ann" }, Texts("txtName"));
		Assert.Empty(Texts("txtMetres"));
	}

	[Fact]
	public void PreviousAndNextStageListThatStagesScores()
	{
		OpenLeaderboardAndConnect();
		Saved(0, "p2", "Ann", 3000, 1);
		Saved(0, "p3", "Bob", 200, 2);

		Run("tap btnLeaderboardNextStage");
		// The stage label ends with the stage number.
		Assert.EndsWith(" 2", Text("txtLeaderboardStage"));
		Assert.Equal(new[] { "Bob" }, Texts("txtName"));
		Assert.Equal(new[] { "200" }, Texts("txtPoints"));

		Run("tap btnLeaderboardPrevStage");
		Assert.EndsWith(" 1", Text("txtLeaderboardStage"));
		Assert.Equal(new[] { "Ann" }, Texts("txtName"));
	}

	[Fact]
	public void DisconnectingForgetsThePlayer()
	{
		OpenLeaderboardAndConnect();

		// A second tap on the connect button disconnects, removing the saved id and friend list.
		Run("tap btnLeaderboardConnect");

		Assert.False(ScoreboardManager.instance.IsPlayerRegistered());
		Assert.False(PlayerPrefs.HasKey("ScoreboardManager_PlayerID"));
		Assert.False(PlayerPrefs.HasKey("ScoreboardManager_PlayerFriendList"));
		Assert.Equal(TextManager.GetText("SETTINGS_FB_DISCONNECTED"), Text("txtLeaderboardConnect"));
	}

	[Fact]
	public void TheConnectTabRegistersAndPaysTheRewardOnceOnly()
	{
		RunUntilGameOver();
		int paperclips = PlayerManager.GetPaperclips();
		int reward = Convert.ToInt32(SettingsManager.GetSettingsItem("REGISTER_FOR_LEADERBOARD", -1));

		Run("tap btnTabGlobal");
		Assert.EndsWith(" " + reward, Text("txtConnectReward"));
		Run("tap btnConnect", "wait 1");
		Assert.True(ScoreboardManager.instance.IsPlayerRegistered());
		Assert.Equal(paperclips + reward, PlayerManager.GetPaperclips());

		// Forgetting the player and connecting again must register again without paying the reward
		// a second time.
		ScoreboardManager.instance.ForgetPlayer();
		Run("tap btnTabGlobal", "tap btnConnect", "wait 1");
		Assert.True(ScoreboardManager.instance.IsPlayerRegistered());
		Assert.Equal(paperclips + reward, PlayerManager.GetPaperclips());
	}

	[Fact]
	public void ANewBestScoreIsSubmittedAndListedInTheGlobalTabForItsStage()
	{
		OpenLeaderboardAndConnect();
		// Ann's stage-1 score of 1 is outranked by the run's score. Bob's stage-2 row appears only
		// after stepping to stage 2.
		Saved(0, "p2", "Ann", 1, 1);
		Saved(0, "p3", "Bob", 5000, 2);
		RunUntilGameOver();
		// The run must have ended on stage 1 for its score to share a list with Ann's.
		int stage = (int)PlatformTransitionManager.instance.CurrentStageInGame;
		Assert.Equal(1, stage);

		Run("tap btnTabGlobal");

		Assert.Equal(new[] { Environment.UserName, "Ann" }, Texts("txtName"));
		Assert.Equal(new[] { GameManager.instance.Score.ToString(), "1" }, Texts("txtPoints"));
		Run("tap btnStageNext");
		Assert.Equal(new[] { "Bob" }, Texts("txtName"));
	}

	[Fact]
	public void TheFriendsTabOfAPlayerWithNoFriendsListsOnlyThePlayer()
	{
		Saved(0, "p2", "Ann", 3000, 1);
		RunUntilGameOver();

		// The player has no friends, so Ann's saved score is left out and only the player's own
		// row is listed.
		Run("tap btnTabFriends", "tap btnConnect", "wait 1");

		Assert.Equal(new[] { Environment.UserName }, Texts("txtName"));
		Assert.Equal(new[] { GameManager.instance.Score.ToString() }, Texts("txtPoints"));
	}

	[Fact]
	public void AnAchievementEarnedInARunIsUnlockedOnPlayGames()
	{
		RunUntilGameOver();

		Assert.True(PlayerManager.HasAchievement("ACH_1"));
		Assert.Contains("CgkI66ew3foYEAIQAQ", PlayGameServices.getUnlockedAchievements());
	}
}
