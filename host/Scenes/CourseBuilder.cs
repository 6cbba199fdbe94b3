/*
 * Builds the course half of the run scene in code. BuildScenery hangs the scenery managers under
 * one Scenery root, together with their paths, light targets and per-stage data. AddCourseObjects
 * builds each course piece once, gives it a first distance and a probability, and makes it a
 * prefab. It then appends the piece to the generator's platform, collidable or scene list and
 * dresses the stage transitions the generator already holds. Pieces are assembled from small
 * helpers: every Box is a trigger, every Animated component registers named clips with autoplay
 * off, and Looped may only name clips already registered.
 */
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
		// Two separate material instances, matPlatform and matScenery, built with the same curve
		// values by CurveMaterial.
		curve.materials = new[] { CurveMaterial("matPlatform"), CurveMaterial("matScenery") };

		GameObject background = Child(root, "Background");
		BackgroundManager sky = background.AddComponent<BackgroundManager>();
		sky.matSky01 = SkyMaterial("matSky01");
		sky.matSky02 = SkyMaterial("matSky02");
		// Depth along z orders the backdrop from far to near: Sky02 at 301 just behind Sky01 at
		// 300, then the flare at 290, clouds at 280 and mountains at 270.
		sky.sky01 = Rendered(background, "Sky01", sky.matSky01, new Vector3(0f, 20f, 300f));
		sky.sky02 = Rendered(background, "Sky02", sky.matSky02, new Vector3(0f, 20f, 301f));
		sky.flare = At(background, "Flare", new Vector3(0f, 40f, 290f));
		sky.clouds = At(background, "Clouds", new Vector3(0f, 10f, 280f));
		sky.mountains = At(background, "Mountains", new Vector3(0f, 0f, 270f));
		// Seven 4×4 textures named by "Sky0" + (i + 1), Sky01 to Sky07; the name keeps two digits
		// only while there are nine or fewer.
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
		// Only the character light gets a Light component; the other light transforms are bare
		// position marks.
		light.characterLight.gameObject.AddComponent<Light>().intensity = 0.5f;
		light.characterShadow = At(lights, "CharacterShadow", new Vector3(0f, 10f, 0f));
		light.characterMenu = At(lights, "CharacterMenu", new Vector3(0f, 0f, 5f));
		light.targetMenu = At(lights, "TargetMenu", new Vector3(2f, 5f, 0f));
		// Stages and ambient colours are paired by index, so both arrays must stay the same
		// length; a shorter colour array makes ambient[i] throw.
		eGameStage[] lightStages = { eGameStage.START, eGameStage.STAGE_01, eGameStage.STAGE_02, eGameStage.STAGE_03, eGameStage.STAGE_04, eGameStage.STAGE_05 };
		Color[] ambient = { new Color(0.6f, 0.6f, 0.6f, 1f), new Color(0.6f, 0.6f, 0.6f, 1f), new Color(0.7f, 0.6f, 0.5f, 1f), new Color(0.5f, 0.5f, 0.6f, 1f), new Color(0.7f, 0.75f, 0.85f, 1f), new Color(0.4f, 0.4f, 0.5f, 1f) };
		light.stageData = new LightManager.LightManagerStageData[lightStages.Length];
		for (int i = 0; i < lightStages.Length; i++)
		{
			LightManager.LightManagerStageData data = new LightManager.LightManagerStageData();
			data.stage = lightStages[i];
			data.ambientColor = ambient[i];
			// The character colour lies halfway between white and the stage's ambient colour:
			// ambient (0.6, 0.6, 0.6) gives (0.8, 0.8, 0.8), and alpha stays 1.
			data.characterColor = Color.Lerp(Color.white, ambient[i], 0.5f);
			// Targets step per stage: light targets run x = -5, -3 … 5, shadow targets -2 to 3,
			// and flare targets -20, -12 … 20 at the flare's depth of 290.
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
			// side is -1 for path 0 and +1 for path 1, mirroring the paths. Path 0 goes from (-60,
			// -20, 200) up to (-50, 0, 120) and down to (-40, -20, 40).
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
			// The end mirrors the start's x and sits 10 higher, so each balloon crosses the
			// course: path 0 runs from (-40, 20, 150) to (40, 30, 150).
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
		// AudioClip.Create with 44100 samples at 44100 Hz in one channel makes a one-second mono
		// clip.
		forestAudio.clip = AudioClip.Create("ForestAmbience", 44100, 1, 44100, false);
		forestAudio.volume = 0.6f;
		forest.AddComponent<ForestSoundSwitch>();

		// The capture helper belongs to a video build only.
		if (System.Environment.GetEnvironmentVariable("GAME_VIDEO_BUILD") == "1")
		{
			// Only the exact text "1" adds it; an unset variable yields null, and any other value,
			// such as "true", leaves it out.
			Child(root, "VideoBuild").AddComponent<VideoBuild>();
		}

		GameObject fps = Child(root, "FPSCounterSetup");
		fps.AddComponent<FPSCounterSetup>().m_txtFPS = Child(fps, "txtFPS").AddComponent<SpriteText>();
	}

	/// <summary>
	/// The runner's sensor: what owls, bears and hoop-miss zones detect (layer ObstacleAnimated,
	/// tag JumpHoop), wider than the runner so animals notice a runner passing close by.
	/// </summary>
	public static void AddRunnerParts(GameObject runner)
	{
		// The box is 3.5 wide, reaching 1.75 to each side of the runner's centre, spans y 0 to 2
		// and is 1 deep; Box makes it a trigger.
		GameObject sensor = Child(runner, "CourseSensor");
		sensor.layer = LayerMask.NameToLayer("ObstacleAnimated");
		sensor.tag = "JumpHoop";
		Box(sensor, new Vector3(0f, 1f, 0f), new Vector3(3.5f, 2f, 1f));
	}

	/// <summary>
	/// The course's pieces for the generator: pickups and critters on platforms, obstacles among
	/// the collidables (on about four platforms in ten, none before distance 100), scenery beside
	/// the course, and bonus leaves and a banner at each stage transition.
	/// </summary>
	public static void AddCourseObjects(InfiniteObjectGenerator generator)
	{
		// Append keeps whatever the lists already hold and adds these after them. Each Piece call
		// takes the first distance at which the piece may appear and its probability, so leaf
		// piles and critters start at 100 and the bridge at 150.
		generator.platforms = Append(generator.platforms,
			Piece(TreeLeaves(), 0, 0.6f), Piece(LeafPiles(), 100, 0.4f), Piece(Hoops(), 0, 0.3f), Piece(Ramp(), 0, 0.3f),
			Piece(Feathers(), 0, 0.5f), Piece(Stickers(), 0, 0.5f), Piece(Owl(), 0, 0.3f), Piece(Critters(), 100, 0.4f), Piece(Bridge(), 150, 0.3f));
		generator.collidables = Append(generator.collidables,
			Piece(AcornAnimal(), 100, 0.15f), Piece(Bear(), 100, 0.1f), Piece(Ice(), 100, 0.08f), Piece(TreeArch(), 100, 0.1f));
		generator.scenes = Append(generator.scenes, Piece(Forest(), 0, 1f));
		// Every stage transition must already hold a TriggerTransitionManager somewhere below it,
		// inactive ones included by the true argument; one without throws at [0].
		foreach (InfiniteObject transition in generator.stageTransitions)
		{
			TriggerTransitionManager gate = transition.GetComponentsInChildren<TriggerTransitionManager>(true)[0];
			// The gate's localPosition is in its parent's space while the bonus leaves go under
			// the transition root, so the two line up when the gate is a direct child of the
			// transition.
			gate.bonusLeaves = BonusLeaves(transition.gameObject, gate.transform.localPosition.z);
			Banner(transition.gameObject);
		}
	}

	#region Pickups

	// Leaves on tree nodes across the course; each falls and scores when the runner meets it.
	static InfiniteObject TreeLeaves()
	{
		InfiniteObject piece = RunScene.Platform("pfbPlatformTreeLeaves", 20f);
		LeafManager leaves = Child(piece.gameObject, "Trees").AddComponent<LeafManager>();
		leaves.leaf01 = Prefab(LeafOnTree());
		eLeftMidRight[] sides = { eLeftMidRight.LEFT, eLeftMidRight.MID, eLeftMidRight.RIGHT };
		leaves.leafNodes = new Transform[sides.Length];
		for (int i = 0; i < sides.Length; i++)
		{
			// The x offset is the side's integer value times 2.5, and the nodes step forward along
			// z at 5, 10 and 15, one per side.
			Transform node = At(leaves.gameObject, "LeafNode" + i, new Vector3((int)sides[i] * 2.5f, 1f, 5f + i * 5f));
			node.gameObject.AddComponent<LeafNode>().AnimDirection = sides[i];
			leaves.leafNodes[i] = node;
		}
		return piece;
	}

	static GameObject LeafOnTree()
	{
		GameObject leaf = new GameObject("pfbLeafOnTree");
		Animated(leaf, ("OnTree", 1f), ("OnTree2", 1f), ("OnTree3", 1f), ("Falling", 1f), ("Falling2", 1f), ("Falling3", 1f));
		// The collidable sits 1 up on the leaf and its box spans local y 0 to 2, so its trigger
		// covers y 1 to 3 on the leaf object.
		LeafPickup(leaf, "LeafCollidable", 1).transform.localPosition = new Vector3(0f, 1f, 0f);
		return leaf;
	}

	// A leaf pickup as LeafSnowCollidable wants it: its trigger, the leaf (child 0) and the leaf's
	// blob shadow (its child 0).
	static GameObject LeafPickup(GameObject parent, string name, int value)
	{
		// With a null parent the pickup is a root object, which the leaf-pile prefab needs.
		GameObject pickup = parent != null ? Child(parent, name) : new GameObject(name);
		Box(pickup, new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1.5f));
		// Leaf must be the first child made here and BlobShadow the first under Leaf; adding
		// another child ahead of either shifts which object sits at index 0.
		GameObject leaf = Child(pickup, "Leaf");
		// Only Still loops; the fly-off clips keep whatever wrap mode their clips have.
		Looped(Animated(leaf, ("FlyOffLeft", 0.5f), ("FlyOffRight", 0.5f), ("Still", 1f)), "Still");
		Child(leaf, "BlobShadow");
		pickup.AddComponent<LeafSnowCollidable>().pickupValue = value;
		return pickup;
	}

	// Piles of leaves worth five each.
	static InfiniteObject LeafPiles()
	{
		InfiniteObject piece = RunScene.Platform("pfbPlatformLeafPiles", 20f);
		LeafSnowflakeManager piles = Child(piece.gameObject, "LeafPiles").AddComponent<LeafSnowflakeManager>();
		// A pile is worth 5, where a tree leaf or bonus leaf is worth 1.
		piles.prefabs = new[] { Prefab(LeafPickup(null, "pfbLeafPile", 5)) };
		piles.nodes = new[] { At(piles.gameObject, "PileNode0", new Vector3(0f, 0f, 8f)), At(piles.gameObject, "PileNode1", new Vector3(2.5f, 0f, 14f)) };
		return piece;
	}

	// A hoop up in the air, a jump's length from the next: jumped through it counts, run under it
	// the streak is lost.
	static InfiniteObject Hoops()
	{
		InfiniteObject piece = RunScene.Platform("pfbPlatformHoop", 40f);
		GameObject hoop = Child(piece.gameObject, "Hoop");
		hoop.transform.localPosition = new Vector3(0f, 0f, 20f);
		GameObject through = Child(hoop, "TriggerHoop");
		// The hoop trigger spans y 2.5 to 4 and the missed trigger y 0 to 0.5, both 4 wide, so a
		// runner on the ground meets only the missed one.
		Box(through, new Vector3(0f, 3.25f, 0f), new Vector3(4f, 1.5f, 1f));
		through.AddComponent<TriggerHoop>();
		GameObject under = Child(hoop, "TriggerHoopMissed");
		Box(under, new Vector3(0f, 0.25f, 0f), new Vector3(4f, 0.5f, 1f));
		under.AddComponent<TriggerHoopMissed>();
		return piece;
	}

	// A ramp: a jump while on it is a trick.
	static InfiniteObject Ramp()
	{
		InfiniteObject piece = RunScene.Platform("pfbPlatformRamp", 20f);
		GameObject ramp = Child(piece.gameObject, "Ramp");
		// The ramp trigger spans z 2 to 18 and y 0 to 3; the flare trigger spans z 16.5 to 17.5,
		// inside the ramp's last stretch.
		Box(ramp, new Vector3(0f, 1.5f, 10f), new Vector3(6f, 3f, 16f));
		ramp.AddComponent<TriggerTrickJump>();
		GameObject flare = Child(ramp, "TriggerFlare");
		Box(flare, new Vector3(0f, 1.5f, 17f), new Vector3(6f, 3f, 1f));
		Child(flare, "Sparkles").AddComponent<ParticleSystem>();
		flare.AddComponent<TriggerParticleFlare>();
		return piece;
	}

	static InfiniteObject Feathers()
	{
		InfiniteObject piece = RunScene.Platform("pfbPlatformFeather", 20f);
		FeatherManager feathers = Child(piece.gameObject, "Feathers").AddComponent<FeatherManager>();
		GameObject feather = new GameObject("pfbFeather");
		GameObject pickup = Child(feather, "FeatherPickup");
		Box(pickup, new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1.5f));
		Animation spin = Animated(pickup, ("Spin", 1f), ("Still", 1f));
		Looped(spin, "Still");
		pickup.AddComponent<TriggerBonusFeather>().parentAnimation = spin;
		feathers.pfbFeather = Prefab(feather);
		feathers.nodes = new[] { At(feathers.gameObject, "FeatherNode", new Vector3(0f, 0f, 10f)) };
		return piece;
	}

	static InfiniteObject Stickers()
	{
		InfiniteObject piece = RunScene.Platform("pfbPlatformSticker", 20f);
		StickerManager stickers = Child(piece.gameObject, "Stickers").AddComponent<StickerManager>();
		stickers.pfbSticker = Prefab(Sticker("pfbSticker", typeof(TriggerSticker)));
		stickers.pfbFreeLife = Prefab(Sticker("pfbFreeLife", typeof(TriggerFreeLife)));
		stickers.nodes = new[] { At(stickers.gameObject, "StickerNode", new Vector3(0f, 0f, 10f)) };
		return piece;
	}

	static GameObject Sticker(string name, System.Type trigger)
	{
		GameObject sticker = new GameObject(name);
		Box(sticker, new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1.5f));
		Animation anim = Animated(sticker, ("Hit", 1f), ("Idle", 1f));
		Looped(anim, "Idle");
		ParticleSystem particle = Child(sticker, "Particles").AddComponent<ParticleSystem>();
		// Any type other than TriggerSticker, not only TriggerFreeLife, gets a TriggerFreeLife.
		if (trigger == typeof(TriggerSticker))
		{
			TriggerSticker t = sticker.AddComponent<TriggerSticker>();
			t.parentAnimation = anim;
			t.patricle = particle;
		}
		else
		{
			TriggerFreeLife t = sticker.AddComponent<TriggerFreeLife>();
			t.parentAnimation = anim;
			t.patricle = particle;
		}
		return sticker;
	}

	static GameObject BonusLeaves(GameObject piece, float z)
	{
		GameObject leaves = Child(piece, "BonusLeaves");
		for (int i = 0; i < 3; i++)
		{
			// Leaves start 2 past the gate and step 2.5 apart: a gate at z 10 puts them at 12,
			// 14.5 and 17.
			LeafPickup(leaves, "BonusLeaf" + i, 1).transform.localPosition = new Vector3(0f, 0f, z + 2f + i * 2.5f);
		}
		return leaves;
	}

	static void Banner(GameObject piece)
	{
		GameObject banner = Child(piece, "Banner");
		// The banner hangs 5 up and 12 along the transition piece.
		banner.transform.localPosition = new Vector3(0f, 5f, 12f);
		banner.AddComponent<MeshFilter>();
		banner.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse"));
		banner.AddComponent<MegaModifyObject>();
		banner.AddComponent<MegaStretch>();
		banner.AddComponent<MeshWobble>();
	}

	#endregion

	#region Animals and obstacles

	// An owl on a branch over the course: a runner under its middle hits it for a bonus, one to a
	// side makes it look or squawk.
	static InfiniteObject Owl()
	{
		InfiniteObject piece = RunScene.Platform("pfbPlatformOwl", 20f);
		GameObject branch = Child(piece.gameObject, "Branch");
		branch.transform.localPosition = new Vector3(0f, 0f, 12f);
		GameObject owl = Child(branch, "Owl");
		owl.transform.localPosition = new Vector3(0f, 3f, 0f);
		// Only the two look idles loop; the flaps, landing, squawks and impact play with their
		// clips' own wrap mode.
		Looped(Animated(owl, ("FlapOffScreen", 1f), ("BranchLanding", 1f), ("LookLeftIdle", 1f), ("SquarkLeft", 1f), ("LookRightIdle", 1f), ("SquarkRight", 1f), ("Impact", 1f)), "LookLeftIdle", "LookRightIdle");
		OwlAnimated owlAnimated = owl.AddComponent<OwlAnimated>();
		Sound(owl, "Hoot").AddComponent<AnimationAudioOwl>();
		eLeftMidRight[] sides = { eLeftMidRight.LEFT, eLeftMidRight.MID, eLeftMidRight.RIGHT };
		foreach (eLeftMidRight side in sides)
		{
			GameObject trigger = Child(branch, "TriggerBranchOwl" + side);
			// The three triggers sit at the side's integer value times 2.5 across, each 1 wide and
			// spanning y 0 to 3 on the branch, and all report to the same OwlAnimated with their
			// side.
			Box(trigger, new Vector3((int)side * 2.5f, 1.5f, 0f), new Vector3(1f, 3f, 1f));
			TriggerBranchOwl t = trigger.AddComponent<TriggerBranchOwl>();
			t.owlManager = owlAnimated;
			t.location = side;
		}
		return piece;
	}

	// Raccoons and squirrels waiting by acorns beside the middle of the course.
	static InfiniteObject Critters()
	{
		InfiniteObject piece = RunScene.Platform("pfbPlatformCritters", 20f);
		ObstacleManager critters = Child(piece.gameObject, "Critters").AddComponent<ObstacleManager>();
		critters.prefabs = new[] { Prefab(Critter<ObstacleRaccoon>("pfbRaccoonObstacle", "pfbRaccoon")), Prefab(Critter<ObstacleSquirrel>("pfbSquirrelObstacle", "pfbSquirrel")) };
		critters.nodes = new[] { At(critters.gameObject, "CritterNode0", new Vector3(-2.5f, 0f, 8f)), At(critters.gameObject, "CritterNode1", new Vector3(2.5f, 0f, 14f)) };
		return piece;
	}

	/// <summary>
	/// The prefab root holds the box and the T component. The animal child, named by animalName,
	/// holds the animation and its sound, since Sound returns the object it was given.
	/// </summary>
	static GameObject Critter<T>(string name, string animalName) where T : ObstacleObject
	{
		GameObject critter = new GameObject(name);
		Box(critter, new Vector3(0f, 0.75f, 0f), new Vector3(1.5f, 1.5f, 1.5f));
		GameObject animal = Child(critter, animalName);
		Looped(Animated(animal, ("LeftOffScreenIdle", 1f), ("RightOffScreenIdle", 1f), ("LeftRunToAcorn", 1f), ("RightRunToAcorn", 1f), ("AcornLeftIdle", 1f), ("AcornRightIdle", 1f), ("AcornLeftImpact", 1f), ("AcornRightImpact", 1f)),
			"LeftOffScreenIdle", "RightOffScreenIdle", "AcornLeftIdle", "AcornRightIdle");
		Sound(animal, "Chatter").AddComponent<AnimationAudioSquirrel>();
		critter.AddComponent<T>();
		return critter;
	}

	// A squirrel that runs from one side for the acorn near the middle of its slot: the runner who
	// takes the acorn first scares it off, one who comes later crashes into it, and a dog's bark
	// sends it back.
	static CollidableObject AcornAnimal()
	{
		GameObject root = new GameObject("pfbAcornAnimal");
		// The two start marks, 8 to each side and 4 along, are only named children; no field here
		// keeps them.
		At(root, "StartLeft", new Vector3(-8f, 0f, 4f));
		At(root, "StartRight", new Vector3(8f, 0f, 4f));
		GameObject acornContainer = Child(root, "AcornContainer");
		GameObject acorn = Child(acornContainer, "Acorn");
		Box(acorn, new Vector3(0f, 1f, 0f), new Vector3(1.2f, 2f, 1.2f));
		Animated(acorn, ("HitLeft", 0.5f), ("HitRight", 0.5f));
		GameObject animalContainer = Child(root, "AnimalContainer");
		GameObject squirrel = Child(animalContainer, "Squirrel");
		Box(squirrel, new Vector3(0f, 0.75f, 0f), new Vector3(1.2f, 1.5f, 1.2f));
		Looped(Animated(squirrel, ("AcornLeftIdle", 1f), ("RunToAcorn", 1f), ("TakeAcorn", 0.5f), ("AcornLookLeft", 0.5f), ("AcornLookLeftIdle", 1f), ("AcornLookRight", 0.5f), ("AcornLookRightIdle", 1f), ("Scared", 0.5f), ("ScaredWalk", 1f), ("WalkLeftImpact", 1f), ("WalkRightImpact", 1f), ("AcornLeftImpact", 1f), ("AcornRightImpact", 1f)),
			"AcornLeftIdle", "RunToAcorn", "AcornLookLeftIdle", "AcornLookRightIdle", "ScaredWalk");
		Sound(squirrel, "Chatter").AddComponent<AnimationAudioSquirrel>();
		ObstacleAnimal animal = root.AddComponent<ObstacleAnimal>();
		acorn.AddComponent<TriggerAcorn>().parent = animal;
		squirrel.AddComponent<TriggerAnimal>().parent = animal;
		return animal;
	}

	// A bear in a slot, asleep or awake: an awake bear swipes at a runner coming close in front of
	// it and watches one going by beside it; a runner who touches it crashes.
	static CollidableObject Bear()
	{
		GameObject root = new GameObject("pfbBear");
		ObstacleBear bear = root.AddComponent<ObstacleBear>();
		bear.particleAlert = Child(root, "ParticleAlert").AddComponent<ParticleSystem>();
		bear.particleSleep = Child(root, "ParticleSleep").AddComponent<ParticleSystem>();
		GameObject body = Child(Child(root, "AnimalContainer"), "Bear");
		Box(body, new Vector3(0f, 1.25f, 0f), new Vector3(2f, 2.5f, 2f));
		Looped(Animated(body, ("Asleep", 2f), ("AsleepImpact", 1f), ("UprightIdle", 2f), ("UprightLookAround", 2f), ("UprightLookAtPlayer", 1f), ("UprightSwipe", 1f), ("UprightImpact", 1f)), "Asleep", "UprightIdle");
		body.AddComponent<TriggerBear>().parent = bear;
		Sound(body, "Roar").AddComponent<AnimationAudioBear>();
		// The swipe and look zones meet only the runner's sensor, never its body.
		int zones = LayerMask.NameToLayer("AnimalZone");
		// This is a scene-wide physics setting between the two layers, applied on every Bear call;
		// both layer names must exist, since NameToLayer returns -1 for an unknown one.
		Physics.IgnoreLayerCollision(zones, LayerMask.NameToLayer("Player"));
		GameObject swipe = Child(root, "TriggerSwipe");
		swipe.layer = zones;
		// The body box spans x -1 to 1, y 0 to 2.5 and z -1 to 1. The swipe zone is 2.5 wide and
		// spans z -4.5 to -1.5, starting half a unit off the body's -z face.
		Box(swipe, new Vector3(0f, 1.5f, -3f), new Vector3(2.5f, 3f, 3f));
		swipe.AddComponent<TriggerBear>().parent = bear;
		// side takes -1 and then 1, giving two miss zones centred at x ±1.475 and 0.35 wide. They
		// cover 1.3 to 1.65 on each side, just outside the body's half-width of 1.
		for (int side = -1; side <= 1; side += 2)
		{
			GameObject miss = Child(root, "TriggerMiss");
			miss.layer = zones;
			Box(miss, new Vector3(side * 1.475f, 1.5f, 0f), new Vector3(0.35f, 3f, 2f));
			miss.AddComponent<TriggerBear>().parent = bear;
		}
		return bear;
	}

	// Ice across the course: it reverses the controls for a while.
	static CollidableObject Ice()
	{
		GameObject ice = new GameObject("pfbIce");
		Box(ice, new Vector3(0f, 0.5f, 0f), new Vector3(12f, 1f, 2f));
		ObstacleObject obstacle = ice.AddComponent<ObstacleObject>();
		obstacle.type = eGameOverType.REVERSE_CONTROLS;
		obstacle.slotPositionsMask = 1 << 1;
		return obstacle;
	}

	// A fallen tree arching over the course: slide under its branch.
	static CollidableObject TreeArch()
	{
		GameObject arch = new GameObject("pfbTreeArch");
		// Kinematic, so physics forces never move the arch.
		arch.AddComponent<Rigidbody>().isKinematic = true;
		ObstacleTreeArch obstacle = arch.AddComponent<ObstacleTreeArch>();
		obstacle.slotPositionsMask = 1 << 1;
		GameObject branch = Child(arch, "Branch");
		// The branch trigger spans y 1.5 to 3.5 and 12 across, so only what stays below 1.5 passes
		// under it without entering.
		Box(branch, new Vector3(0f, 2.5f, 0f), new Vector3(12f, 2f, 1f));
		TriggerObstacle trigger = branch.AddComponent<TriggerObstacle>();
		trigger.parent = obstacle;
		trigger.type = eGameOverType.DUCK_OBSTACLE;
		return obstacle;
	}

	// A bridge over a pit: a deck, a gap to jump and the far deck. Off the deck's sides the runner
	// topples, off its end without a jump it topples forward, into the far deck's face it is thrown
	// back, and the pit below kills.
	static InfiniteObject Bridge()
	{
		// Along z the near deck covers 0 to 26, the gap 26 to 32 and the far deck 32 to 40; the
		// piece is an InfiniteObject of length 40 made directly rather than through
		// RunScene.Platform.
		const float length = 40f;
		const float gapStart = 26f;
		const float gapEnd = 32f;
		GameObject root = new GameObject("pfbPlatformBridge");
		InfiniteObject piece = root.AddComponent<InfiniteObject>();
		piece.length = length;
		Deck(root, "Floor", 0f, gapStart);
		Deck(root, "FloorFar", gapEnd, length);
		// This trigger spans the piece's first unit, z 0 to 1, 12 across.
		Box(Child(root, "TriggerCancelReverse"), new Vector3(0f, 1.5f, 0.5f), new Vector3(12f, 3f, 1f)).gameObject.AddComponent<TriggerCancelReverseMode>();
		// The two NORMAL zones match the decks: centre 13 and depth 26 give z 0 to 26, centre 36
		// and depth 8 give z 32 to 40, both 4 wide like the decks.
		BridgeTrigger(root, TriggerBridge.eBridgeTriggerType.NORMAL, new Vector3(0f, 1.5f, gapStart * 0.5f), new Vector3(4f, 3f, gapStart));
		BridgeTrigger(root, TriggerBridge.eBridgeTriggerType.NORMAL, new Vector3(0f, 1.5f, (gapEnd + length) * 0.5f), new Vector3(4f, 3f, length - gapEnd));
		// The side zones are centred at x ±4.5 and 4.5 wide, covering 2.25 to 6.75 on each side, a
		// quarter unit beyond the decks' edges at ±2, and run from z 1 to 39.
		BridgeTrigger(root, TriggerBridge.eBridgeTriggerType.TOPPLE_LEFT, new Vector3(-4.5f, 1f, length * 0.5f), new Vector3(4.5f, 2f, length - 2f));
		BridgeTrigger(root, TriggerBridge.eBridgeTriggerType.TOPPLE_RIGHT, new Vector3(4.5f, 1f, length * 0.5f), new Vector3(4.5f, 2f, length - 2f));
		// Topple-forward covers the near deck's last half unit, z 25.5 to 26, from y 0 to 1.
		BridgeTrigger(root, TriggerBridge.eBridgeTriggerType.TOPPLE_FORWARD, new Vector3(0f, 0.5f, gapStart - 0.25f), new Vector3(4f, 1f, 0.5f));
		// The wall zone covers z 32 to 32.5 and y -3.9 to -0.1, the face of the far deck below its
		// top at y 0.
		BridgeTrigger(root, TriggerBridge.eBridgeTriggerType.WALL, new Vector3(0f, -2f, gapEnd + 0.25f), new Vector3(4f, 3.8f, 0.5f));
		// The pit zone runs y -14 to -4 and z 0 to 80, twice the piece's length, and is 16 wide.
		BridgeTrigger(root, TriggerBridge.eBridgeTriggerType.DEATH_PIT, new Vector3(0f, -9f, length), new Vector3(16f, 10f, length * 2f));
		BridgeSpireManager spires = Child(root, "Spires").AddComponent<BridgeSpireManager>();
		GameObject spire = new GameObject("pfbBridgeSpire");
		Child(spire, "Spire").AddComponent<MeshRenderer>();
		spires.prefabs = new[] { Prefab(spire) };
		// The spire node stands at x -2 where the gap begins, z 26.
		spires.node = At(root, "SpireNode", new Vector3(-2f, 0f, gapStart));
		return piece;
	}

	static void Deck(GameObject root, string name, float from, float to)
	{
		GameObject deck = Child(root, name);
		// Decks use a plain BoxCollider rather than Box, so they are solid, not triggers; centre y
		// -0.5 and height 1 put their top at y 0.
		deck.layer = LayerMask.NameToLayer("Platform");
		BoxCollider box = deck.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, -0.5f, (from + to) * 0.5f);
		box.size = new Vector3(4f, 1f, to - from);
	}

	static void BridgeTrigger(GameObject root, TriggerBridge.eBridgeTriggerType type, Vector3 center, Vector3 size)
	{
		// The name is TriggerBridge plus the enum name, such as TriggerBridgeTOPPLE_LEFT, so the
		// two NORMAL zones share a name.
		GameObject trigger = Child(root, "TriggerBridge" + type);
		Box(trigger, center, size);
		trigger.AddComponent<TriggerBridge>().type = type;
	}

	#endregion

	// Animated trees and roots beside the course.
	static InfiniteObject Forest()
	{
		GameObject forest = new GameObject("pfbSceneForest");
		SceneObject scene = forest.AddComponent<SceneObject>();
		scene.length = 20f;
		GameObject tree = Child(forest, "TreeAnimated");
		tree.transform.localPosition = new Vector3(0f, 0f, 10f);
		Animation treeAnimation = Animated(tree, ("Sway", 2f));
		// Sway becomes the default clip, but Animated turned autoplay off, so it still waits to be
		// played.
		treeAnimation.clip = treeAnimation["Sway"].clip;
		Child(tree, "TreeMesh").AddComponent<SkinnedMeshRenderer>();
		tree.AddComponent<TreeAnimated>();
		GameObject root = Child(forest, "TreeRoot");
		root.transform.localPosition = new Vector3(0f, 0f, 4f);
		Animated(root, ("Hidden", 0.1f), ("Uncurl", 1f));
		root.AddComponent<TreeRootAnimated>();
		return scene;
	}

	static T Piece<T>(T piece, int fromDistance, float probability) where T : InfiniteObject
	{
		// An AppearanceProbability already on the piece is reused; otherwise one is added.
		AppearanceProbability chance = piece.GetComponent<AppearanceProbability>() ?? piece.gameObject.AddComponent<AppearanceProbability>();
		RunScene.SetProbability(chance, fromDistance, probability);
		EngineLoop.MakePrefab(piece.gameObject);
		return piece;
	}

	static GameObject Prefab(GameObject go)
	{
		return EngineLoop.MakePrefab(go);
	}

	static T[] Append<T>(T[] list, params T[] more)
	{
		// A null list counts as empty, and the result is always a new array: 3 existing plus 2
		// more gives 5, with the new ones copied from index 3.
		T[] all = new T[(list != null ? list.Length : 0) + more.Length];
		if (list != null)
		{
			list.CopyTo(all, 0);
		}
		more.CopyTo(all, all.Length - more.Length);
		return all;
	}

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		// Every box from here is a trigger; solid colliders such as the bridge decks are made in
		// Deck.
		box.isTrigger = true;
		box.center = center;
		box.size = size;
		return box;
	}

	static GameObject Sound(GameObject go, string clip)
	{
		// Adds the same one-second mono clip as the forest sound, named after the sound, and
		// returns the object so a component can be chained on.
		go.AddComponent<AudioSource>().clip = AudioClip.Create(clip, 44100, 1, 44100, false);
		return go;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		// Setting parent keeps the new object's world position at the origin, so the local
		// position is zeroed afterwards to put it at the parent's origin.
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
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
		// With autoplay off and no default clip, nothing plays until code names a clip.
		anim.playAutomatically = false;
		return anim;
	}

	static void Looped(Animation anim, params string[] clips)
	{
		foreach (string clip in clips)
		{
			// anim[clip] is null for a name Animated did not add, so Looped then throws; both the
			// clip and its state are set to Loop.
			anim[clip].clip.wrapMode = WrapMode.Loop;
			anim[clip].wrapMode = WrapMode.Loop;
		}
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
			// Clouds sit at x -20, 0 and 20 and z 60, 90 and 120, each 15 up, at the same offsets
			// for every stage's set.
			clouds[i].cloud = At(parent, prefix + i, new Vector3(-20f + i * 20f, 15f, 60f + i * 30f));
			Animated(clouds[i].cloud.gameObject, ("Fall", 2f), ("Remove", 1f), ("Hidden", 0.1f));
		}
		return clouds;
	}
}
