/*
 * Counts frames and unscaled time, and every half second writes the rounded rate to the assigned
 * text (30 frames in 0.5 s shows "60 FPS") before restarting.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	private const float UPDATE_INTERVAL = 0.5f;

	private SpriteText m_txtFPS;
	private float m_Elapsed;
	private int m_Frames;

	public void SetText(SpriteText txt)
	{
		m_txtFPS = txt;
	}

	void Update()
	{
		m_Elapsed += Time.unscaledDeltaTime;
		m_Frames++;
		if (m_Elapsed >= UPDATE_INTERVAL)
		{
			if (m_txtFPS != null)
			{
				m_txtFPS.Text = Mathf.RoundToInt(m_Frames / m_Elapsed) + " FPS";
			}
			m_Elapsed = 0.0f;
			m_Frames = 0;
		}
	}
}
