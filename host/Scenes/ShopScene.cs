/*
 * Builds the shop scene in code. It reuses managers, popups and helpers from
 * CharacterSelectionScene, then builds each room with Panel<T>, which records the panel in the
 * static panels and dismissed lists. Each room builder fills its manager script's fields with the
 * GUI pieces it creates under that panel. Build finally gives the panel list to a CameraMgr on the
 * GUI camera and deactivates every panel. The static fields are shared by all helpers and are
 * valid only once Build has set them.
 */
using System.Collections.Generic;
using UnityEngine;

// Scene "ShopScene": the shop hub and its four rooms (changing room, sticker album, deals, adverts),
// each an EZ GUI panel under its own panel manager with its manager script on it; CameraMgr flies
// the GUI camera between them. The scene opens with the intro camera path through the door (or
// straight in the changing room), the shop keeper idles, the price board shows the paperclip packs.
public static class ShopScene
{
	/// <summary>
	/// These statics are shared by the helpers during one Build; panels and dismissed are replaced
	/// at its start, and both cameras are overwritten.
	/// </summary>
	static GameObject guiCamera;
	static Camera shopCamera;
	static List<MainMenuPanel> panels;
	static List<GameObject> dismissed;

	public static void Build()
	{
		// Fresh lists each time, so panels from an earlier build never reach this CameraMgr and
		// are not deactivated again.
		panels = new List<MainMenuPanel>();
		dismissed = new List<GameObject>();
		CharacterSelectionScene.Managers();
		CharacterSelectionScene.BuildCharacterManager(null);

		guiCamera = new GameObject("GUICamera");
		guiCamera.AddComponent<Camera>().orthographic = true;
		shopCamera = new GameObject("ShopCamera").AddComponent<Camera>();
		GameObject cameraStart = new GameObject("CameraStartTransform");
		// The same transform serves as the intro path's last point and as the shop manager's start
		// transform.
		cameraStart.transform.position = new Vector3(0f, 1.6f, -4f);
		GameObject introPath = IntroCameraPath(cameraStart);

		// The popups come before the panels because ShopPanel needs the news popup. shopCamera
		// must already exist here because IntroCameraPath, ShopPanel and StickersPanel read it.
		PopupNewsFlash news = CharacterSelectionScene.NewsFlashPopup();
		CharacterSelectionScene.BuyItemPopup();
		CharacterSelectionScene.CollectClipsPopup();
		CollectRewardsPopup();
		RewardPopup();
		VideoLimitReachedPopup();
		UnlockStickerPopup();

		// The call order sets each panel's index and x position: Shop 0, ChangingRoom 1, Adverts
		// 2, Stickers 3, ShopDeals 4.
		ShopPanel(news, cameraStart);
		ChangingRoomPanel();
		AdvertsPanel();
		StickersPanel();
		ShopDealsPanel();
		ShopKeeper();
		PriceBoard();

		ShopMenuManager shop = new GameObject("ShopMenuManager").AddComponent<ShopMenuManager>();
		shop.IntroCameraPath = introPath;

		CameraMgr cameraMgr = guiCamera.AddComponent<CameraMgr>();
		cameraMgr.m_GUICamera = guiCamera;
		// Index 0 is the Shop hub only because ShopPanel is the first to call Panel; reordering
		// the room builders changes which panel opens first.
		cameraMgr.m_InitialSrcPanel = 0;
		cameraMgr.m_PanelList = panels.ToArray();
		// These are empty arrays, not null: this scene has no panel transitions and no generic
		// back buttons.
		cameraMgr.m_PanelTransitionList = new MainMenuPanelTransition[0];
		cameraMgr.m_GenericBackButtonsCmp = new UIButton[0];

		// The scene wakes with every panel up; EZ GUI's panel managers then start with their
		// panels dismissed until the code brings one in.
		EngineLoop.EndBuild();
		// The loop runs with the bracket closed; BeginBuild reopens it so the EndBuild in
		// SceneRegistry.Build still has a matching begin.
		foreach (GameObject panel in dismissed)
		{
			panel.SetActive(false);
		}
		EngineLoop.BeginBuild();
	}

