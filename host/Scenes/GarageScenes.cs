// The Training Garage's own scenes: "TrainingGarageSlideShow" (the intro slides, any touch goes on),
// "TrainingGarageCarPick" (the cars to pick, then the garage entrance the picked car drives into, with the trouble
// signs), "TrainingGarageZoomRoom" (between the garage and the engine, maintenance and light repairs) and
// "TrainingGarageExit" (the reward popup, the level badge with its progress popup, and the level-up screen).
// 2D sprite scenes: a main camera and a TouchEventsRaiser sending MouseDown/MouseUp to colliders on the Default and
// InputControls layers.
using UnityEngine;

public static class GarageScenes
{
	/// <summary>The scene's camera and the touch raiser.</summary>
	static void Stage()
	{
		// Every builder in this class calls Stage before anything else. That way the layers are
		// named and the main camera exists before later steps use them, for example ZoomRoom
		// reading Camera.main.
		GarageCar.NameLayers();
		Make.MainCamera();
		// The mask has one bit per layer index: bit 0 is the Default layer, and the other bit is 1
		// shifted left by GarageCar.InputControls.
		Make.Add<TouchEventsRaiser>(Make.Go("TouchEventsRaiser"), r => r.touchElements = (1 << 0) | (1 << GarageCar.InputControls));
	}

	/// <summary>The exit button in the top left corner (ExitGame, anchored to the screen's edge) with the hotspot scenes'
	/// confirmation pop-up, asking "dashExitQuestion" unless ExitGame puts its own question.</summary>
	static ScreenAnchor ExitButton()
	{
		// The collider below repeats the 0.8 and 0.8 given here, so keep the two pairs of numbers
		// in step.
		SpriteRenderer button = GarageCar.SpriteGo("ExitButton", null, -4f, 3f, 0.8f, 0.8f, 20);
		Make.Add<BoxCollider2D>(button.gameObject, c => c.size = new Vector2(0.8f, 0.8f));
		GameObject popup = HotspotScenes.PopUp("ExitPopUp", false);
		// The label goes on the popup's Message child, and that child's TextMesh is read straight
		// afterwards to receive the key. Message must therefore already carry a TextMesh.
		Make.Add<LocalizedLabel>(Make.Child(popup, "Message").gameObject).GetComponent<TextMesh>().text = "dashExitQuestion";
		Make.Add<ExitGame>(button.gameObject, e => e.confirmBox = popup.GetComponent<PopUp>());
		// The ScreenAnchor is returned so CarPick and Exit can hand this button to their managers
		// as exitButton. ZoomRoom discards it.
		return Make.Add<ScreenAnchor>(button.gameObject, a => { a.anchorY = true; a.distanceFromBorder = new Vector2(0.6f, 0.6f); });
	}

	static Animator Door(float x)
	{
		// CarPick puts its door at -1.13 and Exit puts its door at the mirrored 1.13. The Animator
		// is added here with nothing set on it.
		return Make.Add<Animator>(GarageCar.SpriteGo("Door", null, x, 0.5f, 3f, 4f, 0).gameObject);
	}

	static TextMesh Text(string name, Transform parent, float x, float y, string text = "")
	{
		GameObject go = Make.Go(name, parent, x, y, typeof(MeshRenderer));
		return Make.Add<TextMesh>(go, t => { t.text = text; t.characterSize = 0.2f; });
	}

	public static void SlideShow()
	{
		Stage();
		GameObject show = Make.Go("SlideShow", null, 0f, 0f, typeof(Animator));
		for (int i = 1; i <= 3; i++) GarageCar.HiRes(GarageCar.SpriteGo("Slide" + i, show.transform, 0f, 0f, 10.24f, 7.68f, i));
		// The traffic loop starts at volume 0, so it is silent until something raises the volume.
		Make.Add<AudioSource>(show, a => { a.clip = GarageCar.Clip("traffic", 10f); a.loop = true; a.volume = 0f; });
		Make.Add<TrainingGarageSlideShowAudioEvents>(show, e =>
		{
			e.awakening = GarageCar.Clip("awakening");
			e.surprise = GarageCar.Clip("surprise");
			e.twinkle = GarageCar.Clip("twinkle");
			e.zoom = GarageCar.Clip("zoom");
		});
		// Stars sits one unit above the show's origin. It is created before
		// TrainingGarageSlideshow so the reference exists when the lambda assigns it.
		ParticleSystem stars = Make.Add<ParticleSystem>(Make.Go("Stars", show.transform, 0f, 1f));
		Make.Add<TrainingGarageSlideshow>(show, s => s.stars = stars);
	}

