using UnityEngine;

/// <summary>
/// Holds the scoreboard manager prefab and makes the manager when none exists yet.
/// </summary>
public class ScoreboardManagerCreator : MonoBehaviour 
{

	public GameObject pfbScoreboardManager;

	void Awake ()
	{
		// The manager keeps itself across scene loads, so only the first scene's creator makes one.
		if (FindObjectOfType(typeof(ScoreboardManager)) == null)
		{
			Instantiate(pfbScoreboardManager);
		}
	}

}
