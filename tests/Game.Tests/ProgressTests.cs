/*
 * Checks saved progress both in-process, through PlayerManager and the catalogue managers, and by
 * starting the game as a separate dotnet process on the same data folder. Several tests set the
 * live data version to 2 and call Reload, so a manager looks for a downloaded file. A short or
 * edited file placed in the file folder then shows when the built-in resource is used instead.
 * Each test begins from a reset player.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

// The saved progress: the player's file, paperclips, the shop and sticker catalogues, daily
// challenges and achievements.
public class ProgressTests : Harness
{
	public ProgressTests()
	{
		PlayerManager.Reset();
	}

	void StartHost()
	{
		// Runs the test assembly's own Shell with dotnet on the MainMenu scene. GAME_DATA_DIR
		// points at this test's data folder, so the host reads and writes the same save.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Shell).Assembly.Location + "\" MainMenu")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false
		};
		start.Environment["GAME_DATA_DIR"] = dataDir;
		using (Process host = Process.Start(start))
		{
			// Sends quit, then reads stdout to its end before waiting, since an unread redirected
			// output can fill its pipe and stall the host. An exit code of 0 means it shut down
			// normally.
			host.StandardInput.WriteLine("quit");
			host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			Assert.Equal(0, host.ExitCode);
		}
	}

	[Fact]
	public void FirstStartOrACutSaveWritesTheDefaultsAndASecondStartReadsThemBack()
	{
		string save = Path.Combine(dataDir, "playerManagerData.txt");
		// With no save, the first start writes defaults holding 200 paperclips and BOY_OUTFIT_01.
		File.Delete(save);
		StartHost();
		string first = File.ReadAllText(save);
		Assert.Contains("\"numPaperclips\":200", first);
		Assert.Contains("BOY_OUTFIT_01", first);

		// An edited but complete save is read back and kept, so 345 paperclips survive the second
		// start.
		File.WriteAllText(save, first.Replace("\"numPaperclips\":200", "\"numPaperclips\":345"));
		StartHost();
		Assert.Contains("\"numPaperclips\":345", File.ReadAllText(save));

		// A save cut short, as by an interrupted write, is replaced by the defaults.
		File.WriteAllText(save, first.Substring(0, first.Length / 2));
		StartHost();
		// The rewritten file must equal the first start's file exactly.
		Assert.Equal(first, File.ReadAllText(save));
	}

	[Fact]
	public void PaperclipsAreAddedAndSpentAndASpendIsRefusedWhenShort()
	{
		// From the 200 default: 200 + 50 − 100 = 150. A spend of 151 then fails and leaves 150,
		// and reloading shows that 150 was saved.
		PlayerManager.AddPaperclips(50);
		Assert.True(PlayerManager.UsePaperclips(100));
		Assert.Equal(150, PlayerManager.GetPaperclips());
		Assert.False(PlayerManager.UsePaperclips(151));
		Assert.Equal(150, PlayerManager.GetPaperclips());
		PlayerManager.LoadPlayerData();
		Assert.Equal(150, PlayerManager.GetPaperclips());
	}

	[Fact]
	public void TheShopCatalogueAnswersPerRunnerAndCategory()
	{
		// A downloaded catalogue cut short before its end gives way to the built-in one.
		string builtIn = ((UnityEngine.TextAsset)UnityEngine.Resources.Load("ShopItems/ShopItems", typeof(UnityEngine.TextAsset))).text;
		File.WriteAllText(PreHelpers.GetFileFolderPath() + "ShopItems.txt", builtIn.Substring(0, builtIn.Length / 2));
		// Live data version 2 makes Reload read the half-written file above rather than the
		// resource.
		UnityEngine.PlayerPrefs.SetInt(Helpers.GetLiveDataVersionString(), 2);
		ShopItemsManager.Reload();

		List<ShopItemData> outfits = ShopItemsManager.GetItemsByCharacter(eCharacter.GIRL, "Outfits");
		Assert.NotEmpty(outfits);
		Assert.All(outfits, i => Assert.Equal(eCharacter.GIRL, i.character));
		// Hidden items are left out of the per-runner lists.
		Assert.DoesNotContain(outfits, i => i.state == eItemState.HIDDEN);
		Assert.All(ShopItemsManager.GetItemsByCharacter(eCharacter.DOG, "Boards"), i => Assert.Equal("Boards", i.category));
		Assert.Equal("Character", ShopItemsManager.GetShopCharacterItem(eCharacter.ROCKET).category);
		// BOY's character item is owned from the start; ROCKET's is not.
		Assert.Equal(eItemState.OWNED, PlayerManager.GetShopItemState(ShopItemsManager.GetShopCharacterItem(eCharacter.BOY).id));
		Assert.NotEqual(eItemState.OWNED, PlayerManager.GetShopItemState(ShopItemsManager.GetShopCharacterItem(eCharacter.ROCKET).id));
	}

	[Fact]
	public void AStickerIsAwardedForAStageAndAFullRowPaysItsRewardSticker()
	{
		// A live data version whose sticker file is missing gives way to the built-in album.
		UnityEngine.PlayerPrefs.SetInt(Helpers.GetLiveDataVersionString(), 2);
		StickerItemsManager.Reload();

		int quantity = 0;
		bool isNew = false;
		// A STAGE_02 sticker lands in column 1 of page 0, and column 0 stays empty.
		PlayerManager.AddSticker(eGameStage.STAGE_02);
		Assert.Contains(StickerItemsManager.GetItemsByColumnPage(1, 0, eStickerType.NORMAL), s => PlayerManager.IsStickerOwned(s.id, ref quantity, ref isNew));
		Assert.DoesNotContain(StickerItemsManager.GetItemsByColumnPage(0, 0, eStickerType.NORMAL), s => PlayerManager.IsStickerOwned(s.id, ref quantity, ref isNew));

		List<StickerItemData> row = StickerItemsManager.GetItemsByRow(0, 0, eStickerType.NORMAL);
		string reward = StickerItemsManager.GetRewardItem(0, 0).id;
		Assert.Equal(5, row.Count);
		foreach (StickerItemData sticker in row)
		{
			// Each sticker in row 0 comes from its column's stage, column c from stage value c +
			// 1, drawn at random. The 500-try cap bounds the loop, and the reward must stay
			// unowned until the row is full.
			for (int tries = 0; tries < 500 && !PlayerManager.IsStickerOwned(sticker.id, ref quantity, ref isNew); tries++)
			{
				Assert.False(PlayerManager.IsStickerOwned(reward, ref quantity, ref isNew));
				PlayerManager.AddSticker((eGameStage)(sticker.column + 1));
			}
		}
		// Completing the five stickers adds the reward and counts one collected row.
		Assert.True(PlayerManager.IsStickerOwned(reward, ref quantity, ref isNew));
		Assert.Equal(1, PlayerManager.NumStickerRowsCollected);
	}

	[Fact]
	public void TodaysChallengesComeFromTheTableAndAreDoneWhenTheirTargetsAreReached()
	{
		// A live data version whose challenges file is missing gives way to the built-in table.
		UnityEngine.PlayerPrefs.SetInt(Helpers.GetLiveDataVersionString(), 2);
		DailyChallengeDataManager.Reload();

		// A table with a row for today, found by its date on a device whose date separator is a dot.
		string table = ((UnityEngine.TextAsset)UnityEngine.Resources.Load("Challenges/Challenges", typeof(UnityEngine.TextAsset))).text;
		// Today's date as dd/MM/yyyy with slashes, whatever the machine's culture.
		string date = DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
		// A spreadsheet-XML row holding the date, 300, then four pairs of challenge type and
		// target. It is inserted before the closing Table tag.
		string row = "<Row>\n" + string.Concat(new object[] { date, 300, "LEAF_DAILY", 7, "OWL_DAILY", 2, "TRICK_JUMP_DAILY", 10, "STAGE_SINGLE", 2 }
			.Select(cell => "<Cell><Data ss:Type=\"String\">" + cell + "</Data></Cell>\n")) + "</Row>\n";
		File.WriteAllText(PreHelpers.GetFileFolderPath() + "Challenges.txt", table.Replace("</Table>", row + "</Table>"));
		UnityEngine.PlayerPrefs.SetInt(Helpers.GetLiveDataVersionString(), 2);
		DailyChallengeDataManager.Reload();
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Init runs under a culture whose date separator is a dot, and the original culture is
		// restored right after.
		CultureInfo dotted = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		dotted.DateTimeFormat.DateSeparator = ".";
		CultureInfo.CurrentCulture = dotted;
		DailyChallengeManager.Init();
		CultureInfo.CurrentCulture = culture;
		// Deleting the version key and reloading puts the data manager back on built-in data. The
		// four challenges Init chose stay in ChallengeData.
		UnityEngine.PlayerPrefs.DeleteKey(Helpers.GetLiveDataVersionString());
		DailyChallengeDataManager.Reload();

		List<DailyChallengeData> today = DailyChallengeManager.ChallengeData;
		Assert.Equal(4, today.Count);
		DailyChallengeData leaves = today.Single(c => c.Id == eDailyChallengeType.LEAF_DAILY);
		Assert.Equal(7, leaves.Target);
		// Counts add up: 7 − 1 = 6 leaves leave the challenge open, and one more reaches 7,
		// completing it and making CheckDailyChallenge return true.
		PlayerManager.UpdateDailyChallengeData(leaves.Target - 1, 0, 0, 0, 0, 0, 0, false);
		DailyChallengeManager.CheckDailyChallenge();
		Assert.False(leaves.IsCompleted);
		PlayerManager.UpdateDailyChallengeData(1, 0, 0, 0, 0, 0, 0, false);
		Assert.True(DailyChallengeManager.CheckDailyChallenge());
		Assert.True(leaves.IsCompleted);
		Assert.Equal(leaves.Target, DailyChallengeManager.GetCurrentCountForChallenge(eDailyChallengeType.LEAF_DAILY));
	}

	[Fact]
	public void AchievementsAreMarkedFromTheStats()
	{
		// FOREST earns ACH_1 and ACH_2 but not ACH_3; ACH_16 needs END.
		PlayerManager.UpdateAchievements(eGameStage.FOREST);
		Assert.True(PlayerManager.HasAchievement("ACH_1"));
		Assert.True(PlayerManager.HasAchievement("ACH_2"));
		Assert.False(PlayerManager.HasAchievement("ACH_3"));
		Assert.False(PlayerManager.HasAchievement("ACH_16"));
		PlayerManager.UpdateAchievements(eGameStage.END);
		Assert.True(PlayerManager.HasAchievement("ACH_16"));
	}
}
