/*
 * Builds the run scene's HUD tree under one orthographic UI camera, then adds its managers as
 * top-level objects. Each Build method makes a root under that camera, fills it with positioned
 * children through the Child, Text, Sprite, Button and Tab helpers, and attaches the component
 * that drives it, storing many of the children in that component's fields. Two popups come from
 * MainMenuScene: the unlock challenge popup, placed at the scene's top level, and the daily
 * challenge popup, which the game-over popup keeps. Buttons reach their handlers by method name.
 */
using UnityEngine;

// The HUD's part of the run scene: the left, middle and right in-game menus, the continue, game-over
// and tutorial pop-ups, the screen fades, sound, music, the store and the effects pool. The run
// builder calls Build().
public static class RunSceneHud
{
	public static void Build()
	{
		GameObject uiCamera = new GameObject("UICamera");
		Camera camera = uiCamera.AddComponent<Camera>();
		camera.orthographic = true;

		BuildMenuLeft(uiCamera);
		BuildMenuMid(uiCamera);
		BuildMenuRight(uiCamera);
		BuildPopupContinue(uiCamera);
		BuildPopupGameOver(uiCamera);
		BuildPopupTutorial(uiCamera);
		// Built at the scene's top level rather than under the UI camera, because that builder
		// takes no parent.
		MainMenuScene.UnlockChallengePopup();

		// Unlike the main menu, this scene adds an AudioManager and the CFX_SpawnSystem, and it
		// has no push notifications object.
		new GameObject("TransitionManager").AddComponent<TransitionManager>();
		new GameObject("SoundFXManager").AddComponent<SoundFXManager>();
		new GameObject("MusicManager").AddComponent<MusicManager>();
		new GameObject("AudioManager").AddComponent<AudioManager>();
		new GameObject("IAPManager").AddComponent<IAPManager>();
		new GameObject("UIManager").AddComponent<UIManager>();
		ScoreboardBuilder.AddCreator();
		new GameObject("CFX_SpawnSystem").AddComponent<CFX_SpawnSystem>();
	}

	static void BuildMenuLeft(GameObject parent)
	{
		// EdgeCamera returns its Container, so the menu root hangs inside that container at x
		// -560.
		GameObject root = Child(EdgeCamera(parent, "UIContainerLeft"), "GameMenuLeft", new Vector3(-560f, 0f, 10f));
		GameMenuLeft menu = root.AddComponent<GameMenuLeft>();

		GameObject container = Child(root, "Container");
		Button(container, "btnPause", menu, "OnPauseEvent", new Vector3(0f, 310f, 0f));

		GameObject feathers = Child(container, "ContainerFeathers", new Vector3(0f, 220f, 0f));
		for (int i = 1; i <= 3; i++)
		{
			// Feathers stack downward 60 apart inside a container at y 220: sprFeather01 at y 0,
			// sprFeather02 at -60 and sprFeather03 at -120.
			Sprite(feathers, "sprFeather0" + i, new Vector3(0f, -60f * (i - 1), 0f));
		}

		GameObject checkpoint = Child(container, "ContainerCheckpoint", new Vector3(60f, 220f, 0f));
		Sprite(checkpoint, "sprCheckpointStage");
		Text(checkpoint, "txtCheckpointDistance", "");

		// The +560 offset cancels the root's -560, so the pause box sits at x 0 in the edge
		// container. The z of -5 places it at z 5 there instead of the root's 10.
		GameObject pause = Child(root, "ContainerPause", new Vector3(560f, 0f, -5f));
		Text(pause, "txtPaused", "Paused", new Vector3(0f, 150f, 0f));
		// A label of "Resume" adds a child text named "txtResume", taken from the button name
		// after its "btn" prefix.
		Button(pause, "btnResume", menu, "OnResumeEvent", new Vector3(0f, 50f, 0f), "Resume");
		Button(pause, "btnRestart", menu, "OnRestartEvent", new Vector3(0f, -50f, 0f), "Restart");
		Button(pause, "btnQuit", menu, "OnQuitEvent", new Vector3(0f, -150f, 0f), "Main menu");
	}

