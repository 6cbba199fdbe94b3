/*
 * Plays this object's AudioSource at random intervals of m_MinTimer to m_MaxTimer seconds while
 * sound is on.
 */
using UnityEngine;

public class MainMenuSoundFXController : MonoBehaviour
{
	public float m_MinTimer = 4.5f;
	public float m_MaxTimer = 8.0f;
	
	private float m_Timer;
	
	// Use this for initialization
	void Start ()
	{
		m_Timer = Random.Range(m_MinTimer, m_MaxTimer);
	}
	
	public void Update ()
	{
		m_Timer -= Time.deltaTime;
		if (m_Timer < 0)
		{
		    if(PlayerManager.SoundOn)
			{
				GetComponent<AudioSource>().Play();
			}
			// The next interval is drawn even when sound is off, so the timing keeps running
			// silently.
			m_Timer = Random.Range(m_MinTimer, m_MaxTimer);
		}
	}
}