	// The camera flies through the door to the counter; its end opens the hub.
	static GameObject IntroCameraPath(GameObject cameraStart)
	{
		GameObject door = new GameObject("IntroCameraStart");
		door.transform.position = new Vector3(0f, 1.6f, -12f);
		GameObject path = new GameObject("IntroCameraPath");
		CameraPathBezierAnimator animator = path.AddComponent<CameraPathBezierAnimator>();
		// The path plays once over 2.5 seconds, along two points from the door at z -12 to
		// cameraStart at z -4, which is 8 units forward.
		animator.mode = CameraPathBezierAnimator.modes.once;
		animator.pathTime = 2.5f;
		animator.animationObject = shopCamera.transform;
		animator.points = new Transform[] { door.transform, cameraStart.transform };
		return path;
	}

	// An EZ GUI panel named name under its own panel manager, with the manager script on it.
	static GameObject Panel<T>(string name, out T manager, out UIPanelManager panelManager) where T : MonoBehaviour
	{
		// For example, "Shop" gives a root "ShopPanelManager" holding the UIPanelManager, with a
		// child "Shop" that holds both the UIPanel and the manager script T.
		GameObject root = new GameObject(name + "PanelManager");
		panelManager = root.AddComponent<UIPanelManager>();
		GameObject panel = Child(root, name);
		panel.AddComponent<UIPanel>();
		manager = panel.AddComponent<T>();
		// The x position comes from the count before the add: 0, 100, 200, 300 and 400 for the
		// five panels, all at z -10. The list position matches CameraMgr's panel index.
		panels.Add(CharacterSelectionScene.Panel(panel, manager, new Vector3(panels.Count * 100f, 0f, -10f)));
		// Every panel is recorded here so that Build can deactivate it once the scene has woken.
		dismissed.Add(panel);
		return panel;
	}

	static void ShopPanel(PopupNewsFlash news, GameObject cameraStart)
	{
		PanelShopManager shop;
		UIPanelManager panelManager;
		GameObject panel = Panel("Shop", out shop, out panelManager);
		shop.m_MainPanelObject = panel;
		shop.m_PanelManager = panelManager;
		shop.m_NewsFlashPopup = news;
		shop.m_MainCamera = shopCamera;
		shop.m_CameraStartTransform = cameraStart;
		shop.m_SpriteNotificationStickers = Sprite(panel, "sprNewStickers");
		Text(shop.m_SpriteNotificationStickers.gameObject, "txtNewStickers", "New stickers!");
		Button(panel, "btnChangingRoom", shop, "OnChangingRoomButtonPressed", "Changing room");
		Button(panel, "btnStickers", shop, "OnStickersButtonPressed", "Stickers");
		Button(panel, "btnShopDeals", shop, "OnShopDealsButtonPressed", "Deals");
		// This is the only hub button created without a label.
		Button(panel, "btnClipboard", shop, "OnClipboardButton");
		Button(panel, "btnAdverts", shop, "OnAdvertsButtonPressed", "Earn paperclips");
		Button(panel, "btnShopBack", shop, "OnBackButtonPressed", "Back");
	}

	static void ChangingRoomPanel()
	{
		PanelChangingRoomManager room;
		UIPanelManager panelManager;
		GameObject panel = Panel("ChangingRoom", out room, out panelManager);
		room.m_MainPanelObject = panel;
		room.m_PanelManager = panelManager;
		// The curtain is a root object, not a child of the panel, and has a single one-second clip
		// keyed "Curtain".
		room.m_CurtainObject = new GameObject("pfbCurtain");
		Animation curtain = room.m_CurtainObject.AddComponent<Animation>();
		curtain.AddClip(new AnimationClip("Curtain", 1f), "Curtain");
		new GameObject("Mirror");
		room.m_RoomCharacterPosition = new GameObject("RoomCharacterPosition");
		// The changing room places its character at x -1500, well away from the 0 to 400 strip the
		// panels occupy.
		room.m_RoomCharacterPosition.transform.position = new Vector3(-1500f, 0f, 5f);
		room.m_txtPaperclips = Text(panel, "txtChangingRoomPaperclips");
		room.m_txtSelectedCharName = Text(panel, "txtSelectedCharName");
		room.m_txtSelectedItemName = Text(panel, "txtSelectedItemName");
		room.m_scrollListChars = ScrollList(panel, "CharList");
		room.m_scrollListItems = ScrollList(panel, "ItemList");
		// The character list and the item list share this one cell prefab.
		room.m_pfbScrollItem = ShopScrollItemPrefab();
		room.m_btnPurchased = Sprite(panel, "sprPurchased").gameObject;
		Text(room.m_btnPurchased, "txtPurchased", "Owned");
		room.m_btnBuy = Button(panel, "btnChangingRoomBuy", room, "OnBuyButtonPressed").gameObject;
		room.m_txtBuy = Text(room.m_btnBuy, "txtChangingRoomBuy");
		// The discount badge is nested under the buy button and its text under the badge, so all
		// three move and hide together.
		room.m_sprDiscount = Sprite(room.m_btnBuy, "sprChangingRoomDiscount").gameObject;
		room.m_txtDiscount = Text(room.m_sprDiscount, "txtChangingRoomDiscount");
		// Radio puts every radio in group 1, so Outfits and Boards are exclusive.
		room.m_radioPageOutfits = Radio(panel, "radioOutfits", room, "OnPageOutfitsPressed", "Outfits");
		room.m_radioPageBoards = Radio(panel, "radioBoards", room, "OnPageBoardsPressed", "Boards");
		Button(panel, "btnChangingRoomPlay", room, "OnPlayButtonPressed", "Play");
		Button(panel, "btnChangingRoomHome", room, "OnHomeButtonPressed", "Home");
		Button(panel, "btnChangingRoomBack", room, "OnBackButtonPressed", "Back");
		Button(panel, "btnChangingRoomGetClips", room, "OnGetClipsButtonPressed", "Get paperclips");
	}