	static void BuildMenuMid(GameObject parent)
	{
		GameObject root = Child(parent, "GameMenuMid", new Vector3(0f, 0f, 10f));
		GameObject container = Child(root, "Container");

		PackedSprite banner = Sprite(container, "sprMessageTop", new Vector3(0f, 300f, 0f));
		banner.animations.Add("Bonus");
		banner.animations.Add("Reversed");
		Text(banner.gameObject, "txtMessage", "");
		// The clock group sits 60 below the banner: background centred, icon at x -80 and timer
		// text at x 20.
		Sprite(banner.gameObject, "sprClockBg", new Vector3(0f, -60f, 0f));
		Sprite(banner.gameObject, "sprClockIcon", new Vector3(-80f, -60f, 0f));
		Text(banner.gameObject, "txtGameTimer", "00:00:00", new Vector3(20f, -60f, 0f));

		// Added after its children exist, while the left and right menus add their component
		// first.
		root.AddComponent<GameMenuMid>();
	}

	static void BuildMenuRight(GameObject parent)
	{
		GameObject root = Child(EdgeCamera(parent, "UiContainerRight"), "GameMenuRight", new Vector3(560f, 0f, 10f));
		GameMenuRight menu = root.AddComponent<GameMenuRight>();
		GameObject container = Child(root, "Container");

		GameObject ability = Child(container, "ContainerSpecialAbility", new Vector3(0f, -200f, 0f));
		// The bark button targets the ManagerSpecialAbility on its own container, not
		// GameMenuRight.
		ManagerSpecialAbility abilityManager = ability.AddComponent<ManagerSpecialAbility>();
		Button(ability, "btnBark", abilityManager, "OnBarkEvent");
		Sprite(ability, "sprDoubleJump");
		Sprite(ability, "sprReversed");

		PackedSprite paperclips = Sprite(container, "sprPaperclipsBg", new Vector3(0f, 150f, 0f));
		Text(paperclips.gameObject, "txtPaperclips", "");
		Sprite(container, "sprStickersBg", new Vector3(0f, 50f, 0f));
		Text(container, "txtDistance", "00000", new Vector3(0f, 310f, 0f));

		// Three rows 40 apart at y 0, -40 and -80. The plus and minus buttons for sensitivity and
		// smoothing sit 60 to either side of their row.
		GameObject accel = Child(container, "ContainerAccelerometer", new Vector3(-200f, -100f, 0f));
		menu.txtAccelH = Text(accel, "txtAccelH", "");
		menu.txtAccelSensitivity = Text(accel, "txtAccelSensitivity", "", new Vector3(0f, -40f, 0f));
		menu.txtAccelSmooth = Text(accel, "txtAccelSmooth", "", new Vector3(0f, -80f, 0f));
		menu.accelSensitivityInc = Button(accel, "btnAccelSensitivityInc", menu, "IncAccelSensitivity", new Vector3(60f, -40f, 0f), "+").gameObject;
		menu.accelSensitivityDec = Button(accel, "btnAccelSensitivityDec", menu, "DecAccelSensitivity", new Vector3(-60f, -40f, 0f), "-").gameObject;
		menu.accelSmoothInc = Button(accel, "btnAccelSmoothInc", menu, "IncAccelSmooth", new Vector3(60f, -80f, 0f), "+").gameObject;
		menu.accelSmoothDec = Button(accel, "btnAccelSmoothDec", menu, "DecAccelSmooth", new Vector3(-60f, -80f, 0f), "-").gameObject;

		GameObject normal = Child(container, "ContainerModeNormal", new Vector3(0f, 250f, 0f));
		Text(normal, "txtLeafSnowflakeCounter", "0");
		PackedSprite leaf = Sprite(normal, "sprLeafSnowflake", new Vector3(-80f, 0f, 0f));
		Text(leaf.gameObject, "txtBest", "Best!", new Vector3(0f, -40f, 0f));
		Sprite(normal, "sprFreeLife", new Vector3(-160f, 0f, 0f));

		// The time-trial container takes the same spot as the normal container, (0, 250, 0).
		GameObject timeTrial = Child(container, "ContainerModeTimeTrial", new Vector3(0f, 250f, 0f));
		Sprite(timeTrial, "sprLeafCounterTT");
	}

