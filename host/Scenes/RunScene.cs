using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The run: LoadingScreen, TutorialLoadingScreen and TutorialLoadingScreenTimeTrial all build it. The
// mode is the one picked on the main menu (MainMenu_SelectedGameMode: 0 normal, 1 time trial, 2 free).
// The HUD, pop-ups, fades and sound come from RunSceneHud, the scenery managers from CourseBuilder.
public static class RunScene
{
	// Course pieces are 12 wide (x from -6 to 6) with their floor's top at y 0; they start at their
	// origin and reach Length ahead (+z).
	const float Width = 12f;
	const float Length = 20f;

	public static void Build()
	{
		// The project's fixed timestep (the controller damps its steering for steps over 0.03 s).
		Time.fixedDeltaTime = 1f / 30f;

		eGameMode mode = (eGameMode)PlayerPrefsWrapper.GetInt("MainMenu_SelectedGameMode", 0);

		// The GameManager comes first: its Start works out whether the tutorial runs, which the
		// generator's Start reads.
		BuildGameManager(mode);
		CharacterManager characters = CharacterSelectionScene.BuildCharacterManager(null);
		foreach (CharacterManager.Character character in characters.characters)
		{
			AddRunnerParts(character.pfbGame, character.id);
			CourseBuilder.AddRunnerParts(character.pfbGame);
		}
		BuildBarriers();
		new GameObject("InputController").AddComponent<InputController>();
		BuildCamera();
		new GameObject("DataManager").AddComponent<DataManager>();
		BuildSections(mode);
		new GameObject("PlatformTransitionManager").AddComponent<PlatformTransitionManager>();
		CourseBuilder.AddCourseObjects(BuildGenerator(mode));
		CourseBuilder.BuildScenery();
		RunSceneHud.Build();
	}

	static void BuildGameManager(eGameMode mode)
	{
		GameObject go = new GameObject("GameManager");
		GameManager gameManager = go.AddComponent<GameManager>();
		gameManager.gameMode = mode;
		gameManager.txtMessage01 = Text(go, "txtMessage01", new Vector3(0f, 100f, 0f));
		gameManager.txtMessage02 = Text(go, "txtMessage02", new Vector3(0f, 180f, 0f));

		GameObject countdown = new GameObject("pfbCountdown");
		Animation animation = Animated(countdown, ("Countdown", 4.5f));
		animation.clip = animation["Countdown"].clip;
		countdown.AddComponent<Countdown3D>();
		gameManager.pfbCountdown = EngineLoop.MakePrefab(countdown);
	}

	// The in-game runner (its origin at its feet): the controller with its body, animations and the
	// children it looks up.
	static void AddRunnerParts(GameObject runner, eCharacter id)
	{
		runner.layer = LayerMask.NameToLayer("Player");
		runner.transform.position = Vector3.zero;

		PlayerController_EMS controller = runner.AddComponent<PlayerController_EMS>();
		controller.jumpForce = 6f;
		controller.forwardSpeeds = new DistanceValueList();
		controller.forwardSpeeds.values.Add(new DistanceSpeedValue(0, 20f, 2000, 30f, true));
		controller.forwardSpeeds.values.Add(new DistanceSpeedValue(2000, 30f, 2000, 30f, false));
		controller.clipBoardNormal = AudioClip.Create("BoardNormal", 44100, 1, 44100, false);
		controller.clipBoardTurn = AudioClip.Create("BoardTurn", 44100, 1, 44100, false);
		controller.clipBoardOnWood = AudioClip.Create("BoardOnWood", 44100, 1, 44100, false);

		GameObject bonus = new GameObject("pfbLeafTrickBonus");
		Animated(Child(bonus, "Leaves"), ("Bonus", 1f));
		bonus.AddComponent<LeafTrickJumpBonus>();
		controller.pfbLeafTrickBonus = EngineLoop.MakePrefab(bonus);

		Rigidbody body = runner.GetComponent<Rigidbody>();
		body.mass = 200f;
		CapsuleCollider capsule = runner.GetComponent<CapsuleCollider>();
		capsule.center = new Vector3(0f, 1f, 0f);
		capsule.height = 2f;
		capsule.radius = 0.5f;

		Animated(runner, Clips(controller, 1f));

		Child(runner, "AudioSourceCharacter").AddComponent<AudioSource>();

		GameObject trail = Child(runner, "pfbTrail");
		Animated(trail, ("IdleStraight", 1f), ("LeftToStraight", 0.5f), ("RightToStraight", 0.5f), ("TurnLeft", 0.5f), ("TurnRight", 0.5f), ("IdleLeft", 1f), ("IdleRight", 1f), ("LandLeft", 0.5f), ("LandRight", 0.5f), ("StandFromSlide", 0.5f), ("Jump", 0.5f), ("Landing", 0.5f), ("Slide", 1f), ("StartIdle", 1f));
		GameObject shred = Child(trail, "PaperShred");
		shred.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		shred.AddComponent<ScrollingTexture>().scrollSpeed = 1f;
		Child(trail, "ShredShade").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		Child(trail, "PaperParticles").AddComponent<ParticleSystem>();
		Child(runner, "pfbLandingFX").AddComponent<ParticleSystem>();

		GameObject tyres = Child(runner, "TyreColliders");
		foreach (Vector3 at in new[] { new Vector3(-0.3f, 0.1f, 0.5f), new Vector3(0.3f, 0.1f, 0.5f), new Vector3(-0.3f, 0.1f, -0.5f), new Vector3(0.3f, 0.1f, -0.5f) })
		{
			WheelCollider wheel = Child(tyres, "Tyre").AddComponent<WheelCollider>();
			wheel.transform.localPosition = at;
			wheel.radius = 0.1f;
			wheel.suspensionDistance = 0f;
		}

		if (id == eCharacter.DOG)
		{
			GameObject woof = Child(runner, "pfbWoofSign");
			Animation animation = Animated(woof, ("Woof", 1f));
			animation.clip = animation["Woof"].clip;
			// The sign's art, as the text `show` lists while it is up.
			Text(woof, "txtWoofSign", new Vector3(0f, 2.5f, 0f)).Text = "Woof!";
		}
	}

