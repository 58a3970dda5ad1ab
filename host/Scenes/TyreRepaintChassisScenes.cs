// The Training Garage's repair scenes "TrainingGarageTyreRepair" (the car on a lift, the pump and the patch in their
// tool box, the blow button and the pressure gauge), "TrainingGarageRepaint" (the car on a platform, the toolbar with
// its stencil and colour pickers, the two paint stencils and their outlines on the car) and
// "TrainingGarageChassisRepair" (the claws that set the car on the stand, the sponge and the hammer, the dirt and
// scratch prefabs). Each takes its car from TrainingGarageRegistry.carPrefabs; the managers do the rest.
using UnityEngine;

public static class TyreRepaintChassisScenes
{
	static GameObject On(GameObject go, int layer)
	{
		go.layer = layer;
		return go;
	}

	static GameObject Box(GameObject go, float width, float height)
	{
		Make.Add<BoxCollider2D>(go, b => b.size = new Vector2(width, height));
		return go;
	}

	static int Mask(params int[] layers)
	{
		int m = 0;
		foreach (int l in layers) m |= 1 << l;
		return m;
	}

	/// <summary>The main camera with a touch raiser sending MouseDown/MouseUp/MouseMove to the colliders on those layers.</summary>
	static TouchEventsRaiser Camera(int layers)
	{
		Camera cam = Make.MainCamera();
		TouchEventsRaiser.referenceCamera = null;
		return Make.Add<TouchEventsRaiser>(cam.gameObject, r => r.touchElements = layers);
	}

	/// <summary>A screen anchor that waits off the screen until its manager anchors it to the nearer side.</summary>
	static ScreenAnchor Anchor(GameObject go, float fromBorderX, float fromBorderY = 0f)
	{
		return Make.Add<ScreenAnchor>(go, a =>
		{
			a.anchorOnStart = false;
			a.anchorX = fromBorderY == 0f;
			a.anchorY = fromBorderY != 0f;
			a.distanceFromBorder = new Vector2(fromBorderX, fromBorderY);
		});
	}

	/// <summary>A manager's object, tagged as the signs look for it, with the trouble sign prefabs it shows.</summary>
	static T Manager<T>(string name) where T : TrainingGarageGameManager
	{
		GameObject go = Make.Go(name);
		go.tag = "Manager";
		T manager = Make.Add<T>(go);
		GarageCar.Signs(manager);
		return manager;
	}

	/// <summary>The layer of the trouble signs' triangles (GarageCar.Signs).</summary>
	const int SignLayer = 0;

	// ---------------------------------------------------------------- tyre repair

	public static void TyreRepair()
	{
		GarageCar.NameLayers();
		Camera(Mask(GarageCar.InputControls, GarageCar.TyrePuncture, SignLayer));
		TyreRepairManager manager = Manager<TyreRepairManager>("Tyre Repair");

		// The lift rises from under the floor with the car on it; its doors open aside.
		manager.footboard = GarageCar.SpriteGo("Lift", null, 0f, -6.6f, 5f, 0.4f, 1).gameObject;
		manager.carAnchor = Make.Go("Car Anchor", manager.footboard.transform, 0f, 1.6f).transform;
		manager.callLeft = GarageCar.SpriteGo("Lift Door (Left)", null, 0f, -3.5f, 3f, 0.5f, 8).gameObject;
		manager.callRight = GarageCar.SpriteGo("Lift Door (Right)", null, 0f, -3.5f, 3f, 0.5f, 8).gameObject;
		manager.liftMove = GarageCar.Clip("lift_move");
		manager.liftOpen = GarageCar.Clip("lift_open");
		manager.liftStop = GarageCar.Clip("lift_stop");

		GameObject warn = GarageCar.SpriteGo("Warn Light", null, 6f, 3f, 0.6f, 0.6f, 9).gameObject;
		Make.Add<AudioSource>(warn, a => { a.clip = GarageCar.Clip("warning"); a.loop = true; });
		manager.warnLight = Anchor(warn, 0.8f);

		// The pressure gauge: its needle follows the tyre the pump sits on; the green zone helps beginners.
		GameObject gauge = GarageCar.SpriteGo("Gauge", null, 3.8f, 2.6f, 1.4f, 1.4f, 9).gameObject;
		Make.Add<Animator>(gauge);
		manager.greenEasy = GarageCar.SpriteGo("Green Easy", gauge.transform, 0f, 0.2f, 0.6f, 0.2f, 10).gameObject;
		TyreRepairLancett lancett = Make.Add<TyreRepairLancett>(GarageCar.SpriteGo("Lancett", gauge.transform, 0f, 0f, 0.1f, 0.6f, 11).gameObject);
		lancett.lights = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++) lancett.lights[i] = GarageCar.SpriteGo("Light " + i, gauge.transform, -0.4f + 0.4f * i, -0.5f, 0.2f, 0.2f, 11);
		lancett.glow = GarageCar.SpriteGo("Gauge Glow", gauge.transform, 0f, 0f, 1.6f, 1.6f, 8);
		lancett.glow.enabled = false;