	static void BuildPopupContinue(GameObject parent)
	{
		GameObject root = Child(parent, "PopupContinue", new Vector3(0f, 0f, 5f));
		PopupContinue popup = root.AddComponent<PopupContinue>();
		GameObject container = Child(root, "Container");

		GameObject normal = Child(container, "ContainerNormal");
		Text(normal, "txtContinueTitle", "Continue?", new Vector3(0f, 150f, 0f));
		popup.sprTimer = Sprite(normal, "sprContinueTimer", new Vector3(0f, 60f, 0f));
		UIButton btnContinue = Button(normal, "btnContinue", popup, "OnContinueGameEvent", new Vector3(0f, -50f, 0f));
		// The cost label is a child of the continue button, so it moves with it.
		popup.txtCost = Text(btnContinue.gameObject, "txtCost", "");

		GameObject move = Child(container, "ContainerMove");
		popup.txtTutorialDescMove = Text(move, "txtTutorialDescMove", "Hold left or right to steer");
		// Only the move description is stored in a popup field; the jump and slide texts are not.
		Text(Child(container, "ContainerJump"), "txtTutorialDescJump", "Swipe up to jump");
		Text(Child(container, "ContainerSlide"), "txtTutorialDescSlide", "Swipe down to slide");

		GameObject paperclips = Child(container, "ContainerPaperclips");
		Text(paperclips, "txtNotEnoughPaperclips", "Not enough paperclips", new Vector3(0f, 50f, 0f));
		Button(paperclips, "btnEndRun", popup, "GoToGameOverPanel", new Vector3(0f, -50f, 0f), "OK");
	}

