using UnityEngine;

/// <summary>
/// Holds the scoreboard manager prefab; its Awake currently does nothing.
/// </summary>
public class ScoreboardManagerCreator : MonoBehaviour 
{

	public GameObject pfbScoreboardManager;

	void Awake ()
	{
				
	}

}
