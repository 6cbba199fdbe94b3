/*
 * Holds the current game stage and sends each new stage, with the duration and step count, to
 * every manager singleton that exists. Start waits 0.1 seconds before the first broadcast. Reset
 * sends START again at once. OnTriggerHit logs the stage being left and stores the new one, then
 * either finishes time-trial mode at END or broadcasts the new stage.
 */
using UnityEngine;

public class PlatformTransitionManager : MonoBehaviour
{
	public static PlatformTransitionManager instance = null;
	
	
	public float transitionDuration = 5.0f;
	public int transitionNumSteps = 5;
	
	
	private eGameStage currentStage = eGameStage.NULL;
	
	
	public eGameStage CurrentStageTransition
	{
		get { return currentStage; }
	}
	
	public eGameStage CurrentStageInGame
	{ 
		// The in-game stage is the enum member after the transition stage; START gives START + 1.
		get { return (currentStage + 1); }
	}
	
	
	public void Reset()
	{
		currentStage = eGameStage.START;
		StartStageTransition();
	}
	
	
	public void OnTriggerHit(eGameStage stage)
	{
		// Logged before the assignment, so the event names the stage being left.
		FlurryWrapper.Log("Game", "Event", "LevelReached", currentStage.ToString());
		
		currentStage = stage;
		if (currentStage == eGameStage.END)
		{
			// END skips the transition broadcast, and achievements receive END itself instead of
			// the following stage.
			GameManager.instance.OnTimeTrialModeCompleted();
			
			PlayerManager.UpdateAchievements(currentStage);
		}
		else
		{
			StartStageTransition();
			
			PlayerManager.UpdateAchievements(CurrentStageInGame);
		}
	}
	
	
	private void Awake()
	{
		instance = this;
	}
	
	private void Start()
	{				
		currentStage = eGameStage.START;
		// invoke here until all managers are up and running (i.e. we could have reset before start is called)
		Invoke("StartStageTransition", 0.1f);
	}

	private void StartStageTransition()
	{
		// Every manager is null-checked, so one that is not yet set up is skipped, not faulted.
		if (GameManager.instance != null)
		{
			GameManager.instance.OnStageTransitionEvent(currentStage, transitionDuration);
		}

		if (BackgroundManager.instance != null)
		{
			BackgroundManager.instance.StartStageTransition(currentStage, transitionDuration, transitionNumSteps);
		}
		
		if (LightManager.instance != null)
		{
			LightManager.instance.StartStageTransition(currentStage, transitionDuration, transitionNumSteps);
		}
		
		if (CloudManager.instance != null)
		{
			CloudManager.instance.StartStageTransition(currentStage, transitionDuration);
		}
		
		if (MountainManager.instance != null)
		{
			MountainManager.instance.StartStageTransition(currentStage, transitionDuration);
		}
		
		if (AirBalloonManager.instance != null)
		{
			AirBalloonManager.instance.StartStageTransition(currentStage);
		}
		
		if (WeatherManager.instance != null)
		{
			WeatherManager.instance.StartStageTransition(currentStage, transitionDuration, transitionNumSteps);
		}
	}
}