	// One cell of the changing room's lists (runners and items).
	static GameObject ShopScrollItemPrefab()
	{
		GameObject cell = new GameObject("pfbShopScrollItem");
		cell.AddComponent<UIListItemContainer>();
		ScrollItemShopItem item = cell.AddComponent<ScrollItemShopItem>();
		// The cell script sits on the root next to its container. Its sprites and its tap button
		// are direct children, and the tap button has no target.
		item.sprInactive = Sprite(cell, "sprInactive").gameObject;
		item.sprActive = Sprite(cell, "sprActive").gameObject;
		item.sprPadlock = Sprite(cell, "sprPadlock").gameObject;
		item.sprNew = Sprite(cell, "sprNew").gameObject;
		item.txtNew = Text(item.sprNew, "txtNew", "New");
		item.btnTap = Button(cell, "btnShopItem", null, "");
		return EngineLoop.MakePrefab(cell);
	}

	static void AdvertsPanel()
	{
		PanelAdvertsManager adverts;
		UIPanelManager panelManager;
		GameObject panel = Panel("Adverts", out adverts, out panelManager);
		adverts.m_MainPanelObject = panel;
		adverts.m_PanelManager = panelManager;
		adverts.m_TVStatic = Sprite(panel, "sprTVStatic").gameObject;
		adverts.m_ScrollListPanel = Child(panel, "AdvertsListPanel");
		// The list panel starts inactive inside a panel that Build itself deactivates later.
		adverts.m_ScrollListPanel.SetActive(false);
		adverts.m_ScrollList = ScrollList(adverts.m_ScrollListPanel, "AdvertsList");
		GameObject row = new GameObject("pfbAdvertRow");
		row.AddComponent<UIListItemContainer>();
		Sprite(row, "sprBG");
		Sprite(row, "sprIcon");
		Sprite(row, "sprGetBG");
		Sprite(row, "sprPaperclip");
		Text(row, "txtOffer");
		Text(row, "txtOfferInfo");
		Text(row, "txtOfferQuantity");
		Button(row, "btnActivate", null, "");
		// The advert row carries no script of its own, so its children can only be reached by
		// their names.
		adverts.m_pfbEarnCoinsScrollItem = EngineLoop.MakePrefab(row);
		Button(panel, "btnAdvertsBack", adverts, "OnBackButtonPressed", "Back");
	}

	static void StickersPanel()
	{
		PanelExtraManager album;
		UIPanelManager panelManager;
		GameObject panel = Panel("Stickers", out album, out panelManager);
		album.m_MainPanelObject = panel;
		album.m_PanelManager = panelManager;
		album.m_RenderCamera = shopCamera;
		album.m_ScrollList = ScrollList(panel, "StickerList");
		album.m_txtPaperclips = Text(panel, "txtStickersPaperclips");
		album.m_pfbStickerRowScrollItem = StickerRowPrefab();
		Button(panel, "btnStickersInfo", album, "OnInfoButtonPressed", "?");
		Button(panel, "btnStickersBack", album, "OnBackButtonPressed", "Back");
	}

