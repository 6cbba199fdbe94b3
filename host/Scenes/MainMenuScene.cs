/*
 * Builds the main menu's object tree in code and hands the result to CameraMgr. Build makes the
 * shared camera and fills the static panels and transitions lists. Every panel method registers
 * through AddPanel, which places the panel by its index, and each sub-panel method also calls
 * MenuPath, which reads the hub saved in menuPanel. CameraManager runs last and copies both lists
 * into arrays, so anything added after it never reaches CameraMgr. Small helpers make a named
 * child and attach one component, and they wire each callback by its method name.
 */
using System.Collections.Generic;
using UnityEngine;

// Scene "MainMenu": the GUI camera with CameraMgr flying between the menu panels, one method per
// panel (each panel stands at its own x, the camera's start position in front of it), the popups
// and the scene's managers. The settings hub flies to its sub-panels along camera paths, and every
// other move fades, so the shared back button always points at the panel being shown.
public static class MainMenuScene
{
	/// <summary>
	/// Made in Build before anything else. MenuPath animates its transform, and CameraManager adds
	/// CameraMgr to it.
	/// </summary>
	static GameObject guiCamera;
	/// <summary>
	/// List order is panel order. AddPanel places each panel at x = index × 100, and CameraMgr's
	/// m_InitialSrcPanel of 0 picks the first one added, which is Home.
	/// </summary>
	static List<MainMenuPanel> panels;
	/// <summary>
	/// Holds only hub-to-sub-panel paths, one for each MenuPath call.
	/// </summary>
	static List<MainMenuPanelTransition> transitions;
	/// <summary>
	/// Set by MenuPanel and read by MenuPath, so MenuPanel must run before any sub-panel that calls
	/// MenuPath.
	/// </summary>
	static GameObject menuPanel;

	public static void Build()
	{
		// Fresh lists on every call, so a second Build numbers its panels from 0 again instead of
		// adding to the old entries.
		panels = new List<MainMenuPanel>();
		transitions = new List<MainMenuPanelTransition>();
		guiCamera = new GameObject("GUICamera");
		guiCamera.AddComponent<Camera>();

		Managers();
		ScoreboardBuilder.AddCreator();
		// Built before the home panel because HomePanel stores it in m_NewsFlashPopup.
		PopupNewsFlash news = NewsFlashPopup();
		// A null parent leaves this popup at the scene's top level.
		BuildPopupDailyChallenge(null);
		RestorePurchasePopup();
		UnlockChallengePopup();

		// Call order fixes each panel's index and x position: Home is 0 at x 0, Menu is 1 at x
		// 100, and so on up to Credits, which is 7 at x 700. Menu must come before Audio and the
		// panels after it, because their MenuPath calls look it up.
		HomePanel(news);
		MenuPanel();
		AudioPanel();
		SocialPanel();
		StatsPanel();
		LeaderboardPanel();
		AchievementsPanel();
		CreditsPanel();

		// Runs last because it copies the panel and transition lists into arrays.
		CameraManager();
	}

	/// <summary>
	/// Each manager gets its own top-level object named after it. The ambient object carries both
	/// an AudioSource and the sound controller.
	/// </summary>
	static void Managers()
	{
		new GameObject("TransitionManager").AddComponent<TransitionManager>();
		new GameObject("SoundFXManager").AddComponent<SoundFXManager>();
		new GameObject("MusicManager").AddComponent<MusicManager>();
		new GameObject("IAPManager").AddComponent<IAPManager>();
		new GameObject("PushNotificationsAndroid").AddComponent<PushNotificationsAndroid>();
		new GameObject("UIManager").AddComponent<UIManager>();
		GameObject ambient = new GameObject("AmbientSound");
		ambient.AddComponent<AudioSource>();
		ambient.AddComponent<MainMenuSoundFXController>();
	}