	static void BuildPopupGameOver(GameObject parent)
	{
		// The character camera is a top-level object outside the UI camera. Its Container sits 4
		// units ahead of it and 1 below.
		GameObject characterCamera = new GameObject("CharacterCamera");
		characterCamera.AddComponent<Camera>();
		Child(characterCamera, "Container", new Vector3(0f, -1f, 4f));

		GameObject root = Child(parent, "PopupGameOver", new Vector3(0f, 0f, 2f));
		PopupGameOver popup = root.AddComponent<PopupGameOver>();
		popup.characterCamera = characterCamera;
		GameObject container = Child(root, "Container");

		GameObject personal = Child(container, "ContainerPersonal");
		popup.txtScoreTitle = Text(personal, "txtScoreTitle", "", new Vector3(0f, 120f, -3f));
		popup.txtScore = Text(personal, "txtScore", "");
		popup.txtScoreBest = Text(personal, "txtScoreBest", "");
		// The best score's tint is (1, 232/255, 122/255), about (1, 0.91, 0.48).
		popup.txtScoreBest.SetColor(new Color(1.0f, 232.0f / 255.0f, 122.0f / 255.0f));
		// Each "m" suffix label is a child of its score text, 40 to the right of it.
		popup.txtScoreMetres = Text(popup.txtScore.gameObject, "txtScoreMetres", "m", new Vector3(40f, 0f, 0f));
		popup.txtScoreBestMetres = Text(popup.txtScoreBest.gameObject, "txtScoreBestMetres", "m", new Vector3(40f, 0f, 0f));
		popup.sprScoreIcon = Sprite(personal, "sprScoreIcon", new Vector3(-120f, 18f, -3f));
		popup.sprScoreBestIcon = Sprite(personal, "sprScoreBestIcon", new Vector3(90f, 18f, -3f));
		// The time-trial icons take the same positions as the normal score icons.
		popup.sprScoreIconTT = Sprite(personal, "sprScoreIconTT", new Vector3(-120f, 18f, -3f));
		popup.sprScoreBestIconTT = Sprite(personal, "sprScoreBestIconTT", new Vector3(90f, 18f, -3f));
		popup.sprHighScoreIcon = Sprite(personal, "sprHighScoreIcon", new Vector3(0f, 80f, -3f));
		popup.paperclipsBg = Sprite(personal, "sprPaperclipsBg", new Vector3(0f, -80f, -3f)).gameObject;
		popup.sprPaperclipIcon = Sprite(popup.paperclipsBg, "sprPaperclipIcon", new Vector3(-80f, 0f, 0f));
		popup.txtPaperclips = Text(popup.paperclipsBg, "txtPaperclips", "");
		popup.txtPaperclipsTotal = Text(personal, "txtPaperclipsTotal", "", new Vector3(0f, -140f, -3f));

		GameObject friends = Child(container, "ContainerFriends");
		// These lists use plain UIScrollList, not the EMS_UIScrollList used in the main menu.
		popup.scrollListFriendScores = Child(friends, "scrollListFriendScores").AddComponent<UIScrollList>();

		GameObject global = Child(container, "ContainerGlobal");
		popup.scrollListGlobalScores = Child(global, "scrollListGlobalScores").AddComponent<UIScrollList>();
		popup.scrollListGlobalStages = Child(global, "scrollListGlobalStages", new Vector3(0f, 150f, 0f)).AddComponent<UIScrollList>();
		popup.sprGlobalStageBg = Sprite(global, "sprGlobalStageBg", new Vector3(0f, 150f, 1f));

		GameObject connect = Child(container, "ContainerConnect");
		popup.txtConnectReward = Text(connect, "txtConnectReward", "");

		Child(container, "ContainerShare");

		// The tabs are spaced 200 apart at y 250: Score at -200, Friends at 0 and Global at 200.
		popup.rBtnPersonal = Tab(container, "btnTabPersonal", popup, "OnShowPersonalTab", new Vector3(-200f, 250f, 0f), "Score");
		popup.rBtnFriends = Tab(container, "btnTabFriends", popup, "OnShowFriendsTab", new Vector3(0f, 250f, 0f), "Friends");
		popup.rBtnGlobal = Tab(container, "btnTabGlobal", popup, "OnShowGlobalTab", new Vector3(200f, 250f, 0f), "Global");
		// Each badge sits at (50, 20, -1) relative to its button.
		popup.sprExclamationFriends = Sprite(popup.rBtnFriends.gameObject, "sprExclamationFriends", new Vector3(50f, 20f, -1f));
		popup.sprExclamationGlobal = Sprite(popup.rBtnGlobal.gameObject, "sprExclamationGlobal", new Vector3(50f, 20f, -1f));

		UIButton share = Button(container, "btnShare", popup, "OnShowSocialPopup", new Vector3(400f, 250f, 0f), "Share");
		popup.sprExclamationShare = Sprite(share.gameObject, "sprExclamationShare", new Vector3(50f, 20f, -1f));
		popup.sprSharePaperclip = Sprite(share.gameObject, "sprSharePaperclip", new Vector3(-50f, 20f, -1f));

		popup.txtErrorMsg = Text(container, "txtErrorMsg", "", new Vector3(0f, -200f, 0f));

		Button(container, "btnRetry", popup, "OnExitPanel", new Vector3(300f, -280f, 0f), "Retry");
		Button(container, "btnMainMenu", popup, "OnGoToMainMenu", new Vector3(-300f, -280f, 0f), "Main menu");
		Button(container, "btnCharacters", popup, "OnGoToCharacterMenu", new Vector3(-150f, -280f, 0f), "Characters");
		UIButton shop = Button(container, "btnShop", popup, "OnGoToShopMenu", new Vector3(0f, -280f, 0f), "Shop");
		popup.sprExclamationSticker = Sprite(shop.gameObject, "sprExclamationSticker", new Vector3(50f, 20f, -1f));
		UIButton challenge = Button(container, "btnDailyChallenge", popup, "OnOpenDailyChallengePopup", new Vector3(150f, -280f, 0f), "Challenges");
		popup.sprExclamationChallenge = Sprite(challenge.gameObject, "sprExclamationChallenge", new Vector3(50f, 20f, -1f));
		popup.btnViewAds = Button(container, "btnViewAds", popup, "OnViewAds", new Vector3(400f, -80f, 0f), "Watch a video");
		Button(container, "btnBuyPaperclips", popup, "OnBuyPaperclips", new Vector3(400f, -160f, 0f), "Buy paperclips");

		// Built under the UI camera, and the popup keeps the root object that is returned.
		popup.pfbPopupDailyChallenge = MainMenuScene.BuildPopupDailyChallenge(parent.transform);
		// Called last, once every popup field above has been set.
		ScoreboardBuilder.BuildGameOverTabs(popup);
	}

