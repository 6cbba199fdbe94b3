/*
 * Input test screen: lists the connected joystick names when enabled and, every frame, writes each
 * mapped button's press and release and the Horizontal axis value to SpriteText labels.
 */
using UnityEngine;

public class MFI_Test : MonoBehaviour {
	public SpriteText txtJoystickNames;
	public SpriteText txtA;
	public SpriteText txtB;
	public SpriteText txtX;
	public SpriteText txtY;
	public SpriteText txtDPad4;
	public SpriteText txtDPad5;
	public SpriteText txtDPad6;
	public SpriteText txtDPad7;
	public SpriteText txtDPadHoriz;
	public SpriteText txtPause;
	
	void OnEnable() {
		string[] joystickNames = Input.GetJoystickNames();
		
		// Names are joined with a space after each; an empty name array shows a not-found message
		// instead.
		string s = string.Empty;
		if(joystickNames.Length > 0) {
	        for(int i = 0; i < joystickNames.Length; i++) {
				s += joystickNames[i] + " ";
			}
			txtJoystickNames.Text = s;
		}
		else
			txtJoystickNames.Text = "Joystick not found";
	}

	// Update is called once per frame
	void Update () {
		// Labels change only on the frames a button goes down or up, so each one keeps showing ON
		// or OFF until the next change; Jump shows on the Y label and Slide on the A label.
		if(Input.GetButtonDown("Jump")) {
			txtY.Text = "Y-ON";
		}
		else if(Input.GetButtonUp("Jump")) {
			txtY.Text = "Y-OFF";
		}
		
		if(Input.GetButtonDown("Slide")) {
			txtA.Text = "A-ON";
		}
		else if(Input.GetButtonUp("Slide")) {
			txtA.Text = "A-OFF";
		}
		
		if(Input.GetButtonDown("X")) {
			txtX.Text = "X-ON";
		}
		else if(Input.GetButtonUp("X")) {
			txtX.Text = "X-OFF";
		}
		
		if(Input.GetButtonDown("B")) {
			txtB.Text = "B-ON";
		}
		else if(Input.GetButtonUp("B")) {
			txtB.Text = "B-OFF";
		}
		
		if(Input.GetButtonDown("Up")) {
			txtDPad4.Text = "Up-ON";
		}
		else if(Input.GetButtonUp("Up")) {
			txtDPad4.Text = "Up-OFF";
		}
		
		if(Input.GetButtonDown("Right")) {
			txtDPad5.Text = "Right-ON";
		}
		else if(Input.GetButtonUp("Right")) {
			txtDPad5.Text = "Right-OFF";
		}
		
		if(Input.GetButtonDown("Down")) {
			txtDPad6.Text = "Down-ON";
		}
		else if(Input.GetButtonUp("Down")) {
			txtDPad6.Text = "Down-OFF";
		}
		
		if(Input.GetButtonDown("Left")) {
			txtDPad7.Text = "Left-ON";
		}
		else if(Input.GetButtonUp("Left")) {
			txtDPad7.Text = "Left-OFF";
		}
		
		// Written every frame, so this label follows the current axis value rather than an edge.
		float dpadHorizVal = Input.GetAxis("Horizontal");
		txtDPadHoriz.Text = "DPad - " + dpadHorizVal;
		
		if(Input.GetButtonDown("Pause")) {
			txtPause.Text = "Pause-ON";
		}
		else if(Input.GetButtonUp("Pause")) {
			txtPause.Text = "Pause-OFF";
		}
	}
}
