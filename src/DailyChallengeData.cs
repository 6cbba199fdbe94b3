/*
 * Holds one daily challenge: its type, target count, completion flag and a description key. The
 * parameterless constructor gives a placeholder with type NULL, target 0 and an empty description.
 */
using System;

public sealed class DailyChallengeData
{
	
	public DailyChallengeData()
	{
		Id = eDailyChallengeType.NULL;
		Target = 0;
		Description = String.Empty;
		IsCompleted = false;
	}

	public DailyChallengeData(eDailyChallengeType id, int target, bool isComplete = false)
	{
		Id = id;
		Target = target;
		
		// The enum name becomes a text key; for example, an Id of LEAF_DAILY gives
		// "LEAF_DAILY_DESC".
		Description = Id + "_DESC";
		
		IsCompleted = isComplete;
	}
	
	public eDailyChallengeType Id { get; set; }
	
	public int Target { get; set; }
	
	public string Description { get; set; }
	
	public bool IsCompleted { get; set; }
	
	public void WriteToConsole()
	{
		UnityEngine.Debug.Log("======= DailyChallengeData =======");
		UnityEngine.Debug.Log("Id: " + Id);
		UnityEngine.Debug.Log("Target: " + Target);
		UnityEngine.Debug.Log("Description: " + Description);
		UnityEngine.Debug.Log("IsCompleted: " + IsCompleted);
	}
	
}
