/*
 * Plays this object's AudioSource at its starting volume only while music is off and sound is on,
 * and mutes it in every other case. The check runs every frame.
 */
using UnityEngine;

public class ForestSoundSwitch : MonoBehaviour {
	
	private AudioSource m_AudioSource = null;
	private float m_OriginalVolume = 0;
	
	// Use this for initialization
	void Start () {
		// Without an AudioSource, Update does nothing.
		m_AudioSource = GetComponent(typeof(AudioSource)) as AudioSource;
		if(m_AudioSource)
		{			
			m_OriginalVolume = m_AudioSource.volume;
		}
		else
		{
			m_OriginalVolume = 0;
		}
	}
	
	// Update is called once per frame
	public void Update () {
		if(m_AudioSource == null)
			return;
		
		if ( !PlayerManager.MusicOn)
		{
			if(PlayerManager.SoundOn == true)
			{
				m_AudioSource.volume = m_OriginalVolume;
			}
			else
			{
				m_AudioSource.volume = 0;
			}
		}
		else
		{
			m_AudioSource.volume = 0;
		}
	}
}
