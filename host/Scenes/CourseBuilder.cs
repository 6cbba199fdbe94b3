using UnityEngine;

// The course's part of the run scene: the scenery managers, and the objects the generator's prefabs
// hold (pickups, animals, bridges, stage transitions). The run builder calls these.
public static class CourseBuilder
{
	/// <summary>The scenery managers, with their paths and stage data.</summary>
	public static void BuildScenery()
	{
		GameObject root = new GameObject("Scenery");

		TweakCurveShader curve = Child(root, "CurveShader").AddComponent<TweakCurveShader>();
		curve.materials = new[] { CurveMaterial("matPlatform"), CurveMaterial("matScenery") };

		GameObject background = Child(root, "Background");
		BackgroundManager sky = background.AddComponent<BackgroundManager>();
		sky.matSky01 = SkyMaterial("matSky01");
		sky.matSky02 = SkyMaterial("matSky02");
		sky.sky01 = Rendered(background, "Sky01", sky.matSky01, new Vector3(0f, 20f, 300f));
		sky.sky02 = Rendered(background, "Sky02", sky.matSky02, new Vector3(0f, 20f, 301f));
		sky.flare = At(background, "Flare", new Vector3(0f, 40f, 290f));
		sky.clouds = At(background, "Clouds", new Vector3(0f, 10f, 280f));
		sky.mountains = At(background, "Mountains", new Vector3(0f, 0f, 270f));
		sky.texSkys = new Texture2D[7];
		for (int i = 0; i < sky.texSkys.Length; i++)
		{
			sky.texSkys[i] = new Texture2D(4, 4);
			sky.texSkys[i].name = "Sky0" + (i + 1);
		}

		GameObject flare = Child(root, "LightFlare");
		Child(flare, "Flare").AddComponent<Light>();
		flare.AddComponent<LightFlareManager>();

		GameObject lights = Child(root, "Lights");
		LightManager light = lights.AddComponent<LightManager>();
		light.characterLight = At(lights, "CharacterLight", new Vector3(0f, 10f, -5f));
		light.characterLight.gameObject.AddComponent<Light>().intensity = 0.5f;
		light.characterShadow = At(lights, "CharacterShadow", new Vector3(0f, 10f, 0f));
		light.characterMenu = At(lights, "CharacterMenu", new Vector3(0f, 0f, 5f));
		light.targetMenu = At(lights, "TargetMenu", new Vector3(2f, 5f, 0f));
		eGameStage[] lightStages = { eGameStage.START, eGameStage.STAGE_01, eGameStage.STAGE_02, eGameStage.STAGE_03, eGameStage.STAGE_04, eGameStage.STAGE_05 };
		Color[] ambient = { new Color(0.6f, 0.6f, 0.6f, 1f), new Color(0.6f, 0.6f, 0.6f, 1f), new Color(0.7f, 0.6f, 0.5f, 1f), new Color(0.5f, 0.5f, 0.6f, 1f), new Color(0.7f, 0.75f, 0.85f, 1f), new Color(0.4f, 0.4f, 0.5f, 1f) };
		light.stageData = new LightManager.LightManagerStageData[lightStages.Length];
		for (int i = 0; i < lightStages.Length; i++)
		{
			LightManager.LightManagerStageData data = new LightManager.LightManagerStageData();
			data.stage = lightStages[i];
			data.ambientColor = ambient[i];
			data.characterColor = Color.Lerp(Color.white, ambient[i], 0.5f);
			data.lightTarget = At(lights, "LightTarget" + i, new Vector3(-5f + i * 2f, 10f, -5f));
			data.shadowTarget = At(lights, "ShadowTarget" + i, new Vector3(-2f + i, 10f, 0f));
			data.flareTarget = At(lights, "FlareTarget" + i, new Vector3(-20f + i * 8f, 40f, 290f));
			data.flare = new Flare();
			data.flare.name = "Flare" + i;
			light.stageData[i] = data;
		}

		GameObject clouds = Child(root, "Clouds");
		CloudManager cloudManager = clouds.AddComponent<CloudManager>();
		cloudManager.cloudsStage01 = Clouds(clouds, "CloudStage01_", 3);
		cloudManager.cloudsStage03 = Clouds(clouds, "CloudStage03_", 3);
		cloudManager.cloudsStage04 = Clouds(clouds, "CloudStage04_", 3);
		cloudManager.cloudsStage05 = Clouds(clouds, "CloudStage05_", 3);

		GameObject mountains = Child(root, "Mountains");
		MountainManager mountainManager = mountains.AddComponent<MountainManager>();
		mountainManager.mountainPrefabs = new GameObject[3];
		for (int i = 0; i < mountainManager.mountainPrefabs.Length; i++)
		{
			GameObject mountain = EngineLoop.MakePrefab(new GameObject("pfbMountain0" + (i + 1)));
			Animated(mountain, ("FullAnim", 12f), ("Hidden", 0.1f));
			mountain.AddComponent<Mountain>();
			mountainManager.mountainPrefabs[i] = mountain;
		}
		mountainManager.paths = new MountainPath[2];
		for (int i = 0; i < 2; i++)
		{
			float side = i == 0 ? -1f : 1f;
			mountainManager.paths[i] = new MountainPath();
			mountainManager.paths[i].start = At(mountains, "PathStart" + i, new Vector3(side * 60f, -20f, 200f));
			mountainManager.paths[i].mid = At(mountains, "PathMid" + i, new Vector3(side * 50f, 0f, 120f));
			mountainManager.paths[i].end = At(mountains, "PathEnd" + i, new Vector3(side * 40f, -20f, 40f));
		}

		GameObject balloons = Child(root, "AirBalloon");
		AirBalloonManager balloon = balloons.AddComponent<AirBalloonManager>();
		balloon.balloon = Child(balloons, "Balloon").transform;
		balloon.paths = new AirBalloonManager.BalloonPath[2];
		for (int i = 0; i < 2; i++)
		{
			float side = i == 0 ? -1f : 1f;
			balloon.paths[i] = new AirBalloonManager.BalloonPath();
			balloon.paths[i].start = At(balloons, "BalloonStart" + i, new Vector3(side * 40f, 20f, 150f));
			balloon.paths[i].end = At(balloons, "BalloonEnd" + i, new Vector3(-side * 40f, 30f, 150f));
		}

		GameObject weather = Child(root, "Weather");
		WeatherManager weatherManager = weather.AddComponent<WeatherManager>();
		weatherManager.snowHeavy = Child(weather, "SnowHeavy").AddComponent<ParticleSystem>();
		weatherManager.snowLight = Child(weather, "SnowLight").AddComponent<ParticleSystem>();
		weatherManager.windLight = Child(weather, "WindLight").AddComponent<ParticleSystem>();

		GameObject planes = Child(root, "PaperPlanes");
		PaperPlaneManager planeManager = planes.AddComponent<PaperPlaneManager>();
		planeManager.animPlane01 = Animated(Child(planes, "PaperPlane01"), ("Fly", 6f), ("Dummy", 0.1f));
		planeManager.animPlane02 = Animated(Child(planes, "PaperPlane02"), ("Fly", 6f), ("Dummy", 0.1f));
		planeManager.planeTrail01 = Child(planeManager.animPlane01.gameObject, "Trail").AddComponent<MeshRenderer>();
		planeManager.planeTrail02 = Child(planeManager.animPlane02.gameObject, "Trail").AddComponent<MeshRenderer>();

		GameObject birds = Child(root, "HummingBirds");
		Animated(birds, ("FlyAnim", 4f), ("Hidden", 0.1f));
		birds.AddComponent<HummingBirds>();

		GameObject vignette = Child(root, "Vignette");
		vignette.AddComponent<VignetteManager>().vignette = Child(vignette, "VignetteOverlay");

		GameObject forest = Child(root, "ForestSound");
		AudioSource forestAudio = forest.AddComponent<AudioSource>();
		forestAudio.clip = AudioClip.Create("ForestAmbience", 44100, 1, 44100, false);
		forestAudio.volume = 0.6f;
		forest.AddComponent<ForestSoundSwitch>();

		Child(root, "VideoBuild").AddComponent<VideoBuild>();

		GameObject fps = Child(root, "FPSCounterSetup");
		fps.AddComponent<FPSCounterSetup>().m_txtFPS = Child(fps, "txtFPS").AddComponent<SpriteText>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static Transform At(GameObject parent, string name, Vector3 localPosition)
	{
		Transform t = Child(parent, name).transform;
		t.localPosition = localPosition;
		return t;
	}

	static Transform Rendered(GameObject parent, string name, Material material, Vector3 localPosition)
	{
		Transform t = At(parent, name, localPosition);
		t.gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
		return t;
	}

	static Animation Animated(GameObject go, params (string name, float length)[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (var c in clips)
		{
			anim.AddClip(new AnimationClip(c.name, c.length), c.name);
		}
		anim.playAutomatically = false;
		return anim;
	}

	static Material CurveMaterial(string name)
	{
		Material mat = new Material(Shader.Find("Custom/Curved"));
		mat.name = name;
		mat.SetVector("_NearCurve", new Vector4(0f, -100f, 0f, 0f));
		mat.SetVector("_FarCurve", new Vector4(0f, -50f, 0f, 0f));
		mat.SetFloat("_Dist", 100f);
		return mat;
	}

	static Material SkyMaterial(string name)
	{
		Material mat = new Material(Shader.Find("Custom/Sky"));
		mat.name = name;
		mat.SetColor("_Color", Color.white);
		return mat;
	}

	static Cloud[] Clouds(GameObject parent, string prefix, int count)
	{
		Cloud[] clouds = new Cloud[count];
		for (int i = 0; i < count; i++)
		{
			clouds[i] = new Cloud();
			clouds[i].cloud = At(parent, prefix + i, new Vector3(-20f + i * 20f, 15f, 60f + i * 30f));
			Animated(clouds[i].cloud.gameObject, ("Fall", 2f), ("Remove", 1f), ("Hidden", 0.1f));
		}
		return clouds;
	}
}