	// The camera and the buttons it carries: the back button every panel shares and the Google
	// Play achievements button.
	static void CameraManager()
	{
		CameraMgr cameraMgr = guiCamera.AddComponent<CameraMgr>();
		cameraMgr.m_GUICamera = guiCamera;
		cameraMgr.m_InitialSrcPanel = 0;
		cameraMgr.m_PanelList = panels.ToArray();
		cameraMgr.m_PanelTransitionList = transitions.ToArray();
		// Both buttons are children of the camera, so they travel with it from panel to panel.
		cameraMgr.m_GenericBackButtonsCmp = new UIButton[] { Button(guiCamera, "btnBack", null, "OnBackButtonPressed") };
		// This button calls back into CameraMgr itself, while the panel buttons call their own
		// panel's manager.
		cameraMgr.m_GenericGPButtonCmp = Button(guiCamera, "btnGooglePlay", cameraMgr, "OnGPButtonPressed");
	}

	static void HomePanel(PopupNewsFlash news)
	{
		GameObject panel = new GameObject("Home");
		PanelHomeManager home = panel.AddComponent<PanelHomeManager>();
		home.m_NewsFlashPopup = news;
		home.m_btnPlayButton = Button(panel, "btnPlay", home, "OnPlayButtonPressed").gameObject;
		// All three mode buttons call the same OnPlayModeButtonPressed and are told apart by the
		// eGameMode value passed as an int parameter.
		home.m_btnPlayModeNormalButton = ModeButton(panel, "btnPlayModeNormal", home, eGameMode.NORMAL);
		home.m_btnPlayModeChallengeButton = ModeButton(panel, "btnPlayModeChallenge", home, eGameMode.TIME_TRIAL);
		home.m_btnPlayModeFreeButton = ModeButton(panel, "btnPlayModeFree", home, eGameMode.FREE_MODE);
		// The padlock is a child of the challenge mode button, so it sits and moves with that
		// button.
		home.m_sprChallengeModePadlock = Sprite(home.m_btnPlayModeChallengeButton, "sprChallengeModePadlock").gameObject;
		home.m_RemoveAdsButton = Button(panel, "btnRemoveAds", home, "OnRemoveAdsButtonPressed").gameObject;
		Button(panel, "btnShop", home, "OnShopButtonPressed");
		Button(panel, "btnMenu", home, "OnMenuButtonPressed");
		// These toggles cycle through 4 and 3 states, unlike the 2-state settings toggles.
		home.m_toggleDailyChallenge = Toggle(panel, "toggleDailyChallenge", home, "OnDailyChallengeButtonPressed", 4);
		home.m_toggleNewsFlash = Toggle(panel, "toggleNewsFlash", home, "OnNewsButtonPressed", 3);
		home.m_txtHighScore = Text(panel, "txtHighScore");
		home.m_BackdropStandard = Child(panel, "BackdropStandard");
		home.m_BackdropHalloween = Child(panel, "BackdropHalloween");
		// Home is the only panel with neither the shared back button nor the Google Play button.
		AddPanel(panel, home, false, false);
	}

	// The settings hub.
	static void MenuPanel()
	{
		menuPanel = new GameObject("Menu");
		PanelMenuManager menuManager = menuPanel.AddComponent<PanelMenuManager>();
		Button(menuPanel, "btnAudio", menuManager, "OnAudioButtonPressed");
		Button(menuPanel, "btnSocial", menuManager, "OnSocialButtonPressed");
		Button(menuPanel, "btnStats", menuManager, "OnStatsButtonPressed");
		Button(menuPanel, "btnLeaderboards", menuManager, "OnLeaderboardsButtonPressed");
		Button(menuPanel, "btnAchievements", menuManager, "OnAchievementsButtonPressed");
		Button(menuPanel, "btnCredits", menuManager, "OnCreditsButtonPressed");
		AddPanel(menuPanel, menuManager, true, false);
	}

