/*
 * Builds the runner-selection scene in code: the global managers and the character registry come
 * first, then the two cameras, the three popups and the selection panel. The panel's manager
 * receives every widget, camera and colour through field assignments, and a CameraMgr added last
 * gets that panel as its only entry. Widgets are empty GameObjects nested by Child with UI
 * components added. Buttons route presses through a target script and a method name stored as a
 * string. A button's label child takes the button's name with "btn" turned into "txt".
 */
using System;
using UnityEngine;

// Scene "CharacterSelection": the runner carousel. The seven runners stand 5 units apart from the
// "BoyChar" mark; the selection camera slides along them, the panel shows the runner's name,
// description and Play/Customise or Buy, and CameraMgr fades out to the scene the choice loads.
// The character registry and the pieces the shop scene shares are built here too.
public static class CharacterSelectionScene
{
	/// <summary>
	/// Everything the panel manager and CameraMgr point at is created before CameraMgr is added at
	/// the end. By the time that component appears, its panel entry and camera position object
	/// already exist.
	/// </summary>
	public static void Build()
	{
		Managers();
		// Passing null makes each runner's in-game prefab a skinnable copy built by SkinnedPrefab
		// instead of one supplied by a caller.
		BuildCharacterManager(null);
		new GameObject("BoyChar").transform.position = new Vector3(0f, 0f, 0f);

		GameObject guiCamera = new GameObject("GUICamera");
		Camera gui2D = guiCamera.AddComponent<Camera>();
		gui2D.orthographic = true;
		// An orthographic size is half the visible height in world units, so Screen.height / 2
		// maps one unit to one pixel: a 768-pixel screen gives 384. The float division keeps the
		// half for odd heights, so 769 gives 384.5.
		gui2D.orthographicSize = Screen.height / 2f;
		Camera selectionCamera = new GameObject("CharacterSelectionCamera").AddComponent<Camera>();
		GameObject startPosition = new GameObject("CharacterStartPosition");
		startPosition.transform.position = new Vector3(0f, 1.5f, -6f);

		// Only the news popup is handed to the panel manager; the buy and collect-clips popups are
		// built for their scene objects and their return values are dropped.
		PopupNewsFlash news = NewsFlashPopup();
		BuyItemPopup();
		CollectClipsPopup();

		GameObject panel = new GameObject("CharacterSelection");
		PanelCharacterSelectionManager manager = panel.AddComponent<PanelCharacterSelectionManager>();
		manager.m_MainPanelObject = panel;
		manager.m_GUI2DCamera = gui2D;
		manager.m_CharacterSelectionCamera = selectionCamera;
		manager.m_CharacterStartPosition = startPosition;
		manager.m_PanelManager = panel.AddComponent<UIPanelManager>();
		manager.m_NewsFlashPopup = news;
		// With the label "Play", Button also makes a text child named "txtPlay" holding that word.
		manager.m_btnPlay = Button(panel, "btnPlay", manager, "OnOKButtonPressed", "Play").gameObject;
		// No label is passed, so Button adds no text child here; the buy button's text is the
		// txtBuy child made next and kept in m_txtBuy.
		manager.m_btnBuy = Button(panel, "btnBuy", manager, "OnBuyButtonPressed").gameObject;
		manager.m_txtBuy = Text(manager.m_btnBuy, "txtBuy");
		manager.m_sprDiscount = Sprite(manager.m_btnBuy, "sprDiscount").gameObject;
		manager.m_txtDiscount = Text(manager.m_sprDiscount, "txtDiscount");
		manager.m_btnCustomise = Button(panel, "btnCustomise", manager, "OnCustomiseButtonPressed").gameObject;
		manager.m_txtCustomise = Text(manager.m_btnCustomise, "txtCustomise", "Customise");
		manager.m_btnPrevChar = Button(panel, "btnPrevChar", manager, "OnPrevCharButtonPressed").gameObject;
		manager.m_btnNextChar = Button(panel, "btnNextChar", manager, "OnNextCharButtonPressed").gameObject;
		// The back and get-clips buttons are kept in no field; they only send their presses to the
		// manager's named methods.
		Button(panel, "btnBack", manager, "OnBackButtonPressed", "Back");
		Button(panel, "btnGetClips", manager, "OnGetClipsButtonPressed", "Get paperclips");
		manager.m_sprSpecialAbilityBG = Sprite(panel, "sprSpecialAbilityBG").gameObject;
		manager.m_sprSpecialAbility = Sprite(manager.m_sprSpecialAbilityBG, "sprSpecialAbility");
		manager.m_txtSpecialAbility = Text(manager.m_sprSpecialAbilityBG, "txtSpecialAbility", "Special ability").gameObject;
		manager.m_txtCharacterName = Text(panel, "txtCharacterName");
		manager.m_txtCharacterDescTop = Text(panel, "txtCharacterDescTop");
		manager.m_txtCharacterDescBottom = Text(panel, "txtCharacterDescBottom");
		manager.m_txtNumPaperclips = Text(panel, "txtNumPaperclips");
		manager.m_BackdropStandard = new GameObject("BackdropStandard");
		manager.m_BackdropHalloween = new GameObject("BackdropHalloween");
		manager.m_NormalAmbientColour = new Color(0.6f, 0.6f, 0.7f);
		manager.m_HalloweenAmbientColour = new Color(0.4f, 0.3f, 0.5f);
		manager.m_NormalFogColour = new Color(0.8f, 0.85f, 0.9f);
		manager.m_HalloweenFogColour = new Color(0.3f, 0.2f, 0.3f);

		CameraMgr cameraMgr = guiCamera.AddComponent<CameraMgr>();
		cameraMgr.m_GUICamera = guiCamera;
		// One panel whose camera position is (0, 0, -10); the transition and generic-back-button
		// lists are empty arrays rather than null.
		cameraMgr.m_PanelList = new MainMenuPanel[] { Panel(panel, manager, new Vector3(0f, 0f, -10f)) };
		cameraMgr.m_PanelTransitionList = new MainMenuPanelTransition[0];
		cameraMgr.m_GenericBackButtonsCmp = new UIButton[0];
	}

