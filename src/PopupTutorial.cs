using UnityEngine;

/// <summary>
/// Tutorial hints. Each tutorial trigger the player runs into shows its hint, the child of
/// Container named after the trigger's type, and leaving the trigger hides it. The hint still
/// showing when the tutorial ends goes with it.
/// </summary>
public class PopupTutorial : MonoBehaviour
{
	#region Public Variables

	public static PopupTutorial instance = null;

	#endregion

	#region Private Variables

	private GameObject guiContainer = null;
	private eTutorialType currentType = eTutorialType.NULL;

	#endregion

	#region Unity Overrides

	void Awake()
	{
		instance = this;

		guiContainer = this.transform.FindChild("Container").gameObject;
	}

	void Start()
	{
		OnKillPanel();
	}

	void Update()
	{
		if( currentType != eTutorialType.NULL && GameManager.instance != null && !GameManager.instance.IsTutorialActive )
		{
			OnKillPanel();
		}
	}

	#endregion

	#region Public Functions

	/// <summary>
	/// A run with the tutorial starts with no hint showing.
	/// </summary>
	public void Init()
	{
		OnKillPanel();
	}

	public void Reset()
	{
		OnKillPanel();
	}

	public void OnShowTutorial(eTutorialType type)
	{
		if( type == eTutorialType.NULL )
		{
			return;
		}

		currentType = type;

		// A crash in a section shows its hint on the continue pop-up; the last zone ends the tutorial.
		if( PopupContinue.instance != null )
		{
			PopupContinue.instance.TutorialState = type == eTutorialType.GOOD_LUCK ? PopupContinue.eTutorialState.OFF : (PopupContinue.eTutorialState)type;
		}

		string hintName = type.ToString();
		foreach( Transform hint in guiContainer.transform )
		{
			hint.gameObject.SetActive(hint.name == hintName);
		}
		guiContainer.SetActive(true);
	}

	public void OnKillPanel()
	{
		currentType = eTutorialType.NULL;

		foreach( Transform hint in guiContainer.transform )
		{
			hint.gameObject.SetActive(false);
		}
		guiContainer.SetActive(false);
	}

	#endregion
}
