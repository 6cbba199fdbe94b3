/*
 * At start, adds an FPSCounter to the UICamera object, if found, and gives it m_txtFPS to display.
 */
using UnityEngine;

public class FPSCounterSetup : MonoBehaviour
{
	
	public SpriteText m_txtFPS;
	void Start()
	{
		GameObject camera = GameObject.Find("UICamera");
		if(camera != null)
		{
			FPSCounter fpsCounter = camera.AddComponent<FPSCounter>();
			fpsCounter.SetText(m_txtFPS);
		}
	}
}
