/*
 * Builds the controller test screen: one root object holding MFI_Test, whose text fields are
 * filled with Label children that show each control's starting text.
 */
using UnityEngine;

// Scene "MFI_Test": the controller test screen, one label per button.
public static class MfiTestScene
{
	public static void Build()
	{
		GameObject root = new GameObject("MFI_Test");
		MFI_Test test = root.AddComponent<MFI_Test>();
		test.txtJoystickNames = Label(root, "txtJoystickNames", "");
		test.txtA = Label(root, "txtA", "A");
		test.txtB = Label(root, "txtB", "B");
		test.txtX = Label(root, "txtX", "X");
		test.txtY = Label(root, "txtY", "Y");
		test.txtDPad4 = Label(root, "txtDPad4", "Up");
		test.txtDPad5 = Label(root, "txtDPad5", "Right");
		test.txtDPad6 = Label(root, "txtDPad6", "Down");
		test.txtDPad7 = Label(root, "txtDPad7", "Left");
		test.txtDPadHoriz = Label(root, "txtDPadHoriz", "DPad");
		test.txtPause = Label(root, "txtPause", "Pause");
	}

	static SpriteText Label(GameObject parent, string name, string text)
	{
		GameObject go = new GameObject(name);
		// Setting parent keeps the world position. The new root sits at the origin, so each
		// label's local position is zero.
		go.transform.parent = parent.transform;
		SpriteText label = go.AddComponent<SpriteText>();
		label.Text = text;
		return label;
	}
}