	public static void CarPick()
	{
		Stage();
		// The door and the exit button are built before the manager so that both can be wired into
		// it.
		Animator door = Door(-1.13f);
		ScreenAnchor exit = ExitButton();

		// The garage entrance, opened once a car is picked.
		GameObject entrance = Make.Go("Entrance");
		// While the entrance is inactive, a tag search skips it, because FindGameObjectsWithTag
		// checks activeInHierarchy. A search for "Manager" finds it only after it is activated.
		entrance.tag = "Manager";
		// The spawn point is at (-9, -0.3), the same point ZoomRoom and Exit use for their
		// CarAnchor.
		Transform spawn = Make.Go("SpawnPoint", entrance.transform, -9f, -0.3f).transform;
		TrainingGarageEntranceManager manager = Make.Add<TrainingGarageEntranceManager>(entrance, m =>
		{
			m.spawnPoint = spawn;
			m.door = door;
			m.exitButton = exit;
			m.doorOpen = GarageCar.Clip("door_open");
		});
		GarageCar.Signs(manager);
		// The entrance is deactivated last, after every component on it has been added and wired.
		// It is then handed to TrainingGarageCarPick as entrance below.
		entrance.SetActive(false);

		GameObject pick = Make.Go("CarPick");
		// GarageCar.Build decides how many cars there are. buttons is sized from its result, so
		// buttons[i] always belongs to cars[i].
		TrainingGarageCar[] cars = GarageCar.Build();
		ClickListener[] buttons = new ClickListener[cars.Length];
		for (int i = 0; i < cars.Length; i++)
		{
			// Each pass gets its own copy, so the lambda stores this car's index even if it runs
			// after the loop has moved on.
			int index = i;
			// x is (i - 1) * 3, so three cars sit at -3, 0 and 3. Any further cars continue to the
			// right.
			SpriteRenderer picture = GarageCar.SpriteGo("PickCar" + (i + 1), pick.transform, (i - 1) * 3f, 0f, 2.4f, 1.2f, 5);
			picture.sprite = cars[i].smallAsset;
			picture.color = cars[i].carColor;
			Make.Add<BoxCollider2D>(picture.gameObject, c => c.size = new Vector2(2.4f, 1.2f));
			// All the listeners share the identity "Car". The car's index, given as argument, is
			// the only field that tells them apart.
			buttons[i] = Make.Add<ClickListener>(picture.gameObject, c => { c.identity = "Car"; c.argument = index; });
		}
		Make.Add<TrainingGarageCarPick>(pick, p => { p.cars = cars; p.carButtons = buttons; p.entrance = entrance; });
	}

	public static void ZoomRoom()
	{
		Stage();
		// The exit button is made but not kept. Unlike CarPick and Exit, this manager is given no
		// exitButton here.
		ExitButton();
		GameObject room = Make.Go("ZoomRoom");
		room.tag = "Manager";
		// This is the same (-9, -0.3) point as the entrance's SpawnPoint in CarPick.
		GameObject anchor = Make.Go("CarAnchor", null, -9f, -0.3f);
		GameObject light = Make.Go("SpotLight", null, 0f, 0f, typeof(MeshFilter), typeof(MeshRenderer));
		// This needs Stage to have run first, because Stage makes the scene's main camera.
		SpotLightSimulator spot = Make.Add<SpotLightSimulator>(light, s => s.cameraBinding = Camera.main);
		TrainingGarageZoomRoomManager manager = Make.Add<TrainingGarageZoomRoomManager>(room, m =>
		{
			m.carAnchor = anchor;
			m.spotLight = spot;
			m.zoomIn = GarageCar.Clip("zoom_in");
			m.zoomOut = GarageCar.Clip("zoom_out");
		});
		GarageCar.Signs(manager);
	}

