/*
 * Creates in code the object trees the leaderboard scripts expect and fills those scripts' fields
 * with the pieces. Every node is a new GameObject parented by Child, and the small helpers each
 * add one component to such a child and set its text or its invoke target. Row templates are first
 * assembled as live objects and then passed through EngineLoop.MakePrefab before any script
 * receives them. BuildGameOverTabs only works after the popup's "Container" tree already exists.
 */
using UnityEngine;

// The leaderboard's part of the scenes: the scoreboard manager's creator, the main menu's
// Leaderboard panel and the contents of the game-over screen's Friends, Global and Connect tabs
// (the Share tab holds nothing the scripts use). The scene builders call these while they build.
public static class ScoreboardBuilder
{
	/// <summary>A ScoreboardManagerCreator with its manager prefab (the manager then outlives the scene).</summary>
	public static void AddCreator()
	{
		// The manager is made a prefab instead of staying a scene object, and the creator only
		// receives it through pfbScoreboardManager.
		GameObject manager = EngineLoop.MakePrefab(new GameObject("ScoreboardManager"));
		manager.AddComponent<ScoreboardManager>();

		ScoreboardManagerCreator creator = new GameObject("ScoreboardManagerCreator").AddComponent<ScoreboardManagerCreator>();
		creator.pfbScoreboardManager = manager;
	}

	/// <summary>Fills the main menu's panel "Leaderboard"; the result is the panel's PanelManagerCmp.</summary>
	public static PanelLeaderboardManager BuildLeaderboardPanel(GameObject panel)
	{
		PanelLeaderboardManager board = panel.AddComponent<PanelLeaderboardManager>();

		// Both radios use group 70, so they form one exclusive pair: selecting Friends clears
		// Global and the other way round.
		board.m_radioBtnFriends = Radio(panel, "btnLeaderboardFriends", board, "OnToggleFriends", 70);
		board.m_radioBtnGlobal = Radio(panel, "btnLeaderboardGlobal", board, "OnToggleGlobal", 70);
		board.m_radioBtnMode = Toggle(panel, "btnLeaderboardMode", board, "OnToggleMode");
		// The mode and connect labels are children of their toggles, so they move with the
		// buttons; both start with empty text.
		board.m_radioBtnModeText = Label(board.m_radioBtnMode.gameObject, "txtLeaderboardMode", "");
		board.m_toggleBtnFacebook = Toggle(panel, "btnLeaderboardConnect", board, "OnToggleFacebook");
		board.m_txtFacebook = Label(board.m_toggleBtnFacebook.gameObject, "txtLeaderboardConnect", "");

		board.m_txtStageNumber = Label(panel, "txtLeaderboardStage", "");
		// For the stage arrows and the stage sprite, the board keeps the GameObjects, not the
		// components.
		board.m_btnPrevStage = Button(panel, "btnLeaderboardPrevStage", board, "OnPrevStageButtonPressed").gameObject;
		board.m_btnNextStage = Button(panel, "btnLeaderboardNextStage", board, "OnNextStageButtonPressed").gameObject;
		board.m_sprCurStage = Sprite(panel, "sprLeaderboardStage").gameObject;

		board.m_scrollListLeaderboard = Child(panel, "LeaderboardList").AddComponent<EMS_UIScrollList>();
		// The two templates differ only in the txtStage label: with withStage false the row has no
		// txtStage child and item.txtStage stays unset.
		board.m_pfbScrollListItem = MainMenuRow("pfbLeaderboardRow", false);
		board.m_pfbScrollListItemWithStage = MainMenuRow("pfbLeaderboardRowWithStage", true);
		return board;
	}