	static void BuildPopupTutorial(GameObject parent)
	{
		GameObject root = Child(parent, "PopupTutorial", new Vector3(0f, 0f, 5f));
		GameObject container = Child(root, "Container", new Vector3(0f, 150f, 0f));
		// Each tutorial group is named by its eTutorialType's ToString(), for example
		// "TUTORIAL_MOVE".
		Text(Child(container, eTutorialType.TUTORIAL_MOVE.ToString()), "txtTutorialMove", "Hold left or right to steer round the rock");
		Text(Child(container, eTutorialType.TUTORIAL_JUMP.ToString()), "txtTutorialJump", "Swipe up to jump the log");
		Text(Child(container, eTutorialType.TUTORIAL_SLIDE.ToString()), "txtTutorialSlide", "Swipe down to slide under the branch");
		Text(Child(container, eTutorialType.GOOD_LUCK.ToString()), "txtTutorialGoodLuck", "Good luck!");
		// PopupTutorial is added only after all four groups exist.
		root.AddComponent<PopupTutorial>();
	}

	// A camera for the HUD on one edge of the screen, its controls in a group named "Container".
	static GameObject EdgeCamera(GameObject parent, string name)
	{
		GameObject edge = Child(parent, name);
		edge.AddComponent<Camera>().orthographic = true;
		// Returns the container rather than the camera object, so callers build inside it.
		return Child(edge, "Container");
	}

	static GameObject Child(GameObject parent, string name)
	{
		return Child(parent, name, Vector3.zero);
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		// Setting parent keeps the world position, but localPosition is assigned right after, so
		// the final local offset is always the one given.
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	static SpriteText Text(GameObject parent, string name, string text)
	{
		return Text(parent, name, text, Vector3.zero);
	}

	static SpriteText Text(GameObject parent, string name, string text, Vector3 localPosition)
	{
		SpriteText label = Child(parent, name, localPosition).AddComponent<SpriteText>();
		label.Text = text;
		return label;
	}

	static PackedSprite Sprite(GameObject parent, string name)
	{
		return Sprite(parent, name, Vector3.zero);
	}

	static PackedSprite Sprite(GameObject parent, string name, Vector3 localPosition)
	{
		return Child(parent, name, localPosition).AddComponent<PackedSprite>();
	}

	static UIButton Button(GameObject parent, string name, MonoBehaviour script, string method)
	{
		return Button(parent, name, script, method, Vector3.zero, null);
	}

	static UIButton Button(GameObject parent, string name, MonoBehaviour script, string method, Vector3 localPosition)
	{
		return Button(parent, name, script, method, localPosition, null);
	}

	static UIButton Button(GameObject parent, string name, MonoBehaviour script, string method, Vector3 localPosition, string label)
	{
		UIButton button = Child(parent, name, localPosition).AddComponent<EMS_UIButton>();
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		if (label != null)
		{
			// Substring(3) drops the "btn" prefix, so the name must be at least three characters
			// long.
			Text(button.gameObject, "txt" + name.Substring(3), label);
		}
		return button;
	}

	static EMS_UIRadioBtn Tab(GameObject parent, string name, MonoBehaviour script, string method, Vector3 localPosition, string label)
	{
		EMS_UIRadioBtn button = Child(parent, name, localPosition).AddComponent<EMS_UIRadioBtn>();
		// Every tab joins radio group 1, so the three game-over tabs form one group.
		button.radioGroup = 1;
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		Text(button.gameObject, "txt" + name.Substring(3), label);
		return button;
	}
}