	/// <summary>
	/// Each call creates one new object per global manager, so calling it twice in a scene leaves
	/// two of each.
	/// </summary>
	public static void Managers()
	{
		new GameObject("TransitionManager").AddComponent<TransitionManager>();
		new GameObject("SoundFXManager").AddComponent<SoundFXManager>();
		new GameObject("MusicManager").AddComponent<MusicManager>();
		new GameObject("IAPManager").AddComponent<IAPManager>();
		new GameObject("UIManager").AddComponent<UIManager>();
	}

	/// <summary>
	/// The runner registry, in eCharacter order (the saved index is read back as an eCharacter).
	/// Each runner has a menu prefab (animations, skin slots); gamePrefab makes its in-game prefab,
	/// else the in-game prefab is a skinnable copy of the menu one.
	/// </summary>
	public static CharacterManager BuildCharacterManager(Func<eCharacter, GameObject> gamePrefab)
	{
		CharacterManager manager = new GameObject("CharacterManager").AddComponent<CharacterManager>();
		// The array length is the integer value of eCharacter.NULL, so every value below NULL gets
		// a slot and NULL itself only counts them: if NULL is 7, ids 0 to 6 fill indices 0 to 6.
		manager.characters = new CharacterManager.Character[(int)eCharacter.NULL];
		for (int i = 0; i < manager.characters.Length; i++)
		{
			eCharacter id = (eCharacter)i;
			CharacterManager.Character character = new CharacterManager.Character();
			character.name = id.ToString();
			character.id = id;
			character.pfbMenu = MenuPrefab(id);
			// Prefab names are pfbMenu or pfbGame followed by the enum name; gamePrefab, when
			// given, is called once per runner in index order.
			character.pfbGame = gamePrefab != null ? gamePrefab(id) : SkinnedPrefab("pfbGame" + id);
			manager.characters[i] = character;
		}
		return manager;
	}