	/// <summary>
	/// The contents of PopupGameOver's Friends, Global and Connect tabs (the popup, its containers,
	/// tab buttons and lists come from the HUD builder), and the list items.
	/// </summary>
	public static void BuildGameOverTabs(PopupGameOver popup)
	{
		// FindChild returns null when no child has that name. "Container", with "ContainerGlobal"
		// and "ContainerConnect" under it, must therefore exist already, or the later .gameObject
		// calls throw.
		Transform container = popup.transform.FindChild("Container");

		GameObject friend = Row("pfbItemPlayerScore");
		// The row script goes on the "Manager" child that Row made, while its sprites and labels
		// hang directly under the row root as siblings of Manager.
		ScrollListItemPlayerScore friendRow = friend.transform.FindChild("Manager").gameObject.AddComponent<ScrollListItemPlayerScore>();
		friendRow.sprCharacter = Sprite(friend, "sprCharacter");
		friendRow.sprContinues = Sprite(friend, "sprContinues");
		friendRow.txtRank = Label(friend, "txtRank", "");
		friendRow.txtName = Label(friend, "txtName", "");
		friendRow.txtStage = Label(friend, "txtStage", "");
		friendRow.txtPoints = Label(friend, "txtPoints", "");
		popup.pfbItemPlayerScore = EngineLoop.MakePrefab(friend);

		GameObject global = Row("pfbItemGlobalScore");
		ScrollListItemGlobalScore globalRow = global.transform.FindChild("Manager").gameObject.AddComponent<ScrollListItemGlobalScore>();
		globalRow.sprCharacter = Sprite(global, "sprCharacter");
		globalRow.sprContinues = Sprite(global, "sprContinues");
		globalRow.txtRank = Label(global, "txtRank", "");
		globalRow.txtName = Label(global, "txtName", "");
		globalRow.txtPoints = Label(global, "txtPoints", "");
		popup.pfbItemGlobalScore = EngineLoop.MakePrefab(global);

		// The stage item is a plain UIListItem holding one label, with no container and no Manager
		// child.
		GameObject stage = new GameObject("pfbItemGlobalStage");
		stage.AddComponent<UIListItem>();
		Label(stage, "txtStageName", "");
		popup.pfbItemGlobalStage = EngineLoop.MakePrefab(stage);

		GameObject containerGlobal = container.FindChild("ContainerGlobal").gameObject;
		// Both arrows call the same OnSelectStageEvent and differ only in invokationParameter1: 0
		// for previous, 1 for next.
		UIButton prev = Button(containerGlobal, "btnStagePrev", popup, "OnSelectStageEvent");
		prev.invokeWithParameter = true;
		prev.invokationParameter1 = 0;
		UIButton next = Button(containerGlobal, "btnStageNext", popup, "OnSelectStageEvent");
		next.invokeWithParameter = true;
		next.invokationParameter1 = 1;

		Button(container.FindChild("ContainerConnect").gameObject, "btnConnect", popup, "OnConnectToLeaderboard");
	}

	// A main-menu leaderboard row: the list item, its "Manager" and the texts it fills.
	static GameObject MainMenuRow(string name, bool withStage)
	{
		GameObject row = Row(name);
		ScrollListItemPlayerScoreMainMenu item = row.transform.FindChild("Manager").gameObject.AddComponent<ScrollListItemPlayerScoreMainMenu>();
		item.sprCharacter = Sprite(row, "sprCharacter");
		item.sprContinues = Sprite(row, "sprContinues");
		item.txtRank = Label(row, "txtRank", "");
		item.txtName = Label(row, "txtName", "");
		if (withStage)
		{
			item.txtStage = Label(row, "txtStage", "");
		}
		item.txtPoints = Label(row, "txtPoints", "");
		item.txtMetres = Label(row, "txtMetres", "m");
		return EngineLoop.MakePrefab(row);
	}

	/// <summary>
	/// Every row gets a UIListItemContainer on its root and an empty "Manager" child, which the
	/// callers then look up again by name.
	/// </summary>
	static GameObject Row(string name)
	{
		GameObject row = new GameObject(name);
		row.AddComponent<UIListItemContainer>();
		Child(row, "Manager");
		return row;
	}

	/// <summary>
	/// The new object starts at the world origin, and assigning transform.parent keeps its world
	/// position, so its local position ends up at minus the parent's.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static SpriteText Label(GameObject parent, string name, string text)
	{
		SpriteText label = Child(parent, name).AddComponent<SpriteText>();
		label.Text = text;
		return label;
	}

	static PackedSprite Sprite(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<PackedSprite>();
	}

	static UIButton Button(GameObject parent, string name, MonoBehaviour script, string method)
	{
		UIButton button = Child(parent, name).AddComponent<UIButton>();
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}

	static UIRadioBtn Radio(GameObject parent, string name, MonoBehaviour script, string method, int group)
	{
		// The component added is EMS_UIRadioBtn, returned through its UIRadioBtn type.
		UIRadioBtn radio = Child(parent, name).AddComponent<EMS_UIRadioBtn>();
		radio.scriptWithMethodToInvoke = script;
		radio.methodToInvoke = method;
		radio.radioGroup = group;
		return radio;
	}

	static UIStateToggleBtn Toggle(GameObject parent, string name, MonoBehaviour script, string method)
	{
		UIStateToggleBtn toggle = Child(parent, name).AddComponent<UIStateToggleBtn>();
		toggle.scriptWithMethodToInvoke = script;
		toggle.methodToInvoke = method;
		return toggle;
	}
}