		// The tool box under the car with the pump and the patches; it rises once the car is up.
		GameObject dock = GarageCar.SpriteGo("Tool Box", null, 0f, -5f, 2.4f, 0.6f, 12).gameObject;
		manager.dock = Anchor(dock, 0f, 1f);
		GameObject gun = Box(On(GarageCar.SpriteGo("AirGun", dock.transform, 0f, 0.3f, 0.5f, 0.5f, 13).gameObject, GarageCar.InputControls), 0.5f, 0.5f);
		Make.Add<AudioSource>(gun, a => { a.clip = GarageCar.Clip("pump"); a.loop = true; });
		AirGun pump = Make.Add<AirGun>(gun, p => { p.lancett = lancett; p.undock = GarageCar.Clip("undock"); });
		SpriteRenderer patch = GarageCar.SpriteGo("PatchTool", dock.transform, 0.8f, 0.3f, 0.3f, 0.3f, 13);
		Box(On(patch.gameObject, GarageCar.InputControls), 0.4f, 0.4f);
		Make.Add<TyreRepairPatchTool>(patch.gameObject, t => t.patches = new[] { patch.sprite, GarageCar.Sprite("patch 2", 0.3f, 0.3f) });

		// The blow button comes in once the pump is on a tyre; a tap starts or stops the blowing.
		GameObject blow = Box(On(GarageCar.SpriteGo("BlowButton", null, -8f, 2.5f, 0.8f, 0.8f, 13).gameObject, GarageCar.InputControls), 0.8f, 0.8f);
		Make.Add<TyreRepairBlowButton>(blow, b => b.airGun = pump);
		pump.buttonDock = Anchor(blow, 1f);
	}

	// ---------------------------------------------------------------- repaint

	/// <summary>The stencil shapes (blank frames with their open parts), as the stencil picker shows them.</summary>
	static readonly string[] shapes = { "window", "twin", "arrow" };

	public static void Repaint()
	{
		GarageCar.NameLayers();
		// The toolbar's buttons take 2D touches; the stencils are meshes and take 3D ones.
		Camera(Mask(GarageCar.InputControls, SignLayer));
		Make.Add<TouchEventsRaiser>(Make.Go("Stencil Touches"), r => { r.touchElements = Mask(GarageCar.Paintable, GarageCar.InputControls); r.use3dPhysics = true; });

		// The toolbar waits under the screen; the manager slides it up and down.
		GameObject bar = Make.Go("Repaint Toolbar", null, 0f, -4.45f);
		bar.tag = "Manager";
		GameObject stencilPicker = Make.Go("Stencil Picker", bar.transform);
		GameObject colorPicker = Make.Go("Color Picker", bar.transform);
		Sprite[] shapeSprites = new Sprite[shapes.Length];
		SpriteRenderer[] buttons = new SpriteRenderer[shapes.Length], borders = new SpriteRenderer[shapes.Length];
		for (int i = 0; i < shapes.Length; i++)
		{
			shapeSprites[i] = Resources.Load<Sprite>("repairs/stencils/" + shapes[i]);
			GameObject b = Box(On(Make.Go("Stencil " + shapes[i], stencilPicker.transform, -1.2f + 1.2f * i, 0f), GarageCar.InputControls), 0.9f, 0.3f);
			buttons[i] = Make.Add<SpriteRenderer>(b, r => r.sprite = shapeSprites[i]);
			Make.Add<ClickListener>(b, c => { c.identity = "Stencil"; c.argument = i; });
			borders[i] = GarageCar.SpriteGo("Border", b.transform, 0f, 0f, 1f, 0.4f, 1);
		}
		for (int i = 0; i <= TrainingGarageRegistry.repaintColors.Length; i++)
		{
			// Seven colours to pick, the eraser last (its argument is StencilBrush.Eraser).
			if (i == 7) i = (int)TrainingGarage.StencilBrush.Eraser;
			GameObject b = Box(On(GarageCar.SpriteGo(i < 7 ? "Color " + i : "Eraser", colorPicker.transform, -2.1f + 0.6f * (i < 7 ? i : 7), 0f, 0.5f, 0.5f, 2).gameObject, GarageCar.InputControls), 0.5f, 0.5f);
			if (i < 7) b.GetComponent<SpriteRenderer>().color = TrainingGarageRegistry.repaintColors[i];
			Make.Add<ClickListener>(b, c => { c.identity = "Color"; c.argument = i; });
		}

		TrainingGarageRepaintUIManager manager = Make.Add<TrainingGarageRepaintUIManager>(bar);
		GarageCar.Signs(manager);
		manager.stencilPicker = stencilPicker;
		manager.colorPicker = colorPicker;
		manager.stencilButtons = buttons;
		manager.stencilBorders = borders;
		manager.stencilHints = shapeSprites;
		manager.pointer = GarageCar.SpriteGo("Pointer", bar.transform, -5f, 0.5f, 0.3f, 0.3f, 3).gameObject;
		GameObject stencilTool = Box(On(GarageCar.SpriteGo("Stencil Tool", bar.transform, -4.3f, 0f, 0.6f, 0.6f, 2).gameObject, GarageCar.InputControls), 0.6f, 0.6f);
		Make.Add<ClickListener>(stencilTool, c => { c.identity = "Tool"; c.argument = 0; });
		manager.stencilToolOutline = GarageCar.SpriteGo("Stencil Tool Outline", stencilTool.transform, 0f, 0f, 0.7f, 0.7f, 1);
		manager.eraserToolOutline = GarageCar.SpriteGo("Eraser Outline", colorPicker.transform, 2.1f, 0f, 0.6f, 0.6f, 1);
		GameObject colorTool = Box(On(GarageCar.SpriteGo("Color Tool", bar.transform, -3.5f, 0f, 0.6f, 0.6f, 2).gameObject, GarageCar.InputControls), 0.6f, 0.6f);
		Make.Add<ClickListener>(colorTool, c => { c.identity = "Tool"; c.argument = 1; });
		manager.colorToolFill = GarageCar.SpriteGo("Color Tool Fill", colorTool.transform, 0f, 0f, 0.4f, 0.4f, 3);
		manager.colorToolOutline = GarageCar.SpriteGo("Color Tool Outline", colorTool.transform, 0f, 0f, 0.7f, 0.7f, 1);

		// The palette bounces until tapped, which starts the work.
		GameObject palette = Box(On(GarageCar.SpriteGo("Palette", null, 4.2f, -2.9f, 1f, 0.8f, 5).gameObject, GarageCar.InputControls), 1f, 0.8f);
		manager.palette = Make.Add<ClickListener>(palette, c => c.identity = "UserInteraction");

		// The platform rises under the car once it has driven in.
		manager.platform = GarageCar.SpriteGo("Platform", null, 0f, -1.925f, 5f, 0.3f, 1).gameObject;
		manager.carAnchor = Make.Go("Car Anchor", manager.platform.transform, -10f, 1.5f);
		manager.showCaseBack = GarageCar.SpriteGo("Showcase Back", null, -4.2f, 2.9f, 1f, 0.4f, 5);
		manager.showCaseFront = GarageCar.SpriteGo("Showcase Front", null, -3f, 2.9f, 1f, 0.4f, 5);
		manager.percent = Make.Add<TextMesh>(Make.Go("Percent", null, 4f, 3.3f));
		manager.stencilSelected = GarageCar.Clip("stencil_selected");
		manager.toDo = GarageCar.Clip("to_do");
		manager.footboardMove = GarageCar.Clip("footboard");

		// The outlines where the stencils go, carried onto the car's stencils locator.
		GameObject outlines = Make.Go("Stencil Outlines", null, 0f, 10f);
		manager.stencilsOutlinesLocator = outlines.transform;
		manager.stencilOutlineBack = Outline("Outline Back", outlines.transform, -1f);
		manager.stencilOutlineFront = Outline("Outline Front", outlines.transform, 1f);

		manager.stencils = new[] { Stencil("Stencil Back"), Stencil("Stencil Front") };
		manager.tutorialTap = Make.Go("Tutorial Tap");
		manager.tutorialSwipe = Make.Go("Tutorial Swipe");
		manager.tutorialScratch = Make.Go("Tutorial Scratch");
		foreach (GameObject t in new[] { manager.tutorialTap, manager.tutorialSwipe, manager.tutorialScratch }) t.SetActive(false);
	}

	static SpriteRenderer Outline(string name, Transform parent, float x)
	{
		SpriteRenderer r = GarageCar.SpriteGo(name, parent, x, 0.1f, 0.9f, 0.3f, 7);
		On(r.gameObject, GarageCar.InputControlsChild);
		Box(r.gameObject, 0.9f, 0.3f).GetComponent<BoxCollider2D>().enabled = false;
		r.enabled = false;
		return r;
	}

	/// <summary>A paint stencil: a mesh the manager sizes to its shape, with its canvas, mask, outline and spray can. Drawn three
	/// times bigger than its 300-pixels-a-unit shape, so a stroke of the finger covers its height.</summary>
	static TrainingGarageStencil Stencil(string name)
	{
		GameObject go = Make.Go(name, null, 0f, 6f, typeof(MeshFilter), typeof(MeshCollider));
		go.transform.localScale = Vector3.one * 3f;
		Make.Add<MeshRenderer>(go, r => r.material = new Material(Shader.Find("Unlit/Masked Colored")));
		Make.Add<AudioSource>(go);
		TrainingGarageStencil s = Make.Add<TrainingGarageStencil>(go);
		s.mask = GarageCar.SpriteGo("Mask", go.transform, 0f, 0f, 0.3f, 0.1f, 8);
		s.drop = GarageCar.SpriteGo("Drop", go.transform, 0f, 0f, 0.3f, 0.1f, 9);
		s.outline = GarageCar.SpriteGo("Stencil Outline", go.transform, 0f, 0f, 0.32f, 0.12f, 10);
		s.sprayLocator = Make.Go("Spray", go.transform, 0.2f, 0.1f);
		Make.Add<Animator>(GarageCar.SpriteGo("Spray Can", s.sprayLocator.transform, 0f, 0f, 0.1f, 0.2f, 11).gameObject);
		s.sprayColorLayers = new[] { GarageCar.SpriteGo("Spray Colour", s.sprayLocator.transform, 0f, 0.05f, 0.05f, 0.05f, 12) };
		s.sprayLocator.SetActive(false);
		s.spray = GarageCar.Clip("spray");
		s.wash = GarageCar.Clip("wash");
		s.mask.enabled = s.drop.enabled = s.outline.enabled = false;
		return s;
	}

	// ---------------------------------------------------------------- chassis repair

	public static void ChassisRepair()
	{
		GarageCar.NameLayers();
		// The sponge and the hammer, the spot the sponge sits on, and the signs take touches.
		Camera(Mask(GarageCar.InputControls, SignLayer));
		TrainingGarageChassisRepairManager manager = Manager<TrainingGarageChassisRepairManager>("Chassis Repair");

		// The claws come down with the car and open on the stand.
		manager.claws = GarageCar.SpriteGo("Claws", null, 0f, 8f, 4.6f, 1f, 6).gameObject;
		Make.Add<Animator>(manager.claws);
		manager.carAnchor = Make.Go("Car Anchor", manager.claws.transform, 0f, -2.6f).transform;
		GarageCar.SpriteGo("Stand", null, 0f, -2.3f, 5f, 0.4f, 1);
		manager.warnLight = GarageCar.SpriteGo("Warn Light", null, 4.2f, 3.2f, 0.6f, 0.6f, 9);
		manager.cogwheel = Make.Add<ConstantRotation>(GarageCar.SpriteGo("Cogwheel", null, -4.2f, 3.2f, 0.8f, 0.8f, 9).gameObject, c => c.degreesPerSeconds = 0f);
		manager.armMoveSound = GarageCar.Clip("arm_move");

		// Spots of dirt want the sponge, scratches the hammer. The sponge looks for its spots on the "Scratch" tag and
		// layer and the hammer on "Dirt" (TrainingGarageChassisRepairTool), so each spot lies on its tool's.
		manager.dirt = new[] { Spot("Dirt", TrainingGarage.ChassisProblemType.Dirt, "Scratch", GarageCar.Scratch, 1f) };
		manager.scratches = new[] { Spot("Scratch", TrainingGarage.ChassisProblemType.Scratch, "Dirt", GarageCar.Dirt, 0.4f) };

		TrainingGarageChassisRepairTool sponge = Tool("Sponge", -8f, TrainingGarage.ChassisRepairTool.Sprinkle, out manager.sprinkleTool);
		TrainingGarageChassisRepairTool hammer = Tool("Hammer", 8f, TrainingGarage.ChassisRepairTool.Hammer, out manager.hammerTool);
		sponge.otherTool = hammer;
		hammer.otherTool = sponge;
	}

	static TrainingGarageDirtOrScratch Spot(string name, TrainingGarage.ChassisProblemType type, string tag, int layer, float radius)
	{
		SpriteRenderer r = GarageCar.SpriteGo(name, null, 0f, 0f, 0.8f, 0.8f, 7);
		GameObject go = On(r.gameObject, layer);
		go.tag = tag;
		Make.Add<CircleCollider2D>(go, c => c.radius = radius);
		Make.Add<AudioSource>(go, a => a.clip = GarageCar.Clip(type == TrainingGarage.ChassisProblemType.Dirt ? "scrub" : "hammer"));
		Make.Add<Animator>(go);
		TrainingGarageDirtOrScratch spot = Make.Add<TrainingGarageDirtOrScratch>(go, s => s.type = type);
		spot.highlight = GarageCar.SpriteGo("Highlight", go.transform, 0f, 0f, 0.9f, 0.9f, 6);
		spot.highlight.enabled = false;
		spot.hammerHit = GarageCar.Clip("hammer_hit");
		spot.hammerAttach = GarageCar.Clip("hammer_attach");
		return Engine.MakePrefab(go).GetComponent<TrainingGarageDirtOrScratch>();
	}

	/// <summary>A tool in its dock at a side of the screen, off the screen until the car is on the stand.</summary>
	static TrainingGarageChassisRepairTool Tool(string name, float x, TrainingGarage.ChassisRepairTool type, out ScreenAnchor dock)
	{
		GameObject d = Make.Go(name + " Dock", null, x, -2.9f);
		dock = Anchor(d, 1.2f);
		GameObject go = Box(On(GarageCar.SpriteGo(name, d.transform, 0f, 0f, 0.7f, 0.5f, 8).gameObject, GarageCar.InputControls), 0.7f, 0.5f);
		Make.Add<Animator>(go);
		return Make.Add<TrainingGarageChassisRepairTool>(go, t =>
		{
			t.toolType = type;
			t.toolSprite = go.GetComponent<SpriteRenderer>();
			t.snapLerp = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		});
	}
}