	// The menu runner: MainMenuCharacterAnimController picks among its clips (the changing room
	// needs four), PopupGameOver plays the two high-score loops, CharacterSkinInfo takes the skins.
	static GameObject MenuPrefab(eCharacter id)
	{
		GameObject runner = SkinnedPrefab("pfbMenu" + id);
		Animation animation = runner.AddComponent<Animation>();
		MainMenuCharacterAnimController anims = runner.AddComponent<MainMenuCharacterAnimController>();
		anims.m_IdleAnims = Clips(animation, "MenuIdle01", "MenuIdle02");
		anims.m_IncidentalAnims = Clips(animation, "MenuIncidental01");
		anims.m_SelectionAnims = Clips(animation, "MenuSelected");
		anims.m_ChangingRoomAnims = Clips(animation, "ChangingRoomIdle", "ChangingRoomBoard", "ChangingRoomOutfit", "ChangingRoomLook");
		anims.m_GameOverPanelAnims = Clips(animation, "HighscoreCelebrateLoop", "HighscoreFailLoop");
		return runner;
	}

	// A runner body whose board and outfit renderers CharacterSkinner textures.
	static GameObject SkinnedPrefab(string name)
	{
		GameObject runner = new GameObject(name);
		CharacterSkinInfo skin = runner.AddComponent<CharacterSkinInfo>();
		CharacterSkinInfo.CharacterSkinComponent board = new CharacterSkinInfo.CharacterSkinComponent();
		board.type = eCharacterSkinComponentType.Board;
		board.id = "Board";
		board.renderMesh = Child(runner, "Board").AddComponent<MeshRenderer>();
		// Each body gets its own new material for board and outfit, so a texture set on one
		// runner's board leaves every other runner's unchanged.
		board.renderMesh.sharedMaterial = new Material(Shader.Find("Diffuse"));
		CharacterSkinInfo.CharacterSkinComponent outfit = new CharacterSkinInfo.CharacterSkinComponent();
		outfit.type = eCharacterSkinComponentType.Outfit;
		outfit.id = "Body";
		outfit.skinnedRenderMesh = Child(runner, "Body").AddComponent<SkinnedMeshRenderer>();
		outfit.skinnedRenderMesh.sharedMaterial = new Material(Shader.Find("Diffuse"));
		skin.skinComponents = new CharacterSkinInfo.CharacterSkinComponent[] { board, outfit };
		skin.costumeParts = new CharacterSkinInfo.CharacterCostumePart[0];
		return EngineLoop.MakePrefab(runner);
	}

	/// <summary>
	/// Makes one clip per name and registers it on the Animation under that same name, so it can be
	/// played by name. The clips come back in argument order, which is the order each controller
	/// array holds them.
	/// </summary>
	static AnimationClip[] Clips(Animation animation, params string[] names)
	{
		AnimationClip[] clips = new AnimationClip[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			clips[i] = new AnimationClip(names[i], 2f);
			animation.AddClip(clips[i], names[i]);
		}
		return clips;
	}

	// A CameraMgr panel; the camera shows it from its start position.
	public static MainMenuPanel Panel(GameObject panel, MonoBehaviour manager, Vector3 cameraPosition)
	{
		// The start and mid positions are one object named after the panel, for example
		// CamPosCharacterSelection, so the camera has no distance to cover between them.
		GameObject camPos = new GameObject("CamPos" + panel.name);
		camPos.transform.position = cameraPosition;
		MainMenuPanel entry = new MainMenuPanel();
		entry.Panel = panel;
		entry.StartPosition = camPos;
		entry.MidPosition = camPos;
		entry.PanelManagerCmp = manager;
		return entry;
	}