	static void AudioPanel()
	{
		GameObject panel = new GameObject("Audio");
		PanelAudioManager audio = panel.AddComponent<PanelAudioManager>();
		// Each settings toggle is built twice through TogglePair, and both copies call the same
		// handler.
		audio.m_toggleBtnMusic = TogglePair(panel, "toggleMusic", audio, "OnToggleMusic");
		audio.m_toggleBtnSound = TogglePair(panel, "toggleSound", audio, "OnToggleSound");
		audio.m_toggleBtnQuality = TogglePair(panel, "toggleQuality", audio, "OnToggleQuality");
		audio.m_toggleBtnPushNotifications = TogglePair(panel, "togglePushNotifications", audio, "OnTogglePushNotifications");
		audio.m_toggleBtnEveryplay = TogglePair(panel, "toggleEveryplay", audio, "OnToggleEveryplay");
		// This pair is built by hand because its two copies call different handlers, while
		// TogglePair gives both copies one shared handler.
		audio.m_toggleBtnReplayTutorial = new UIStateToggleBtn[]
		{
			Toggle(panel, "toggleReplayTutorial1", audio, "OnToggleReplayTutorial1", 2),
			Toggle(panel, "toggleReplayTutorial2", audio, "OnToggleReplayTutorial2", 2)
		};
		audio.m_txtQuality = Text(panel, "txtQuality");
		audio.m_txtRestorePurchases = Text(panel, "txtRestorePurchases");
		Button(panel, "btnRestorePurchases", audio, "OnRestorePurchases");
		Button(panel, "btnRateUs", audio, "OnButtonPressedRateUs");
		audio.m_btnQuality = Button(panel, "btnQualityDebug", audio, "OnButtonPressedQualityDebug").gameObject;
		// The debug buttons get a SpriteText on the button object itself rather than on a child
		// label.
		audio.m_btnQuality.AddComponent<SpriteText>();
		audio.m_btnPhysics = Button(panel, "btnPhysicsDebug", audio, "OnButtonPressedPhysicsDebug").gameObject;
		audio.m_btnPhysics.AddComponent<SpriteText>();
		AddPanel(panel, audio, true, false);
		// MenuPath must follow AddPanel, because it looks up this panel's camera position in the
		// panels list.
		MenuPath(panel);
	}

	static void SocialPanel()
	{
		GameObject panel = new GameObject("Social");
		PanelSocialManager social = panel.AddComponent<PanelSocialManager>();
		Button(panel, "btnGooglePlus", social, "OnGooglePlusButtonPressed");
		Button(panel, "btnFacebook", social, "OnFacebookButtonPressed");
		Button(panel, "btnTwitter", social, "OnTwitterButtonPressed");
		Button(panel, "btnEveryplay", social, "OnEveryplayButtonPressed");
		AddPanel(panel, social, true, false);
		MenuPath(panel);
	}

	static void StatsPanel()
	{
		GameObject panel = new GameObject("Stats");
		PanelStatsManager stats = panel.AddComponent<PanelStatsManager>();
		stats.m_scrollListStats = ScrollList(panel, "scrollListStats");

		// The row template is a top-level object, not a child of the panel, and it gets all its
		// children before MakePrefab is called on it.
		GameObject row = ListItemPrefab("pfbStatListItem");
		StatListItem item = row.AddComponent<StatListItem>();
		item.m_sprChar = Sprite(row, "sprStat");
		item.m_txtName = Text(row, "txtStatName");
		item.m_txtValue = Text(row, "txtStatValue");
		stats.m_pfbStatsScrollListItem = EngineLoop.MakePrefab(row);
		AddPanel(panel, stats, true, false);
		MenuPath(panel);
	}

	// Its contents come from the leaderboard's builder.
	static void LeaderboardPanel()
	{
		GameObject panel = new GameObject("Leaderboard");
		PanelLeaderboardManager leaderboard = ScoreboardBuilder.BuildLeaderboardPanel(panel);
		AddPanel(panel, leaderboard, true, false);
		MenuPath(panel);
	}