	// One album row: a sticker per stage column, each with its missing and owned art, a tap button
	// and a count badge.
	static GameObject StickerRowPrefab()
	{
		GameObject row = new GameObject("pfbStickerRow");
		row.AddComponent<UIListItemContainer>();
		ScrollItemStickerItem item = row.AddComponent<ScrollItemStickerItem>();
		// All five arrays are indexed alike. For example, column 2 gets sprStickerInactive2,
		// sprStickerActive2 with txtStickerOwned2, btnSticker2, and sprStickerQuantity2 with
		// txtStickerQuantity2.
		const int columns = 5;
		item.btnTap = new UIButton[columns];
		item.sprInactive = new GameObject[columns];
		item.sprActive = new GameObject[columns];
		item.sprQuantity = new GameObject[columns];
		item.txtQuantity = new SpriteText[columns];
		for (int i = 0; i < columns; i++)
		{
			item.sprInactive[i] = Sprite(row, "sprStickerInactive" + i).gameObject;
			item.sprActive[i] = Sprite(row, "sprStickerActive" + i).gameObject;
			Text(item.sprActive[i], "txtStickerOwned" + i, "owned");
			item.btnTap[i] = Button(row, "btnSticker" + i, null, "");
			item.sprQuantity[i] = Sprite(row, "sprStickerQuantity" + i).gameObject;
			item.txtQuantity[i] = Text(item.sprQuantity[i], "txtStickerQuantity" + i);
		}
		return EngineLoop.MakePrefab(row);
	}

	static void ShopDealsPanel()
	{
		PanelShopDealsManager deals;
		UIPanelManager panelManager;
		GameObject panel = Panel("ShopDeals", out deals, out panelManager);
		deals.m_MainPanelObject = panel;
		deals.m_PanelManager = panelManager;
		deals.m_IAPButtons = new GameObject[4];
		for (int i = 0; i < deals.m_IAPButtons.Length; i++)
		{
			// Each button gets its own method by index suffix: btnPaperclips0 calls
			// OnPaperclipsButton0, up to btnPaperclips3 calling OnPaperclipsButton3.
			deals.m_IAPButtons[i] = Button(panel, "btnPaperclips" + i, deals, "OnPaperclipsButton" + i).gameObject;
		}
		Button(panel, "btnShopDealsBack", deals, "OnBackButtonPressed", "Back");
	}

	// The shop keeper behind the counter and the clips his idle picker chooses from.
	static void ShopKeeper()
	{
		GameObject keeper = new GameObject("ShopKeeper");
		Animation animation = keeper.AddComponent<Animation>();
		foreach (string clip in new[] { "MenuSnooze", "MenuSnoozeEnd", "MenuSnoozeStart", "MenuIdle", "MenuGestures", "MenuPaperClip", "MenuScratch", "MenuLookAbout", "ShopHiding", "MenuSteps" })
		{
			// Each clip is two seconds long and is added under its own name as the key.
			animation.AddClip(new AnimationClip(clip, 2f), clip);
		}
		keeper.AddComponent<AudioSource>();
		keeper.AddComponent<ShopKeeperCharacterAnimController>();
		keeper.AddComponent<AnimationAudioShopKeeper>();
		keeper.AddComponent<AnimationAudioShopKeeperPaperClip>();
		keeper.AddComponent<AnimationAudioShopKeeperSleep>();
	}

	// The board behind the counter: the player's paperclips and the four packs' prices.
	static void PriceBoard()
	{
		GameObject board = new GameObject("ShopBoard");
		ShopBoardRenderTexture render = board.AddComponent<ShopBoardRenderTexture>();
		render.m_RenderCam = Child(board, "ShopBoardCamera").AddComponent<Camera>();
		render.m_RenderMat = new Material(Shader.Find("Unlit/Texture"));
		render.m_txtHeader = Text(board, "txtBoardHeader", "Paperclips");
		render.m_txtNumPaperclips = Text(board, "txtBoardPaperclips");
		// The four slots pair index for index with the deals panel's four paperclip buttons.
		render.m_txtPaperclipsPrices = new SpriteText[4];
		render.m_txtPaperclipsQuantities = new SpriteText[4];
		for (int i = 0; i < 4; i++)
		{
			render.m_txtPaperclipsPrices[i] = Text(board, "txtBoardPrice" + i);
			render.m_txtPaperclipsQuantities[i] = Text(board, "txtBoardQuantity" + i);
		}
	}

