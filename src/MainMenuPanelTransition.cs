using UnityEngine;
using System;

/// <summary>
/// A camera path flown between two panels, forward from SrcPanel to DstPanel and in reverse the
/// other way.
/// </summary>
[Serializable]
public class MainMenuPanelTransition
{
	public GameObject SrcPanel;
	public GameObject DstPanel;
	public CameraPathBezierAnimator AnimatedCamera;
}