	public static void Exit()
	{
		Stage();
		// The door is at 1.13, mirroring CarPick's -1.13. The reward popup below is placed above
		// it at (1.13, 1.5).
		Animator door = Door(1.13f);
		ScreenAnchor exit = ExitButton();
		Transform anchor = Make.Go("CarAnchor", null, -9f, -0.3f).transform;

		GameObject popupGo = Make.Go("RewardPopup", null, 1.13f, 1.5f, typeof(MeshFilter), typeof(MeshRenderer));
		Scale9Sprite popup = Make.Add<Scale9Sprite>(popupGo, s => { s.scale9Texture = new Texture2D(4, 4); s.sortingLayer = "PopUps"; s.widthHeight = new Vector2(0.3f, 0.3f); });

		// The badge is built before the manager so the lambda can store it. Its progress popup and
		// its level effect come with it.
		TrainingGarageLevelUI level = LevelBadge();

		Make.Add<TrainingGarageExitManager>(Make.Go("ExitManager"), m =>
		{
			m.carAnchor = anchor;
			m.door = door;
			m.exitButton = exit;
			m.sTyre = GarageCar.Sprite("tyre", 0.5f, 0.5f);
			m.sRepaint = GarageCar.Sprite("repaint", 0.5f, 0.5f);
			m.sChassis = GarageCar.Sprite("chassis", 0.5f, 0.5f);
			m.sEngine = GarageCar.Sprite("engine", 0.5f, 0.5f);
			m.sManteinance = GarageCar.Sprite("manteinance", 0.5f, 0.5f);
			m.sLight = GarageCar.Sprite("light", 0.5f, 0.5f);
			m.coin = GarageCar.Sprite("coin", 0.6f, 0.6f);
			m.popup = popup;
			m.fixSound = GarageCar.Clip("fix");
			// intermediateVFX takes the ParticleSystem of its prefab, while winVFX below takes the
			// whole prefab. Each Effect call makes a separate object.
			m.intermediateVFX = Effect("IntermediateVFX").GetComponent<ParticleSystem>();
			m.levelUpScreen = LevelUpScreen();
			m.winVFX = Effect("WinVFX");
			m.levelUI = level;
		});
	}

	/// <summary>A particle effect prefab that removes itself.</summary>
	static GameObject Effect(string name)
	{
		// The MeshRenderer and ParticleSystem come with the object. A SelfDestruct with life 2 is
		// what removes each copy.
		GameObject go = Make.Go(name, null, 0f, 0f, typeof(MeshRenderer), typeof(ParticleSystem));
		Make.Add<SelfDestruct>(go, s => s.life = 2f);
		// The caller receives whatever Engine.MakePrefab returns for go. IntermediateVFX, WinVFX
		// and SuccessVFX are each made by their own call.
		return Engine.MakePrefab(go);
	}

	/// <summary>The six repair icons of the level-up screen and the progress popup.</summary>
	static SpriteRenderer[] Icons(Transform parent)
	{
		// Callers read the result by position: 0 Tyre, 1 Repaint, 2 Chassis, 3 Engine, 4
		// Maintainance, 5 LightRepair. Reordering these names means changing both ProgressPopup
		// and LevelUpScreen.
		string[] names = { "Tyre", "Repaint", "Chassis", "Engine", "Maintainance", "LightRepair" };
		SpriteRenderer[] icons = new SpriteRenderer[names.Length];
		for (int i = 0; i < names.Length; i++)
			icons[i] = GarageCar.SpriteGo(names[i], parent, -2.5f + i, -1f, 0.6f, 0.6f, 3);
		return icons;
	}

	static Sprite[] Badges()
	{
		// Index i holds badge_lv(i + 1), so level 1 is at index 0 and level 10 at index 9. Each
		// call builds a new array: one for the level badge and one for the level-up screen.
		Sprite[] badges = new Sprite[10];
		for (int i = 0; i < badges.Length; i++) badges[i] = GarageCar.Sprite("badge_lv" + (i + 1), 1f, 1f);
		return badges;
	}

	/// <summary>The level badge: number, fill bar, and the progress popup it opens when tapped.</summary>
	static TrainingGarageLevelUI LevelBadge()
	{
		// The badge sits in the top right at (4, 3), opposite the exit button's (-4, 3).
		SpriteRenderer back = GarageCar.SpriteGo("LevelBadge", null, 4f, 3f, 1f, 1f, 20);
		GameObject go = back.gameObject;
		Make.Add<BoxCollider2D>(go, c => c.size = Vector2.one);
		// The badge itself is the tap target, through a unit-sized collider and a ClickListener
		// with identity "Progress".
		ClickListener click = Make.Add<ClickListener>(go, c => c.identity = "Progress");
		SpriteRenderer fill = GarageCar.SpriteGo("Fill", go.transform, 0f, 0f, 1f, 1f, 21);
		// LevelFX is made in the scene, and the lambda then passes it to Engine.MakePrefab. The
		// ParticleSystem is read from whatever that call returns.
		GameObject fx = Make.Go("LevelFX", null, 0f, 0f, typeof(MeshRenderer), typeof(ParticleSystem));
		return Make.Add<TrainingGarageLevelUI>(go, l =>
		{
			l.levelNumber = Text("LevelNumber", go.transform, 0f, 0f, "1");
			l.fill = fill;
			l.levelFX = Engine.MakePrefab(fx).GetComponent<ParticleSystem>();
			l.icons = Badges();
			l.progressPopUp = ProgressPopup();
			l.progressButton = click;
		});
	}