	static void CollectRewardsPopup()
	{
		GameObject root = new GameObject("PopupCollectRewards");
		GameObject gui = Child(root, "GuiElements");
		// Every popup is laid out the same way: the script on the root, a camera from PopupCamera,
		// and its texts and buttons under "GuiElements".
		PopupCollectRewards popup = root.AddComponent<PopupCollectRewards>();
		popup.renderCamera = CharacterSelectionScene.PopupCamera(root);
		Text(gui, "txtCollectRewardsInfo", "Fill a row or a page of stickers to win outfits and boards.");
		Button(gui, "btnCollectRewardsOK", popup, "OnOKButtonPressed", "OK");
		// This unlabelled button catches taps outside the panel and routes them to
		// OnTapOutsidePanelEvent.
		Button(gui, "btnCollectRewardsOutside", popup, "OnTapOutsidePanelEvent");
	}

	static void RewardPopup()
	{
		GameObject root = new GameObject("PopupReward");
		GameObject gui = Child(root, "GuiElements");
		PopupReward popup = root.AddComponent<PopupReward>();
		popup.renderCamera = CharacterSelectionScene.PopupCamera(root);
		Text(gui, "txtRewardHeader", "You earned");
		popup.txtRewardInfo = Text(gui, "txtRewardInfo");
		Button(gui, "btnRewardCollect", popup, "OnCollectButtonPressed", "Collect");
	}

	static void VideoLimitReachedPopup()
	{
		GameObject root = new GameObject("PopupVideoLimitReached");
		GameObject gui = Child(root, "GuiElements");
		PopupVideoLimitReached popup = root.AddComponent<PopupVideoLimitReached>();
		popup.renderCamera = CharacterSelectionScene.PopupCamera(root);
		Text(gui, "txtVideoLimitInfo", "No more videos today.");
		Button(gui, "btnVideoLimitOK", popup, "OnOKButtonPressed", "OK");
	}

	static void UnlockStickerPopup()
	{
		GameObject root = new GameObject("PopupUnlockSticker");
		GameObject gui = Child(root, "GuiElements");
		PopupUnlockSticker popup = root.AddComponent<PopupUnlockSticker>();
		popup.renderCamera = CharacterSelectionScene.PopupCamera(root);
		// The unlock popup gets a second camera of its own for the snowboard, besides its popup
		// camera.
		popup.snowboardRenderCamera = Child(root, "SnowboardCamera").AddComponent<Camera>();
		GameObject board = new GameObject("pfb3DBoard");
		board.AddComponent<MeshRenderer>();
		Child(board, "BoardMesh").AddComponent<MeshRenderer>();
		popup.pfb3DBoard = EngineLoop.MakePrefab(board);
		popup.matSnowboardUnlocks = new Material(Shader.Find("Diffuse"));
		popup.sprGenericOutfit = Sprite(gui, "sprGenericOutfit").gameObject;
		popup.txtHeader = Text(gui, "txtUnlockStickerHeader");
		popup.txtInfo = Text(gui, "txtUnlockStickerInfo");
		Button(gui, "btnUnlockStickerOK", popup, "OnOKButtonPressed", "OK");
	}

	static UIScrollList ScrollList(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<EMS_UIScrollList>();
	}

	static GameObject Radio(GameObject parent, string name, MonoBehaviour target, string method, string label)
	{
		UIRadioBtn radio = Child(parent, name).AddComponent<EMS_UIRadioBtn>();
		// The group is fixed at 1, so every radio built here is exclusive with the others. The
		// label's name is derived from the button's: "radioOutfits" becomes "txtOutfits".
		radio.radioGroup = 1;
		radio.scriptWithMethodToInvoke = target;
		radio.methodToInvoke = method;
		Text(radio.gameObject, name.Replace("radio", "txt"), label);
		return radio.gameObject;
	}

	static GameObject Child(GameObject parent, string name)
	{
		// All four helpers pass straight through to CharacterSelectionScene, so both scenes build
		// children, texts, sprites and buttons the same way.
		return CharacterSelectionScene.Child(parent, name);
	}

	static SpriteText Text(GameObject parent, string name, string text = "")
	{
		return CharacterSelectionScene.Text(parent, name, text);
	}

	static PackedSprite Sprite(GameObject parent, string name)
	{
		return CharacterSelectionScene.Sprite(parent, name);
	}

	static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method, string label = null)
	{
		return CharacterSelectionScene.Button(parent, name, target, method, label);
	}
}