	static void AchievementsPanel()
	{
		GameObject panel = new GameObject("Achievements");
		PanelAchievementsManager achievements = panel.AddComponent<PanelAchievementsManager>();
		achievements.m_scrollListAchievements = ScrollList(panel, "scrollListAchievements");

		GameObject row = ListItemPrefab("pfbAchievementListItem");
		AchievementListItem item = row.AddComponent<AchievementListItem>();
		item.m_sprAchievement = Sprite(row, "sprAchievement");
		item.m_txtTitle = Text(row, "txtAchievementTitle");
		item.m_txtDescription = Text(row, "txtAchievementDescription");
		achievements.m_pfbScrollListItem = EngineLoop.MakePrefab(row);
		// Achievements is the only panel that shows the Google Play button.
		AddPanel(panel, achievements, true, true);
		MenuPath(panel);
	}

	static void CreditsPanel()
	{
		GameObject panel = new GameObject("Credits");
		PanelCreditsManager credits = panel.AddComponent<PanelCreditsManager>();
		credits.m_CreditsScrollList = ScrollList(panel, "scrollListCredits");
		// Three row templates: the empty line has no children, while the small and large lines
		// each carry one text.
		credits.m_pfbCreditsLineEmpty = EngineLoop.MakePrefab(ListItemPrefab("pfbCreditsLineEmpty"));
		GameObject small = ListItemPrefab("pfbCreditsLineSmall");
		Text(small, "txtCreditsSmall");
		credits.m_pfbCreditsLineSmall = EngineLoop.MakePrefab(small);
		GameObject large = ListItemPrefab("pfbCreditsLineLarge");
		Text(large, "txtCreditsLarge");
		credits.m_pfbCreditsLineLarge = EngineLoop.MakePrefab(large);
		AddPanel(panel, credits, true, false);
		MenuPath(panel);
	}

	static PopupNewsFlash NewsFlashPopup()
	{
		GameObject root = new GameObject("PopupNewsFlash");
		GameObject gui = Child(root, "GuiElements");
		PopupNewsFlash popup = root.AddComponent<PopupNewsFlash>();
		// The popup's camera is a child of root, beside GuiElements rather than inside it.
		popup.renderCamera = PopupCamera(root);
		popup.sprBlueRibbon = Sprite(gui, "sprBlueRibbon").gameObject;
		popup.sprGfxHeavy1 = NewsPicture(gui, "sprGfxHeavy1");
		popup.txtGfxHeavyText1 = Text(gui, "txtGfxHeavyText1");
		popup.txtGfxHeavyText2 = Text(gui, "txtGfxHeavyText2");
		popup.txtGfxHeavyText3 = Text(gui, "txtGfxHeavyText3");
		popup.sprGfxLight1 = NewsPicture(gui, "sprGfxLight1");
		popup.txtGfxLightText1 = Text(gui, "txtGfxLightText1");
		popup.txtGfxLightText2 = Text(gui, "txtGfxLightText2");
		popup.txtGfxLightText3 = Text(gui, "txtGfxLightText3");
		popup.sprTextHeavy1 = NewsPicture(gui, "sprTextHeavy1");
		popup.txtTextHeavyText1 = Text(gui, "txtTextHeavyText1");
		popup.txtTextHeavyText2 = Text(gui, "txtTextHeavyText2");
		Button(gui, "btnNewsFlashOK", popup, "OnOKButtonPressed");
		return popup;
	}

	// A sprite whose material shows the news picture.
	static GameObject NewsPicture(GameObject parent, string name)
	{
		PackedSprite sprite = Sprite(parent, name);
		// Each call makes its own Material, so no two news pictures share a material.
		sprite.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprite"));
		return sprite.gameObject;
	}

