using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EngineTests : Harness
{
	public class Recorder : MonoBehaviour
	{
		public static List<string> log = new List<string>();

		void Awake() { log.Add("Awake"); }
		void OnEnable() { log.Add("OnEnable"); }
		IEnumerator Start()
		{
			log.Add("Start");
			yield return new WaitForSeconds(0.5f);
			log.Add("resumed");
		}
		void Update() { if (!log.Contains("Update")) log.Add("Update"); }
		void OnDisable() { log.Add("OnDisable"); }
		void OnDestroy() { log.Add("OnDestroy"); }
	}

	[Fact]
	public void ScriptsRunInUnitysOrderWithCoroutinesAndInvoke()
	{
		Recorder.log.Clear();
		EngineLoop.BeginBuild();
		GameObject panel = new GameObject("Panel");
		GameObject root = new GameObject("Root");
		root.AddComponent<Recorder>();
		ManagePanelObjects manager = root.AddComponent<ManagePanelObjects>();
		manager.panelObjects = new[] { panel };
		Assert.Empty(Recorder.log);
		EngineLoop.EndBuild();
		Assert.False(panel.activeSelf);
		Assert.Equal(new[] { "Awake", "OnEnable" }, Recorder.log);

		shell.Wait(1f);
		Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "resumed" }, Recorder.log);
		Assert.False(panel.activeSelf);
		shell.Wait(0.6f);
		Assert.True(panel.activeSelf);

		Object.Destroy(root);
		Assert.True(root);
		EngineLoop.Step();
		Assert.False(root);
		Assert.Equal(new[] { "OnDisable", "OnDestroy" }, Recorder.log.GetRange(5, 2));
	}

	[Fact]
	public void CountdownDestroysItselfAfterItsLifetime()
	{
		EngineLoop.BeginBuild();
		GameObject prefab = EngineLoop.MakePrefab(new GameObject("pfbCountdown"));
		prefab.AddComponent<Animation>().clip = new AnimationClip("Countdown", 4.5f);
		prefab.AddComponent<Countdown3D>();
		EngineLoop.EndBuild();

		GameObject countdown = (GameObject)Object.Instantiate(prefab);
		EngineLoop.Step();
		Assert.True(countdown.GetComponent<Animation>().isPlaying);
		shell.Wait(6.8f);
		Assert.True(countdown);
		shell.Wait(0.3f);
		Assert.True(countdown == null);
		Assert.True(prefab);
	}

	[Fact]
	public void TapOnAButtonCallsItsMethodOnTheScript()
	{
		EngineLoop.BeginBuild();
		GameObject popup = new GameObject("PopupVideoLimitReached");
		PopupVideoLimitReached script = popup.AddComponent<PopupVideoLimitReached>();
		GameObject gui = new GameObject("GuiElements");
		gui.transform.parent = popup.transform;
		script.renderCamera = new GameObject("PopupCamera").AddComponent<Camera>();
		UIButton ok = new GameObject("OKButton").AddComponent<UIButton>();
		ok.transform.parent = gui.transform;
		ok.scriptWithMethodToInvoke = script;
		ok.methodToInvoke = "OnOKButtonPressed";
		EngineLoop.EndBuild();

		Assert.False(gui.activeSelf);
		Assert.False(shell.Tap("OKButton"));
		script.Show();
		Assert.True(gui.activeSelf);
		Assert.True(shell.Tap("OKButton"));
		Assert.False(gui.activeSelf);
		Assert.False(script.renderCamera.gameObject.activeSelf);
	}
}
