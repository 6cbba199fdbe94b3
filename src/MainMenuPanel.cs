using UnityEngine;
using System;

/// <summary>
/// One panel of the menu camera: the panel object, where its GUI sits, where the camera stands to
/// show it, its manager and the shared buttons it shows.
/// </summary>
[Serializable]
public class MainMenuPanel
{
	public GameObject Panel;
	public GameObject PageGUIPosition;
	public GameObject StartPosition;
	public GameObject MidPosition;
	public MonoBehaviour PanelManagerCmp;
	public bool bHasBackButton;
	public bool bHasGCButton;
	public bool bHasGPButton;
	public int BackButtonGfxIndex;
}