	// Also built by the run scene's game-over screen.
	public static GameObject BuildPopupDailyChallenge(Transform parent)
	{
		GameObject root = new GameObject("PopupDailyChallenge");
		// Passing false to SetParent keeps the root's local values, so it sits at the parent's
		// origin.
		if (parent != null)
		{
			root.transform.SetParent(parent, false);
		}
		GameObject gui = Child(root, "GuiElements");
		PopupDailyChallenge popup = root.AddComponent<PopupDailyChallenge>();
		popup.renderCamera = PopupCamera(root);
		// Four rows named Challenge1 to Challenge4. For i = 2 the row is "Challenge3", with
		// children such as "sprChallenge3Bg" and "txtChallenge3Count".
		popup.challengeItems = new DailyChallengeItem[4];
		for (int i = 0; i < popup.challengeItems.Length; i++)
		{
			string n = "Challenge" + (i + 1);
			GameObject row = Child(gui, n);
			DailyChallengeItem item = row.AddComponent<DailyChallengeItem>();
			item.sprBg = Sprite(row, "spr" + n + "Bg");
			item.sprChallengeIcon = Sprite(row, "spr" + n + "Icon");
			item.sprTickIcon = Sprite(row, "spr" + n + "Tick");
			item.txtTitle = Text(row, "txt" + n + "Title");
			item.txtDescription = Text(row, "txt" + n + "Description");
			item.txtRule = Text(row, "txt" + n + "Rule");
			item.txtCurCount = Text(row, "txt" + n + "Count");
			popup.challengeItems[i] = item;
		}
		popup.txtTimeLeft = Text(gui, "txtDailyChallengeTimeLeft");
		popup.txtReward = Text(gui, "txtDailyChallengeReward");
		Button(gui, "btnDailyChallengeOK", popup, "OnOKButtonPressed");
		// Returns the root object, not the PopupDailyChallenge component, because the game-over
		// screen keeps the object.
		return root;
	}

	static void RestorePurchasePopup()
	{
		GameObject root = new GameObject("PopupRestorePurchase");
		GameObject gui = Child(root, "GuiElements");
		PopupRestorePurchase popup = root.AddComponent<PopupRestorePurchase>();
		popup.renderCamera = PopupCamera(root);
		popup.sprRestoreSuccess = Sprite(gui, "sprRestoreSuccess");
		// Each message is a child of its sprite, so it moves with that sprite.
		Text(popup.sprRestoreSuccess.gameObject, "txtRestoreSuccess", "Purchases restored");
		popup.sprRestoreFailure = Sprite(gui, "sprRestoreFailure");
		Text(popup.sprRestoreFailure.gameObject, "txtRestoreFailure", "Purchases could not be restored");
		Button(gui, "btnRestorePurchaseOK", popup, "OnOKButtonPressed");
	}

	public static void UnlockChallengePopup()
	{
		GameObject root = new GameObject("PopupUnlockChallenge");
		GameObject gui = Child(root, "GuiElements");
		PopupUnlockChallenge popup = root.AddComponent<PopupUnlockChallenge>();
		popup.renderCamera = PopupCamera(root);
		popup.sprLocked = Sprite(gui, "sprLocked").gameObject;
		popup.sprUnlocked = Sprite(gui, "sprUnlocked").gameObject;
		popup.txtHeader = Text(gui, "txtUnlockChallengeHeader");
		popup.txtInfo = Text(gui, "txtUnlockChallengeInfo");
		Button(gui, "btnUnlockChallengeOK", popup, "OnOKButtonPressed");
	}

	// A panel stands at its own x; the camera shows it from 10 units in front.
	static void AddPanel(GameObject panel, MonoBehaviour manager, bool backButton, bool gpButton)
	{
		// Example: Audio is added when two entries already exist, so it sits at (200, 0, 0) and
		// its camera position at (200, 0, -10).
		panel.transform.position = new Vector3(panels.Count * 100f, 0f, 0f);
		GameObject camPos = new GameObject("CamPos" + panel.name);
		camPos.transform.position = panel.transform.position + new Vector3(0f, 0f, -10f);
		MainMenuPanel entry = new MainMenuPanel();
		entry.Panel = panel;
		entry.StartPosition = camPos;
		// One object serves as both start and mid position; no separate mid point is built.
		entry.MidPosition = camPos;
		entry.PanelManagerCmp = manager;
		entry.bHasBackButton = backButton;
		entry.bHasGPButton = gpButton;
		entry.BackButtonGfxIndex = 0;
		panels.Add(entry);
	}