	// Every clip the controller's inspector names.
	static (string, float)[] Clips(PlayerController_EMS controller, float length)
	{
		List<(string, float)> clips = new List<(string, float)>();
		foreach (FieldInfo field in typeof(PlayerController_EMS).GetFields())
		{
			if (field.FieldType == typeof(string) && field.Name.StartsWith("anim"))
			{
				clips.Add(((string)field.GetValue(controller), length));
			}
		}
		return clips.ToArray();
	}

	// The walls each side of the course; the controller turns them off on bridges.
	static void BuildBarriers()
	{
		GameObject barriers = new GameObject("Barriers");
		for (int side = -1; side <= 1; side += 2)
		{
			GameObject wall = Child(barriers, side < 0 ? "BarrierLeft" : "BarrierRight");
			wall.transform.position = new Vector3(side * (Width * 0.5f + 0.5f), 0f, 0f);
			BoxCollider box = wall.AddComponent<BoxCollider>();
			box.size = new Vector3(1f, 10f, 1000f);
			wall.AddComponent<PlatformBarrier>();
		}
	}

	static void BuildCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0f, 8f, -15f);
		go.AddComponent<Camera>();
		CameraController controller = go.AddComponent<CameraController>();
		controller.objLookAt = new GameObject("CameraLookAt");
		controller.targetCountdownStart = new GameObject("CameraCountdownStart").transform;
		controller.targetCountdownStart.position = new Vector3(0f, 8f, -15f);
		controller.inGamePosition = new Vector3(0f, 3f, -6f);
		controller.inGameLookAt = new Vector3(0f, -1f, 10f);
		controller.shakeDuration = 0.5f;
		controller.shakeIntensity = 2f;
	}

	// One section a stage: five in a normal or free run (the last without end), six in a time trial,
	// whose last ends the trial.
	static void BuildSections(eGameMode mode)
	{
		SectionSelection sections = new GameObject("SectionSelection").AddComponent<SectionSelection>();
		sections.sectionList = new DistanceValueList();
		int[] ends = mode == eGameMode.TIME_TRIAL ? new[] { 300, 1800, 3600, 5600, 7800, 10200 } : new[] { 1000, 2200, 3600, 5200, 7000 };
		int start = 0;
		for (int i = 0; i < ends.Length; i++)
		{
			bool open = mode != eGameMode.TIME_TRIAL && i == ends.Length - 1;
			sections.sectionList.values.Add(new DistanceSpeedValue(start, i, ends[i], i, !open));
			start = ends[i];
		}
	}

	// The base course: plain, leaf and log platforms, trees beside them, the stage transitions and the
	// tutorial's pieces (CourseBuilder adds the rest).
	static InfiniteObjectGenerator BuildGenerator(eGameMode mode)
	{
		InfiniteObjectGenerator generator = new GameObject("InfiniteObjectGenerator").AddComponent<InfiniteObjectGenerator>();
		generator.platforms = new[] { PlainPlatform(), LeafPlatform(), LogPlatform() };
		generator.scenes = new InfiniteObject[] { Tree() };
		generator.collidables = new CollidableObject[0];
		generator.startupObjects = new InfiniteObject[0];
		generator.tutorialObjects = TutorialPlatforms();

		int stages = mode == eGameMode.TIME_TRIAL ? 6 : 4;
		generator.stageTransitions = new InfiniteObject[stages];
		for (int i = 0; i < stages; i++)
		{
			eGameStage stage = mode == eGameMode.TIME_TRIAL && i == stages - 1 ? eGameStage.END : (eGameStage)(i + 1);
			generator.stageTransitions[i] = StageTransition(stage);
			if (mode == eGameMode.TIME_TRIAL)
			{
				Checkpoint(generator.stageTransitions[i].gameObject);
			}
		}
		return generator;
	}

	#region Course pieces

	/// <summary>A course piece: an InfiniteObject whose floor is on the Platform layer.</summary>
	public static InfiniteObject Platform(string name, float length)
	{
		GameObject piece = new GameObject(name);
		InfiniteObject platform = piece.AddComponent<InfiniteObject>();
		platform.length = length;
		GameObject floor = Child(piece, "Floor");
		floor.layer = LayerMask.NameToLayer("Platform");
		BoxCollider box = floor.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, -0.5f, length * 0.5f);
		box.size = new Vector3(Width, 1f, length);
		return platform;
	}

	/// <summary>Occurrence probability over distance: value from startDistance on, none before.</summary>
	public static AppearanceProbability Probability(GameObject prefab, int startDistance, float value)
	{
		return SetProbability(prefab.AddComponent<AppearanceProbability>(), startDistance, value);
	}

	public static AppearanceProbability SetProbability(AppearanceProbability probability, int startDistance, float value)
	{
		probability.occurProbabilities = new DistanceValueList();
		probability.occurProbabilities.values.Add(new DistanceSpeedValue(startDistance, value, startDistance, value, false));
		probability.noOccurProbabilities = new DistanceValueList();
		return probability;
	}

	static InfiniteObject PlainPlatform()
	{
		InfiniteObject platform = Platform("pfbPlatform", Length);
		Probability(platform.gameObject, 0, 1f);
		return Prefab(platform);
	}

	// A line of leaves down the middle: plenty on the first stretch, fewer later.
	static InfiniteObject LeafPlatform()
	{
		InfiniteObject platform = Platform("pfbPlatformLeaves", Length);
		for (int i = 0; i < 5; i++)
		{
			Leaf(platform.gameObject, new Vector3(0f, 1f, 2f + i * 4f));
		}
		AppearanceProbability probability = Probability(platform.gameObject, 200, 0.4f);
		probability.occurProbabilities.values.Insert(0, new DistanceSpeedValue(0, 3f, 200, 3f, true));
		return Prefab(platform);
	}

	static void Leaf(GameObject parent, Vector3 at)
	{
		GameObject leaf = Child(parent, "Leaf");
		leaf.transform.localPosition = at;
		Animation animation = Animated(leaf, ("FlyOffLeft", 0.5f), ("FlyOffRight", 0.5f), ("Still", 1f));
		GameObject trigger = Child(leaf, "LeafTrigger");
		BoxCollider box = trigger.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(1f, 2f, 1f);
		trigger.AddComponent<TriggerLeafOnTree>().parentAnimation = animation;
	}

	// A log across the whole course: jump it or crash.
	static InfiniteObject LogPlatform()
	{
		InfiniteObject platform = Platform("pfbPlatformLog", Length);
		Obstacle(platform.gameObject, "pfbLog", new Vector3(0f, 0.5f, Length * 0.5f), new Vector3(Width, 1f, 1f), eGameOverType.JUMP_OBSTACLE);
		Probability(platform.gameObject, 200, 1f);
		return Prefab(platform);
	}

	static void Obstacle(GameObject parent, string name, Vector3 at, Vector3 size, eGameOverType type)
	{
		GameObject obstacle = Child(parent, name);
		obstacle.layer = LayerMask.NameToLayer("Obstacle");
		obstacle.transform.localPosition = at;
		BoxCollider box = obstacle.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = size;
		obstacle.AddComponent<Rigidbody>().isKinematic = true;
		obstacle.AddComponent<ObstacleObject>().type = type;
	}

	static InfiniteObject Tree()
	{
		GameObject tree = new GameObject("pfbSceneTree");
		SceneObject scene = tree.AddComponent<SceneObject>();
		scene.length = Length;
		SetProbability(scene.GetComponent<AppearanceProbability>(), 0, 1f);
		Child(tree, "Trunk").AddComponent<MeshRenderer>();
		return Prefab(scene);
	}

	// The gate into the next stage (END closes a time trial).
	static InfiniteObject StageTransition(eGameStage stage)
	{
		InfiniteObject platform = Platform("pfbStageTransition" + stage, Length);
		GameObject gate = Child(platform.gameObject, "TriggerTransition");
		gate.transform.localPosition = new Vector3(0f, 1f, Length * 0.5f);
		BoxCollider box = gate.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(Width, 4f, 1f);
		gate.AddComponent<Rigidbody>().isKinematic = true;
		gate.AddComponent<TriggerTransitionManager>().stage = stage;
		return Prefab(platform);
	}

	// A time-trial checkpoint: the other runners cheer the player through it.
	static void Checkpoint(GameObject transition)
	{
		GameObject crowd = Child(transition, "TTCharacterCheckpoint");
		crowd.transform.localPosition = new Vector3(0f, 0f, Length * 0.5f);
		TTCharacterCheckpointManager checkpoint = crowd.AddComponent<TTCharacterCheckpointManager>();
		checkpoint.boy = Child(crowd, "CheckpointBoy");
		checkpoint.girl = Child(crowd, "CheckpointGirl");
		checkpoint.dog = Child(crowd, "CheckpointDog");
		checkpoint.snowman = Child(crowd, "CheckpointSnowman");
		checkpoint.rocket = Child(crowd, "CheckpointRocket");
		checkpoint.pengz = Child(crowd, "CheckpointPengz");
		checkpoint.shopKeeper = Child(crowd, "CheckpointShopKeeper");
		checkpoint.particle01 = Child(crowd, "Confetti01").AddComponent<ParticleSystem>();
		checkpoint.particle02 = Child(crowd, "Confetti02").AddComponent<ParticleSystem>();
	}

	// The tutorial: open course, a section a move (its zone shows the hint, then an obstacle that
	// takes the move: a rock mid-course, a log across, a branch overhead), then the good-luck zone
	// whose end finishes the tutorial.
	static InfiniteObject[] TutorialPlatforms()
	{
		InfiniteObject start = Prefab(Platform("pfbTutorialStart", Length * 3f));
		InfiniteObject move = TutorialSection("Move", eTutorialType.TUTORIAL_MOVE);
		Obstacle(move.gameObject, "pfbRock", new Vector3(0f, 1.5f, Length * 1.5f), new Vector3(2f, 3f, 1f), eGameOverType.PILLAR);
		InfiniteObject jump = TutorialSection("Jump", eTutorialType.TUTORIAL_JUMP);
		Obstacle(jump.gameObject, "pfbLog", new Vector3(0f, 0.5f, Length * 1.5f), new Vector3(Width, 1f, 1f), eGameOverType.JUMP_OBSTACLE);
		InfiniteObject slide = TutorialSection("Slide", eTutorialType.TUTORIAL_SLIDE);
		Obstacle(slide.gameObject, "pfbBranch", new Vector3(0f, 2.5f, Length * 1.5f), new Vector3(Width, 2f, 1f), eGameOverType.DUCK_OBSTACLE);
		InfiniteObject goodLuck = TutorialSection("GoodLuck", eTutorialType.GOOD_LUCK);
		return new[] { start, Prefab(move), Prefab(jump), Prefab(slide), Prefab(goodLuck) };
	}

	static InfiniteObject TutorialSection(string name, eTutorialType type)
	{
		// Room after the obstacle, so a runner that crashes into it comes to rest before the next zone.
		InfiniteObject section = Platform("pfbTutorial" + name, Length * 2.5f);
		GameObject zone = Child(section.gameObject, "TriggerTutorial" + name);
		zone.transform.localPosition = new Vector3(0f, 1f, Length * 0.75f);
		zone.AddComponent<TriggerTutorial>().type = type;
		BoxCollider box = zone.GetComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(Width, 4f, Length * 1.5f);
		zone.GetComponent<Rigidbody>().isKinematic = true;
		return section;
	}

	#endregion

	static T Prefab<T>(T component) where T : Component
	{
		EngineLoop.MakePrefab(component.gameObject);
		return component;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	static SpriteText Text(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = Child(parent, name);
		go.transform.localPosition = localPosition;
		return go.AddComponent<SpriteText>();
	}

	static Animation Animated(GameObject go, params (string name, float length)[] clips)
	{
		Animation animation = go.AddComponent<Animation>();
		foreach (var c in clips)
		{
			animation.AddClip(new AnimationClip(c.name, c.length), c.name);
		}
		animation.playAutomatically = false;
		return animation;
	}
}