	public static PopupNewsFlash NewsFlashPopup()
	{
		// Each popup follows one layout: a root holding the popup component, a GuiElements child
		// holding every widget, and an inactive camera child from PopupCamera.
		GameObject root = new GameObject("PopupNewsFlash");
		GameObject gui = Child(root, "GuiElements");
		PopupNewsFlash popup = root.AddComponent<PopupNewsFlash>();
		popup.renderCamera = PopupCamera(root);
		popup.sprBlueRibbon = Sprite(gui, "sprBlueRibbon").gameObject;
		popup.sprGfxHeavy1 = Sprite(gui, "sprGfxHeavy1").gameObject;
		popup.txtGfxHeavyText1 = Text(gui, "txtGfxHeavyText1");
		popup.txtGfxHeavyText2 = Text(gui, "txtGfxHeavyText2");
		popup.txtGfxHeavyText3 = Text(gui, "txtGfxHeavyText3");
		popup.sprGfxLight1 = Sprite(gui, "sprGfxLight1").gameObject;
		popup.txtGfxLightText1 = Text(gui, "txtGfxLightText1");
		popup.txtGfxLightText2 = Text(gui, "txtGfxLightText2");
		popup.txtGfxLightText3 = Text(gui, "txtGfxLightText3");
		popup.sprTextHeavy1 = Sprite(gui, "sprTextHeavy1").gameObject;
		popup.txtTextHeavyText1 = Text(gui, "txtTextHeavyText1");
		popup.txtTextHeavyText2 = Text(gui, "txtTextHeavyText2");
		Button(gui, "btnNewsFlashOK", popup, "OnOKButtonPressed", "OK");
		return popup;
	}

	public static PopupBuyItem BuyItemPopup()
	{
		GameObject root = new GameObject("PopupBuyItem");
		GameObject gui = Child(root, "GuiElements");
		PopupBuyItem popup = root.AddComponent<PopupBuyItem>();
		popup.renderCamera = PopupCamera(root);
		// sprBuy and sprSell receive the GameObjects of two text widgets, the buy and sell
		// questions, not sprites.
		popup.sprBuy = Text(gui, "txtBuyItemQuestion", "Buy this for").gameObject;
		popup.sprSell = Text(gui, "txtSellItemQuestion", "Sell this sticker for").gameObject;
		popup.txtPrice = Text(gui, "txtBuyItemPrice");
		Button(gui, "btnBuyItemConfirm", popup, "OnConfirmButtonPressed", "Yes");
		Button(gui, "btnBuyItemCancel", popup, "OnCancelButtonPressed", "No");
		// This button has no label; it is the popup's tap-outside area, routed to
		// OnTapOutsidePanelEvent.
		Button(gui, "btnBuyItemOutside", popup, "OnTapOutsidePanelEvent");
		return popup;
	}

	public static PopupCollectClips CollectClipsPopup()
	{
		GameObject root = new GameObject("PopupCollectClips");
		GameObject gui = Child(root, "GuiElements");
		PopupCollectClips popup = root.AddComponent<PopupCollectClips>();
		popup.renderCamera = PopupCamera(root);
		Text(gui, "txtCollectClipsInfo", "Earn paperclips on your runs, from stickers and in the shop.");
		Button(gui, "btnCollectClipsOK", popup, "OnOKButtonPressed", "OK");
		Button(gui, "btnCollectClipsOutside", popup, "OnTapOutsidePanelEvent");
		return popup;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		// Passing false keeps the new object's local position, rotation and scale at their
		// defaults, so it starts at its parent's origin whatever the parent's world transform.
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static SpriteText Text(GameObject parent, string name, string text = "")
	{
		SpriteText label = Child(parent, name).AddComponent<SpriteText>();
		label.Text = text;
		return label;
	}

	// A sprite with its own material, so the code can set its texture.
	public static PackedSprite Sprite(GameObject parent, string name)
	{
		PackedSprite sprite = Child(parent, name).AddComponent<PackedSprite>();
		sprite.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Sprite"));
		return sprite;
	}

	public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method, string label = null)
	{
		UIButton button = Child(parent, name).AddComponent<EMS_UIButton>();
		button.scriptWithMethodToInvoke = target;
		button.methodToInvoke = method;
		// Only null skips the label; an empty string still creates a text child with empty text.
		if (label != null)
		{
			// Replace changes every "btn" in the name, so btnBuyItemConfirm gets txtBuyItemConfirm
			// and btnNewsFlashOK gets txtNewsFlashOK.
			Text(button.gameObject, name.Replace("btn", "txt"), label);
		}
		return button;
	}

	public static Camera PopupCamera(GameObject popup)
	{
		GameObject cam = Child(popup, popup.name + "Camera");
		// The object is deactivated before the camera is added, so the popup camera renders
		// nothing until something activates it.
		cam.SetActive(false);
		return cam.AddComponent<Camera>();
	}
}
