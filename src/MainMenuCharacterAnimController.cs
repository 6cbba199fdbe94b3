/*
 * Picks animation clips for a menu character. Each time the current clip's length runs out, Update
 * crossfades to a random clip chosen by the current mode. PlayCustomChangingRoomAnim plays a
 * chosen clip and sets the countdown to its length, so Update waits until that clip ends.
 */
using UnityEngine;

public class MainMenuCharacterAnimController : MonoBehaviour
{
	public enum eCharacterAnimMode
	{
		CharacterSelection,
		ChangingRoom
	};
	
	private eCharacterAnimMode m_CharacterAnimMode;
	
	public AnimationClip[] m_IdleAnims;
	public AnimationClip[] m_IncidentalAnims;
	public AnimationClip[] m_SelectionAnims;
	public AnimationClip[] m_ChangingRoomAnims;
	public AnimationClip[] m_GameOverPanelAnims;
	
	/// <summary>
	/// Seconds left of the current clip; once it drops below zero, a new clip is picked.
	/// </summary>
	private float m_AnimTimer;
	
	// Use this for initialization
	void Start ()
	{
		m_AnimTimer = 0;
	}
	
	public void SetCharacterAnimMode(eCharacterAnimMode CharacterAnimMode)
	{
		m_CharacterAnimMode = CharacterAnimMode;
	}
	
	public void PlayCustomChangingRoomAnim(int Idx)
	{
		// Needs at least four changing-room clips, and Idx must be a valid index into
		// m_ChangingRoomAnims.
		if (m_ChangingRoomAnims.Length >= 4)
		{
			string AnimName = m_ChangingRoomAnims[Idx].name;
			m_AnimTimer = m_ChangingRoomAnims[Idx].length;
			
			GetComponent<Animation>().CrossFade(AnimName, 0.4f);
		}
	}

	// Update is called once per frame
	public void Update ()
	{
		m_AnimTimer -= Time.deltaTime;
		if (m_AnimTimer < 0)
		{
			string AnimName = "";
			switch (m_CharacterAnimMode)
			{
			case eCharacterAnimMode.CharacterSelection:
				{
					// The integer Random.Range excludes its top value, so this gives 0..5: idle 3
					// times in 6, incidental 2 in 6, selection 1 in 6.
					int CharacterAnimType = Random.Range(0, 6);
					switch (CharacterAnimType)
					{
					case 0:
					case 1:
					case 2:
						{
							// Picks 0..Length-1 evenly; with 3 clips, 0..29 divided by 10 gives 0,
							// 1 or 2.
							int Index = Random.Range(0, m_IdleAnims.Length*10)/10;
							AnimName = m_IdleAnims[Index].name;
							m_AnimTimer = m_IdleAnims[Index].length;
						}
						break;
					
					case 3:
					case 4:
						{
							int Index = Random.Range(0, m_IncidentalAnims.Length*10)/10;
							AnimName = m_IncidentalAnims[Index].name;
							m_AnimTimer = m_IncidentalAnims[Index].length;
						}
						break;
					
					case 5:
						{
							int Index = Random.Range(0, m_SelectionAnims.Length*10)/10;
							AnimName = m_SelectionAnims[Index].name;
							m_AnimTimer = m_SelectionAnims[Index].length;
						}
						break;
					}
				}
				break;
			
			case eCharacterAnimMode.ChangingRoom:
				if (m_ChangingRoomAnims.Length >= 4)
				{
					// Clip 0 plays three times in four and clip 3 once in four. Clips 1 and 2 are
					// only reached through PlayCustomChangingRoomAnim.
					int CharacterAnimType = Random.Range(0, 4);
					switch (CharacterAnimType)
					{
					case 0:
					case 1:
					case 2:
						AnimName = m_ChangingRoomAnims[0].name;
						m_AnimTimer = m_ChangingRoomAnims[0].length;
						break;
					
					case 3:
						AnimName = m_ChangingRoomAnims[3].name;
						m_AnimTimer = m_ChangingRoomAnims[3].length;
						break;
					}
				}
				break;
			}
			
			GetComponent<Animation>().CrossFade(AnimName, 0.2f);
		}
	}
}