	static TrainingGarageGameProgressUI ProgressPopup()
	{
		GameObject go = GarageCar.SpriteGo("ProgressPopup", null, 0f, 0f, 8f, 6f, 30).gameObject;
		SpriteRenderer[] badges = new SpriteRenderer[10];
		WrapTextMesh[] titles = new WrapTextMesh[10];
		for (int i = 0; i < 10; i++)
		{
			// The badges form two rows of five. The column i % 5 gives x of -3, -1.5, 0, 1.5 or 3,
			// and i < 5 puts the first five at y 2 and the rest at y 0.5. For example, Badge8 (i =
			// 7) lands at (0, 0.5).
			badges[i] = GarageCar.SpriteGo("Badge" + (i + 1), go.transform, -3f + (i % 5) * 1.5f, i < 5 ? 2f : 0.5f, 0.8f, 0.8f, 31);
			// Each title is a child of its badge, 0.6 below it, so badges[i] and titles[i] always
			// share an index.
			titles[i] = Make.Add<WrapTextMesh>(Text("Title" + (i + 1), badges[i].transform, 0f, -0.6f).gameObject);
		}
		// The back button sits in the popup's top right corner and is tapped through a
		// ClickListener with identity "Back".
		SpriteRenderer back = GarageCar.SpriteGo("ProgressBack", go.transform, 3.5f, 2.5f, 0.8f, 0.8f, 32);
		Make.Add<BoxCollider2D>(back.gameObject, c => c.size = new Vector2(0.8f, 0.8f));
		ClickListener backClick = Make.Add<ClickListener>(back.gameObject, c => c.identity = "Back");
		SpriteRenderer[] icons = Icons(go.transform);
		TrainingGarageGameProgressUI ui = Make.Add<TrainingGarageGameProgressUI>(go, p =>
		{
			p.badges = badges;
			p.titles = titles;
			p.locked = GarageCar.Sprite("locked", 0.8f, 0.8f);
			p.back = backClick;
			p.tyre = icons[0];
			p.repaint = icons[1];
			p.chassis = icons[2];
			p.engine = icons[3];
			p.maintainance = icons[4];
			p.lightRepair = icons[5];
		});
		// The caller gets the TrainingGarageGameProgressUI on whatever Engine.MakePrefab returns
		// for go.
		return Engine.MakePrefab(go).GetComponent<TrainingGarageGameProgressUI>();
	}

	/// <summary>The level-up screen: the announcement, the new badge, the repairs now open, and the share to the family diary.</summary>
	static GameObject LevelUpScreen()
	{
		GameObject go = GarageCar.SpriteGo("LevelUpScreen", null, 0f, 0f, 8f, 6f, 40).gameObject;
		WrapTextMesh text = Make.Add<WrapTextMesh>(Text("LevelUpText", go.transform, -3f, 2f).gameObject);
		SpriteRenderer badge = GarageCar.SpriteGo("LevelUpBadge", go.transform, 0f, 0.5f, 1.2f, 1.2f, 41);
		SpriteRenderer[] icons = Icons(go.transform);
		Make.Add<UploadContent>(go);
		Make.Add<LevelUpUI>(go, l =>
		{
			l.text = text;
			l.badge = badge;
			l.tyre = icons[0];
			l.repaint = icons[1];
			l.chassis = icons[2];
			l.engine = icons[3];
			l.maintainance = icons[4];
			l.lightRepair = icons[5];
			l.badges = Badges();
			// The level-up screen gets its own Effect prefab, separate from the manager's win and
			// intermediate effects.
			l.genericSuccessVFX = Effect("SuccessVFX");
		});
		return Engine.MakePrefab(go);
	}
}