	// The camera path from the settings hub to a panel added after it.
	static void MenuPath(GameObject panel)
	{
		// Named after the destination panel, for example "CameraPathMenuToAudio".
		GameObject path = new GameObject("CameraPathMenuTo" + panel.name);
		CameraPathBezierAnimator animator = path.AddComponent<CameraPathBezierAnimator>();
		// Not played on start, so the camera stays in place at load until a transition runs this
		// path.
		animator.playOnStart = false;
		animator.pathTime = 1.5f;
		animator.animationObject = guiCamera.transform;
		// A two-point path from the hub's camera position to this panel's. Only this direction is
		// registered.
		animator.points = new Transform[] { CamPos(menuPanel).transform, CamPos(panel).transform };
		MainMenuPanelTransition transition = new MainMenuPanelTransition();
		transition.SrcPanel = menuPanel;
		transition.DstPanel = panel;
		transition.AnimatedCamera = animator;
		transitions.Add(transition);
	}

	static GameObject CamPos(GameObject panel)
	{
		// Matches by object reference and returns the first hit. A panel not yet passed to
		// AddPanel has no entry, so looking it up fails.
		return panels.Find(p => p.Panel == panel).StartPosition;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		// Passing false keeps the new object's local values, so the child starts at its parent's
		// origin.
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static SpriteText Text(GameObject parent, string name, string text = "")
	{
		SpriteText label = Child(parent, name).AddComponent<SpriteText>();
		label.Text = text;
		return label;
	}

	static PackedSprite Sprite(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<PackedSprite>();
	}

	static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method)
	{
		// An EMS_UIButton is added but returned as a UIButton. The handler is named by a string,
		// so the compiler cannot check a misspelt method name.
		UIButton button = Child(parent, name).AddComponent<EMS_UIButton>();
		button.scriptWithMethodToInvoke = target;
		button.methodToInvoke = method;
		return button;
	}

	static GameObject ModeButton(GameObject parent, string name, MonoBehaviour target, eGameMode mode)
	{
		UIButton button = Button(parent, name, target, "OnPlayModeButtonPressed");
		button.invokeWithParameter = true;
		// The enum's int value is passed to the handler as its parameter.
		button.invokationParameter1 = (int)mode;
		return button.gameObject;
	}

	static UIStateToggleBtn Toggle(GameObject parent, string name, MonoBehaviour target, string method, int states)
	{
		UIStateToggleBtn toggle = Child(parent, name).AddComponent<UIStateToggleBtn>();
		toggle.stateCount = states;
		toggle.scriptWithMethodToInvoke = target;
		toggle.methodToInvoke = method;
		return toggle;
	}

	// The two copies of a settings toggle, which UpdateToggles keeps in step.
	static UIStateToggleBtn[] TogglePair(GameObject parent, string name, MonoBehaviour target, string method)
	{
		// The copies are named name + "1" and name + "2", for example "toggleMusic1" and
		// "toggleMusic2", and both have 2 states.
		return new UIStateToggleBtn[] { Toggle(parent, name + "1", target, method, 2), Toggle(parent, name + "2", target, method, 2) };
	}

	static UIScrollList ScrollList(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<EMS_UIScrollList>();
	}

	// A list row, made a prefab once its children are added.
	static GameObject ListItemPrefab(string name)
	{
		GameObject row = new GameObject(name);
		// The row stays unparented; callers add its children and then pass it to MakePrefab.
		row.AddComponent<UIListItemContainer>();
		return row;
	}

	static Camera PopupCamera(GameObject popup)
	{
		GameObject cam = Child(popup, popup.name + "Camera");
		// Deactivated before the Camera is added, so the popup camera does not render until
		// something activates it.
		cam.SetActive(false);
		return cam.AddComponent<Camera>();
	}
}
