using UnityEngine;

/// <summary>
/// Left-hand HUD for a run: the pause button and its panel (resume, restart, quit to the main
/// menu), the bonus feather icons of the current stage and, in time trial, the distance left to the
/// next checkpoint. A static instance is set in Awake so other scripts can reach it.
/// </summary>
public class GameMenuLeft : MonoBehaviour
{
	public static GameMenuLeft instance = null;

	private GameObject guiContainer = null;
	private GameObject guiContainerPause = null;
	private GameObject btnPause = null;
	private GameObject guiContainerFeathers = null;
	private PackedSprite[] sprFeathers = null;
	private GameObject guiContainerCheckpoint = null;
	private PackedSprite sprCheckpointStage = null;
	private SpriteText txtCheckpointDistance = null;

	private int featherIndex = 0;
	private int checkpointDistance = 0;

	#region Unity Overrides

	private void Awake()
	{
		instance = this;

		guiContainer = ( transform.FindChild("Container") as Transform ).gameObject;
		guiContainerPause = ( transform.FindChild("ContainerPause") as Transform ).gameObject;
		btnPause = ( guiContainer.transform.FindChild("btnPause") as Transform ).gameObject;

		// Feather icons in order, one per feather a stage can drop. Frame 0 is empty, 1 collected
		// and 2 missed.
		guiContainerFeathers = ( guiContainer.transform.FindChild("ContainerFeathers") as Transform ).gameObject;
		sprFeathers = guiContainerFeathers.GetComponentsInChildren<PackedSprite>(true);

		guiContainerCheckpoint = ( guiContainer.transform.FindChild("ContainerCheckpoint") as Transform ).gameObject;
		sprCheckpointStage = ( guiContainerCheckpoint.transform.FindChild("sprCheckpointStage") as Transform ).GetComponent<PackedSprite>();
		txtCheckpointDistance = ( guiContainerCheckpoint.transform.FindChild("txtCheckpointDistance") as Transform ).GetComponent<SpriteText>();
	}

	void Start()
	{
		guiContainerPause.SetActive(false);

		// Feathers drop only in the normal mode, and only time trial has checkpoints.
		bool isNormal = true;
		bool isTimeTrial = false;
		if( GameManager.instance != null )
		{
			isNormal = GameManager.instance.IsGameModeNormal();
			isTimeTrial = GameManager.instance.GameMode == eGameMode.TIME_TRIAL;
		}
		guiContainerFeathers.SetActive(isNormal);
		guiContainerCheckpoint.SetActive(isTimeTrial);

		ResetBonusFeathers();
		txtCheckpointDistance.Text = string.Empty;
	}

	void Update()
	{
		// The distance counts down as the run goes on, and stays at 0 once the checkpoint is passed.
		if( guiContainerCheckpoint.activeInHierarchy && checkpointDistance > 0 && GameManager.instance != null )
		{
			int distanceLeft = checkpointDistance - GameManager.instance.Distance;
			if( distanceLeft < 0 )
			{
				distanceLeft = 0;
			}
			txtCheckpointDistance.Text = distanceLeft.ToString("0000");
		}
	}

	#endregion

	#region Public Functions

	/// <summary>
	/// Pausing is only possible while the run is going: not in the countdown, the fall before the
	/// continue offer or the results. Resuming only ends a pause.
	/// </summary>
	public void OnPause(bool isPaused)
	{
		if( GameManager.instance == null )
		{
			return;
		}

		if( isPaused )
		{
			if( !GameManager.instance.IsGameActive )
			{
				return;
			}

			GameManager.instance.pauseGame(true);

			btnPause.SetActive(false);
			guiContainerPause.SetActive(true);
		}
		else
		{
			if( !GameManager.instance.IsGamePaused )
			{
				return;
			}

			guiContainerPause.SetActive(false);
			btnPause.SetActive(true);

			GameManager.instance.pauseGame(false);
		}

		if( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound("BtnClickSingle");
		}
	}

	public void OnStartGame()
	{
		guiContainer.SetActive(true);
		guiContainerPause.SetActive(false);
		btnPause.SetActive(true);
	}

	public void OnContinueGame()
	{
		btnPause.SetActive(true);
	}

	/// <summary>
	/// The pause button goes while the player falls and the continue offer shows.
	/// </summary>
	public void OnPreGameOver()
	{
		guiContainerPause.SetActive(false);
		btnPause.SetActive(false);
	}

	public void OnGameOver()
	{
		guiContainerPause.SetActive(false);
		guiContainer.SetActive(false);
	}

	public void Reset()
	{
		guiContainerPause.SetActive(false);

		ResetBonusFeathers();

		checkpointDistance = 0;
		txtCheckpointDistance.Text = string.Empty;
	}

	/// <summary>
	/// Each feather of the stage, collected or missed, marks the next icon.
	/// </summary>
	public void OnCollectFeatherOnEvent()
	{
		if( featherIndex < sprFeathers.Length )
		{
			sprFeathers[featherIndex].PlayAnim(1);
			featherIndex++;
		}
	}

	public void OnMissFeatherEvent()
	{
		if( featherIndex < sprFeathers.Length )
		{
			sprFeathers[featherIndex].PlayAnim(2);
			featherIndex++;
		}
	}

	public void ResetBonusFeathers()
	{
		featherIndex = 0;
		foreach( PackedSprite sprFeather in sprFeathers )
		{
			sprFeather.PlayAnim(0);
		}
	}

	/// <summary>
	/// Time trial: the stage now being run and the distance at which its checkpoint lies.
	/// </summary>
	public void OnUpdateStageDistance(int stage, int distance)
	{
		checkpointDistance = distance;
		sprCheckpointStage.PlayAnim(stage);
	}

	#endregion

	#region Private Functions

	private void OnPauseEvent()
	{
		OnPause(true);
	}

	private void OnResumeEvent()
	{
		OnPause(false);
	}

	/// <summary>
	/// Restart and quit leave the pause first, then end the run as a quit: restart starts a new
	/// run at once, quit goes back to the main menu.
	/// </summary>
	private void OnRestartEvent()
	{
		if( !GameManager.instance.IsGamePaused )
		{
			return;
		}

		guiContainerPause.SetActive(false);
		GameManager.instance.pauseGame(false);
		GameManager.instance.GameOver(eGameOverType.QUIT, false, true);

		if( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound("BtnClickDouble");
		}
	}

	private void OnQuitEvent()
	{
		if( !GameManager.instance.IsGamePaused )
		{
			return;
		}

		guiContainerPause.SetActive(false);
		GameManager.instance.pauseGame(false);
		GameManager.instance.GameOver(eGameOverType.QUIT, true, false);

		if( SoundFXManager.instance != null )
		{
			SoundFXManager.instance.PlaySound("BtnClickDouble");
		}
	}

	#endregion
}
