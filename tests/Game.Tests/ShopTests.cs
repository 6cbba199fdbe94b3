/*
 * Runs the character selection and shop scenes through scripted taps, swipes, keys and waits, then
 * checks paperclips, item states and the save file. Each test captures console output, resets the
 * player and reloads sticker data before it starts. Start installs a scene loader that records
 * every requested scene name and builds only the two scenes under test, so leaving for the run or
 * the main menu is checked by name alone. Some tests write their own save or sticker table;
 * several reload player data after a purchase to show it was saved. Dispose restores the console
 * and, when a test wrote its own album, puts the default stickers back before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// The character selection and shop scenes' jobs, through the scenes the host builds. Scenes of the
// other areas (the run, the main menu) are only asked for: their names are recorded, not built.
public class ShopTests : Harness
{
	/// <summary>
	/// Every scene name requested, in order; Last gives the most recent request.
	/// </summary>
	readonly List<string> loaded = new List<string>();
	readonly StringWriter output = new StringWriter();
	/// <summary>
	/// The original console writer, kept so Dispose can put it back after output is captured.
	/// </summary>
	readonly TextWriter console = Console.Out;

	public ShopTests()
	{
		Console.SetOut(output);
		PlayerManager.Reset();
		// Sticker data is reloaded so each test begins with the album that is currently stored.
		StickerItemsManager.Reload();
	}

	public override void Dispose()
	{
		Console.SetOut(console);
		// WriteTwoPageAlbum sets this key; deleting it and reloading returns the default album for
		// later tests.
		if (PlayerPrefs.HasKey(Helpers.GetLiveDataVersionString()))
		{
			PlayerPrefs.DeleteKey(Helpers.GetLiveDataVersionString());
			StickerItemsManager.Reload();
		}
		base.Dispose();
	}

	void Start(string scene)
	{
		// The loader must be in place before Load, or the first request would be neither recorded
		// nor built.
		EngineLoop.SceneLoader = name =>
		{
			loaded.Add(name);
			if (name == "CharacterSelection" || name == "ShopScene")
			{
				SceneRegistry.Build(name);
			}
		};
		EngineLoop.Load(scene);
		// One step lets the requested scene load and start.
		EngineLoop.Step();
	}

	// The shop after its intro, for a player who has seen the paperclips hint and the news.
	void StartShop()
	{
		PlayerPrefs.SetInt("ShownCollectClipsPopup", 1);
		// int.MaxValue means no news version is newer than the one already seen.
		PlayerPrefs.SetInt("NewsFlashVersion", int.MaxValue);
		Start("ShopScene");
		// Three seconds lets the shop's intro finish before any tap.
		Run("wait 3");
	}

	static string Text(string name)
	{
		// First throws when no text of that name exists, failing the test.
		return UnityEngine.Object.FindObjectsOfType<SpriteText>().First(t => t.name == name).Text;
	}

	static bool Shown(string name)
	{
		return GameObject.Find(name) != null;
	}

	static int Stickers(string id)
	{
		int quantity = 0;
		bool isNew = false;
		// Only the quantity is kept; the starting 0 is what comes back for a sticker the player
		// lacks.
		PlayerManager.IsStickerOwned(id, ref quantity, ref isNew);
		return quantity;
	}

	// Puts stickers (id, quantity) in the save and loads it, as a save from earlier runs.
	static void SaveStickers(params (string id, int quantity)[] stickers)
	{
		// ("P0_S2", 1) becomes {"id":"P0_S2","quantity":1,"isNew":false}.
		string list = string.Join(",", stickers.Select(s => "{\"id\":\"" + s.id + "\",\"quantity\":" + s.quantity + ",\"isNew\":false}"));
		// This works only while the current save's sticker list is empty; otherwise the text isn't
		// found and the save keeps its own list.
		string json = PlayerManager.GetJSON().Replace("\"playerstickerItemList\":[]", "\"playerstickerItemList\":[" + list + "]");
		File.WriteAllText(Helpers.GetFileFolderPath() + "playerManagerData.txt", json);
		PlayerManager.LoadPlayerData();
	}

	[Fact]
	public void CarouselShowsEachRunnerAndPlayStoresItAndLoadsTheRun()
	{
		Start("CharacterSelection");
		Run("wait 1", "tap btnNextChar", "wait 1", "tap btnNextChar", "wait 1");
		Assert.Equal(TextManager.GetText("CHAR_NAME_DOG"), Text("txtCharacterName"));
		Assert.Equal(TextManager.GetText("CHAR_DESCRIPTION_TOP_DOG"), Text("txtCharacterDescTop"));
		Run("tap btnPrevChar", "wait 1");
		Assert.Equal(TextManager.GetText("CHAR_NAME_GIRL"), Text("txtCharacterName"));
		// Swiping right steps back to BOY and swiping left steps forward again, so Play stores
		// character 1.
		Run("swipe right", "wait 1");
		Assert.Equal(TextManager.GetText("CHAR_NAME_BOY"), Text("txtCharacterName"));
		Run("swipe left", "wait 1");
		Assert.True(Shown("btnPlay"));

		Run("tap btnPlay", "wait 1");
		Assert.Equal(1, PlayerPrefs.GetInt("MainMenu_SelectedCharacter"));
		// Play doesn't build the run scene here; it only records the LoadingScreen request.
		Assert.Equal("LoadingScreen", loaded.Last());
	}

	[Fact]
	public void BackFromTheCarouselLoadsTheMainMenu()
	{
		Start("CharacterSelection");
		Run("wait 1", "tap btnBack", "wait 1");
		Assert.Equal("MainMenu", loaded.Last());
	}

	[Fact]
	public void ALockedRunnerIsBoughtOnlyWithEnoughPaperclips()
	{
		Run("button X");
		Start("CharacterSelection");
		Run("wait 1", "tap btnNextChar", "wait 1", "tap btnNextChar", "wait 1");
		Assert.False(Shown("btnPlay"));
		// The locked runner has no Play button, and pressing A does not start a run either.
		Run("button A", "wait 1");
		Assert.DoesNotContain("LoadingScreen", loaded);
		Run("tap btnBuy", "tap btnBuyItemConfirm");
		Assert.Equal(eItemState.NULL, PlayerManager.GetShopItemState("DOG"));
		// With 200 paperclips the confirm buys nothing and keeps all 200.
		Assert.Equal(200, PlayerManager.GetPaperclips());

		PlayerManager.AddPaperclips(900);
		Run("tap btnBuy", "tap btnBuyItemCancel");
		Assert.Equal(eItemState.NULL, PlayerManager.GetShopItemState("DOG"));
		Assert.False(Shown("PopupBuyItem/GuiElements"));
		// 200 + 900 = 1100, and buying leaves 100, so the runner costs 1000.
		Run("tap btnBuy", "tap btnBuyItemConfirm", "wait 0.5");
		Assert.True(Shown("btnPlay"));
		Assert.Equal(100, PlayerManager.GetPaperclips());
		// Reloading the save shows the purchase and the new balance were stored, not only held in
		// memory.
		PlayerManager.LoadPlayerData();
		Assert.Equal(eItemState.OWNED, PlayerManager.GetShopItemState("DOG"));
		Assert.Equal(100, PlayerManager.GetPaperclips());
	}

	[Fact]
	public void CustomiseOpensTheChangingRoomWhereItemsAreTriedOnAndBought()
	{
		PlayerManager.AddPaperclips(100);
		Start("CharacterSelection");
		Run("wait 1", "tap btnCustomise", "wait 2");
		Assert.Equal("ShopScene", Application.loadedLevelName);
		Assert.True(Shown("ChangingRoom"));
		// The list holds one entry for each of BOY's outfits.
		Assert.Equal(ShopItemsManager.GetItemsByCharacter(eCharacter.BOY, "Outfits").Count, GameObject.Find("ItemList").GetComponentsInChildren<ScrollItemShopItem>().Length);

		Run("tap ItemList/btnShopItem#1", "wait 1.5");
		Material outfit = GameObject.Find("pfbMenuBOY(Clone)").transform.Find("Body").GetComponent<Renderer>().material;
		// Entry #1 is tried on, showing Outfit02.
		Assert.Equal("Skins/BOY/Outfits/Outfit02", outfit.mainTexture.name);
		Run("tap btnChangingRoomBack", "wait 2");
		// Leaving without buying keeps the outfit that was worn before.
		Assert.Equal(new[] { "BOY", "BOY_OUTFIT_01", "BOY_BOARD_01" }, PlayerManager.GetWornItems(eCharacter.BOY));

		Run("tap btnChangingRoom", "wait 2", "tap radioBoards", "tap ItemList/btnShopItem#1", "wait 1.5");
		Run("tap btnChangingRoomBuy", "tap btnBuyItemConfirm", "wait 1.5", "tap btnChangingRoomBack", "wait 2");
		Assert.Equal(eItemState.OWNED, PlayerManager.GetShopItemState("BOY_BOARD_02"));
		// The starting 200 plus the 100 added is 300, so the board costs 150.
		Assert.Equal(150, PlayerManager.GetPaperclips());
		// A board just bought is worn at once.
		Assert.Contains("BOY_BOARD_02", PlayerManager.GetWornItems(eCharacter.BOY));

		// Opened again, the room shows the outfits with the worn, owned one picked.
		Run("tap btnChangingRoom", "wait 2");
		Assert.True(Shown("sprPurchased"));
		Assert.False(Shown("btnChangingRoomBuy"));
	}

	[Fact]
	public void EachRoomOfTheHubOpensAndBackReturnsAndBackLeavesForTheMainMenu()
	{
		StartShop();
		Assert.True(Shown("Shop"));
		// Each row lists the room's button, its root object and its back button.
		foreach (string[] room in new[]
		{
			new[] { "btnChangingRoom", "ChangingRoom", "btnChangingRoomBack" },
			new[] { "btnStickers", "Stickers", "btnStickersBack" },
			new[] { "btnShopDeals", "ShopDeals", "btnShopDealsBack" },
			new[] { "btnAdverts", "Adverts", "btnAdvertsBack" }
		})
		{
			Run("tap " + room[0], "wait 2");
			Assert.True(Shown(room[1]));
			// Opening a room hides the hub, and its back button shows the hub again.
			Assert.False(Shown("Shop"));
			Run("tap " + room[2], "wait 2");
			Assert.True(Shown("Shop"));
		}
		Run("tap btnShopBack", "wait 1");
		// Back from the hub leaves for the main menu.
		Assert.Equal("MainMenu", loaded.Last());
	}

	// Two pages of one sticker row each, so a sale on the second page is told from the first's.
	static void WriteTwoPageAlbum()
	{
		StringBuilder xml = new StringBuilder("<Workbook>\n<Table>\n");
		for (int header = 0; header < 5; header++)
		{
			// Five empty rows come before the sticker rows.
			xml.Append("<Row>\n</Row>\n");
		}
		for (int page = 0; page < 2; page++)
		{
			for (int column = 0; column < 5; column++)
			{
				// Row 0 of each page holds five NORMAL stickers worth 10 × (page + 1) + column, so
				// P1_S2 is worth 22 and P0_S2 is worth 12.
				AlbumRow(xml, "P" + page + "_S" + column, 0, column, page, "NORMAL", "", 10 * (page + 1) + column);
			}
			for (int row = -1; row < 4; row++)
			{
				// REWARD entries sit in column 0 of rows -1 to 3, each granting BOY_OUTFIT_03.
				AlbumRow(xml, "P" + page + "_R" + row, row, 0, page, "REWARD", "BOY_OUTFIT_03", 0);
			}
		}
		xml.Append("</Table>\n</Workbook>\n");
		File.WriteAllText(PreHelpers.GetFileFolderPath() + "StickerItems.txt", xml.ToString());
		// Dispose looks for this key to know that the default album must be restored.
		PlayerPrefs.SetInt(Helpers.GetLiveDataVersionString(), 1);
		StickerItemsManager.Reload();
	}

	static void AlbumRow(StringBuilder xml, string id, int row, int column, int page, string type, string reward, int value)
	{
		xml.Append("<Row>\n");
		// Cells follow a fixed order: id, row, column, page, type, icon, reward, an empty cell, 1
		// and the value.
		foreach (object cell in new object[] { id, row, column, page, type, "Icon", reward, "", 1, value })
		{
			// Every cell is written as a string, so numbers appear as their decimal text.
			xml.Append("<Cell><Data ss:Type=\"String\">" + cell + "</Data></Cell>\n");
		}
		xml.Append("</Row>\n");
	}

	[Fact]
	public void TheAlbumSellsOneCopyOfADuplicateOnAnyPageForItsValue()
	{
		WriteTwoPageAlbum();
		// One copy on the first page and three on the second; only the second has a spare copy to
		// sell.
		SaveStickers(("P0_S2", 1), ("P1_S2", 3));
		// A runner's buy popup left open on the carousel leaves no handler for the sale.
		Start("CharacterSelection");
		// Escape closes the buy popup before leaving for the shop.
		Run("wait 1", "tap btnNextChar", "wait 1", "tap btnNextChar", "wait 1", "tap btnBuy", "key Escape", "wait 1");
		StartShop();
		Run("tap btnStickers", "wait 2", "tap btnCollectRewardsOK");
		// Only one quantity label of that name is shown, and it reads 3, the second page's count.
		Assert.Equal(new[] { "3" }, UnityEngine.Object.FindObjectsOfType<SpriteText>().Where(t => t.name == "txtStickerQuantity2").Select(t => t.Text));

		Run("tap StickerList/btnSticker2#1");
		// The price is the second page's value, 22, not the first page's 12.
		Assert.Equal("22", Text("txtBuyItemPrice"));
		Run("tap btnBuyItemConfirm", "wait 0.2");
		// 200 + 22 = 222; one copy goes and the first page's sticker is untouched.
		Assert.Equal(222, PlayerManager.GetPaperclips());
		Assert.Equal(2, Stickers("P1_S2"));
		Assert.Equal(1, Stickers("P0_S2"));
		Assert.Equal(eItemState.NULL, PlayerManager.GetShopItemState("P1_S2"));
	}

	[Fact]
	public void AFullRowGrantsItsRewardItemWithTheUnlockPopup()
	{
		StickerItemData reward = StickerItemsManager.GetRewardItem(0, 0);
		// One of each NORMAL sticker in page 0, row 0 fills that row.
		SaveStickers(StickerItemsManager.GetItemsByRow(0, 0, eStickerType.NORMAL).Select(s => (s.id, 1)).ToArray());
		// Reward stickers are updated from the new save before the shop opens.
		PlayerManager.UpdateRewardStickers();
		StartShop();
		Run("tap btnStickers", "wait 2", "tap btnCollectRewardsOK", "wait 0.5");
		Assert.Equal(eItemState.OWNED, PlayerManager.GetShopItemState(reward.rewardItem));
		Assert.True(Shown("PopupUnlockSticker/GuiElements"));
		Assert.Equal(TextManager.GetText("POPUP_STICKER_OUTFITUNLOCK"), Text("txtUnlockStickerHeader"));
		PlayerManager.LoadPlayerData();
		Assert.Equal(eItemState.OWNED, PlayerManager.GetShopItemState(reward.rewardItem));
	}

	[Fact]
	public void APaperclipPackIsRefusedByTheStoreAndNothingChanges()
	{
		StartShop();
		Run("tap btnShopDeals", "wait 2", "tap btnPaperclips0", "wait 0.5");
		// A refused pack leaves the 200 paperclips, unblocks input and clears the purchase
		// callback.
		Assert.Equal(200, PlayerManager.GetPaperclips());
		Assert.False(UIManager.instance.blockInput);
		Assert.Null(IAPManager.DelegatePurchaseCompleted);
	}

	[Fact]
	public void ASocialPagePaysOnceAndTheVideoPaysEachTime()
	{
		// Both awards are read from settings, so the sums below follow whatever they hold.
		int pageAward = int.Parse(SettingsManager.GetSettingsItem("SHOP_ADVERT_GOOGLEPLUS", -1));
		int videoAward = int.Parse(SettingsManager.GetSettingsItem("SHOP_ADVERT_ADCOLONY", -1));
		StartShop();
		Run("tap btnAdverts", "wait 2.5", "tap AdvertsList/btnActivate#1", "wait 1", "tap btnRewardCollect");
		Assert.Equal(200 + pageAward, PlayerManager.GetPaperclips());
		Run("tap AdvertsList/btnActivate#1", "wait 1");
		// A second tap on the page pays nothing and shows no reward popup.
		Assert.Equal(200 + pageAward, PlayerManager.GetPaperclips());
		Assert.False(Shown("PopupReward/GuiElements"));

		Run("tap AdvertsList/btnActivate#0", "wait 1");
		Assert.Equal(200 + pageAward + videoAward, PlayerManager.GetPaperclips());
		Assert.Equal(videoAward.ToString(), Text("txtRewardInfo"));
		Run("tap btnRewardCollect", "tap AdvertsList/btnActivate#0", "wait 1");
		// The video pays again on each tap.
		Assert.Equal(200 + pageAward + 2 * videoAward, PlayerManager.GetPaperclips());
	}
}
