/*
 * Drives the game from text commands, one line at a time. Each command feeds made-up input to
 * Input or straight to an EZ GUI control, advances the frame loop with EngineLoop.Step, then
 * prints a line so a script can follow what happened. Start must run first: it installs
 * SceneRegistry.Build as the scene loader, then loads and steps the first scene. Durations are
 * turned into frame counts using EngineLoop.FrameTime.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The host's command loop: tap, key, button, swipe, hold, background, wait, show, quit.
public class Shell
{
	/// <summary>
	/// These are half of 1280 by 720. Swipes start at this point, and holds sit near its left or
	/// right edge at this height.
	/// </summary>
	const float CentreX = 640f;
	const float CentreY = 360f;

	public void Start(string scene)
	{
		// GAME_CONTROLLER=NAME: a game controller of that name is connected from the start.
		string controller = Environment.GetEnvironmentVariable("GAME_CONTROLLER");
		if (!string.IsNullOrEmpty(controller))
		{
			// The controller is set before the load, so the first scene already sees it.
			Input.JoystickNames = new[] { controller };
		}
		EngineLoop.SceneLoader = SceneRegistry.Build;
		EngineLoop.Load(scene);
		// One step lets the loaded scene run a frame before any command arrives.
		EngineLoop.Step();
	}

	/// <summary>Runs one command; false when the host should stop.</summary>
	public bool Run(string line)
	{
		// A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs of
		// it: "  hold  left 1.5" gives hold, left, 1.5.
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		// A missing argument becomes "". Then "wait" or "background" throw in float.Parse, "hold"
		// without a third word throws on words[2], and "key" throws in Enum.Parse.
		string arg = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "quit":
				return false;
			case "wait":
				Wait(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "show":
				Show();
				break;
			case "tap":
				// The rest of the line is joined back together, so control names containing spaces
				// still work.
				Tap(string.Join(" ", words.Skip(1)));
				break;
			case "key":
				// The name is parsed ignoring case, so "space" gives KeyCode.Space. An unknown
				// name throws.
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
				Input.PressKey(key);
				// Press and release each get a frame of their own, so they never fall in the same
				// frame.
				EngineLoop.Step();
				Input.ReleaseKey(key);
				EngineLoop.Step();
				Console.WriteLine("key " + key);
				break;
			case "button":
				// Pressing a button connects a controller named "Controller" if none is connected,
				// and it stays connected afterwards.
				if (Input.JoystickNames.Length == 0)
				{
					Input.JoystickNames = new[] { "Controller" };
				}
				// As the project's input settings name them, the controller's A is also "Slide" and its Y "Jump".
				string[] names = arg == "A" ? new[] { arg, "Slide" } : (arg == "Y" ? new[] { arg, "Jump" } : new[] { arg });
				Array.ForEach(names, Input.PressButton);
				EngineLoop.Step();
				Array.ForEach(names, Input.ReleaseButton);
				EngineLoop.Step();
				Console.WriteLine("button " + arg);
				break;
			case "swipe":
				Swipe(arg);
				break;
			case "hold":
				Hold(arg, float.Parse(words[2], CultureInfo.InvariantCulture));
				break;
			case "background":
				EngineLoop.ApplicationPause(true);
				Wait(float.Parse(arg, CultureInfo.InvariantCulture));
				EngineLoop.ApplicationPause(false);
				Console.WriteLine("background " + arg);
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
		return true;
	}

	public void Wait(float seconds)
	{
		// The count is rounded and at least one. With a FrameTime of 1/60, wait 0.5 runs 30 frames
		// and wait 0 still runs 1.
		int frames = Math.Max(1, (int)Math.Round(seconds / EngineLoop.FrameTime));
		for (int i = 0; i < frames; i++)
		{
			EngineLoop.Step();
		}
	}

	void Touches(params (TouchPhase phase, Vector2 pos)[] frames)
	{
		// Starting last at the first position makes the first frame's deltaPosition zero.
		Vector2 last = frames[0].pos;
		foreach (var f in frames)
		{
			Input.SetTouches(new Touch { fingerId = 0, phase = f.phase, position = f.pos, deltaPosition = f.pos - last, deltaTime = EngineLoop.FrameTime, tapCount = 1 });
			// The mouse position follows the touch, so code reading either one sees the same point
			// in every frame.
			Input.mousePosition = new Vector3(f.pos.x, f.pos.y, 0f);
			last = f.pos;
			EngineLoop.Step();
		}
	}

	public void Swipe(string direction)
	{
		Vector2 from = new Vector2(CentreX, CentreY);
		Vector2 step;
		switch (direction)
		{
			case "up": step = new Vector2(0f, 100f); break;
			case "down": step = new Vector2(0f, -100f); break;
			case "left": step = new Vector2(-150f, 0f); break;
			case "right": step = new Vector2(150f, 0f); break;
			// An unknown direction prints the usage and returns before any input is sent.
			default: Console.WriteLine("swipe up|down|left|right"); return;
		}
		Input.PressMouse(0, true);
		// Each step is 100 up or down, or 150 sideways. Two moves take the finger 200 or 300 from
		// the centre over three frames, then a fourth frame ends it.
		Touches((TouchPhase.Began, from), (TouchPhase.Moved, from + step), (TouchPhase.Moved, from + step * 2f));
		Input.PressMouse(0, false);
		Touches((TouchPhase.Ended, from + step * 2f));
		Console.WriteLine("swipe " + direction);
	}

	public void Hold(string side, float seconds)
	{
		// "left" gives x 96 (640 × 0.15) and anything else gives x 1184 (640 × 1.85), both at y
		// 360.
		Vector2 at = new Vector2(side == "left" ? CentreX * 0.15f : CentreX * 1.85f, CentreY);
		int frames = Math.Max(1, (int)Math.Round(seconds / EngineLoop.FrameTime));
		Input.PressMouse(0, true);
		Touches((TouchPhase.Began, at));
		// Each Touches call is one frame, so a hold takes frames + 2 steps counting the began and
		// ended frames.
		for (int i = 0; i < frames; i++)
		{
			Touches((TouchPhase.Stationary, at));
		}
		Input.PressMouse(0, false);
		Touches((TouchPhase.Ended, at));
		Console.WriteLine("hold " + side + " " + seconds.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// What a finger on the control does: the active control of that name takes a tap. NAME may be
	/// PARENT/NAME (a control under an object named PARENT) and may end in #N (the N-th such control,
	/// from 0, in scene order), for the many copies a scroll list makes of one item prefab.
	/// </summary>
	public bool Tap(string name)
	{
		int index = 0;
		// "CharList/btnShopItem#2" gives index 2, parent "CharList" and own "btnShopItem". Without
		// a '/', slash is -1 and own is the whole path. Text after '#' that is not a number makes
		// int.Parse throw.
		int hash = name.LastIndexOf('#');
		if (hash >= 0)
		{
			index = int.Parse(name.Substring(hash + 1));
		}
		string path = hash >= 0 ? name.Substring(0, hash) : name;
		int slash = path.LastIndexOf('/');
		string parent = slash >= 0 ? path.Substring(0, slash) : null;
		string own = path.Substring(slash + 1);
		// Matches are counted in the order FindObjectsOfType returns them. An index past the last
		// match leaves control null, which ends in the not-found message.
		AutoSpriteControlBase control = UnityEngine.Object.FindObjectsOfType<AutoSpriteControlBase>()
			.Where(c => c.name == own && (parent == null || HasAncestor(c.transform, parent))).Skip(index).FirstOrDefault();
		if (control == null)
		{
			Console.WriteLine("tap " + name + ": no active control of that name");
			return false;
		}
		POINTER_INFO ptr = new POINTER_INFO();
		// The tap goes straight to the control's OnInput with a new pointer whose event is TAP,
		// with no touch or position involved. The following Step lets the response run.
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		control.OnInput(ref ptr);
		Console.WriteLine("tap " + name);
		EngineLoop.Step();
		return true;
	}

	static bool HasAncestor(Transform t, string name)
	{
		// The walk starts at the parent, so the control's own name never counts as PARENT, while
		// an ancestor at any depth does.
		for (Transform p = t.parent; p != null; p = p.parent)
		{
			if (p.name == name)
			{
				return true;
			}
		}
		return false;
	}

	public void Show()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		// Prints each found text's name and current text, then each state toggle's state number,
		// under the loaded scene's name.
		foreach (SpriteText text in UnityEngine.Object.FindObjectsOfType<SpriteText>())
		{
			Console.WriteLine("  " + text.name + ": " + text.Text);
		}
		foreach (UIStateToggleBtn toggle in UnityEngine.Object.FindObjectsOfType<UIStateToggleBtn>())
		{
			Console.WriteLine("  " + toggle.name + ": state " + toggle.StateNum);
		}
	}
}
