// The Training Garage repairs reached through the zoom room: "TrainingGarageEngineRepair" (the tilt variant, or the
// drag variant with --engine drag), "TrainingGarageVehicleManteinance" and "TrainingGarageLightRepair". Each is a 2D
// sprite scene: a main camera, a TouchEventsRaiser sending MouseDown/MouseUp to the colliders on the InputControls
// layer, the spotlight mask, and the manager with its fields, prefabs and lists as the scene file would hold them.
using System.Linq;
using UnityEngine;

public static class ZoomRoomRepairScenes
{
	/// <summary>Which engine manager the engine repair scene holds: the tilt one (the player's default) or the drag one.</summary>
	public static bool tiltEngine = true;

	const int Controls = GarageCar.InputControls, Slots = GarageCar.InputControlsChild;

	/// <summary>What every repair scene starts with: layers named, the camera, the touch raiser and the spotlight.</summary>
	static SpotLightSimulator Common(out TouchEventsRaiser raiser)
	{
		GarageCar.NameLayers();
		Make.MainCamera();
		raiser = Make.Add<TouchEventsRaiser>(Make.Go("Touch Events Raiser"), r => r.touchElements = 1 << Controls);
		GameObject spot = Make.Go("Spot Light", null, 0f, 0f, typeof(MeshFilter), typeof(MeshRenderer));
		return Make.Add<SpotLightSimulator>(spot, s => s.aperture = 0f);
	}

	static SpriteRenderer Sprite(string name, Transform parent, float x, float y, float w, float h, int order = 1)
	{
		return GarageCar.SpriteGo(name, parent, x, y, w, h, order);
	}

	/// <summary>A sprite that takes touches: a box collider on the InputControls layer.</summary>
	static SpriteRenderer Touchable(string name, Transform parent, float x, float y, float w, float h, int order = 2)
	{
		SpriteRenderer r = Sprite(name, parent, x, y, w, h, order);
		r.gameObject.layer = Controls;
		Make.Add<BoxCollider2D>(r.gameObject, b => b.size = new Vector2(w, h));
		return r;
	}

	static GameObject Prefab(GameObject go)
	{
		return Engine.MakePrefab(go);
	}

	// ---- Engine repair ----

	public static void EngineRepair()
	{
		TouchEventsRaiser raiser;
		SpotLightSimulator spot = Common(out raiser);
		GarageCar.HiRes(Sprite("Engine Bay", null, 0f, 0.5f, 9f, 5f, 0));
		GameObject manager = Make.Go("Engine Repair Manager");
		Transform[] left = Cells("Left Engine", -2.8f), right = Cells("Right Engine", 2.8f);
		bool tilt = tiltEngine;
		TrainingGarageEngineRepairSlot[] slots = Enumerable.Range(1, 6).Select(EngineSlot).ToArray();
		Transform[] blocks = Enumerable.Range(1, 6).Select(i => EnginePart(i, tilt)).ToArray();
		TrainingGarageEngineRepairLight light = EngineLight();
		GameObject win = Prefab(Sprite("Win VFX", null, 0f, 0f, 3f, 3f, 20).gameObject);
		if (tilt)
		{
			Make.Add<TrainingGarageEngineRepairManagerAccelerometer>(manager, m =>
			{
				m.wallN = Wall("Wall N", 0f, 4.34f, 10f, 1f);
				m.wallS = Wall("Wall S", 0f, -3.9f, 10f, 1f);
				m.wallW = Wall("Wall W", -5.62f, 0f, 1f, 10f);
				m.wallE = Wall("Wall E", 5.62f, 0f, 1f, 10f);
				m.slotPrefabs = slots;
				m.blockPrefabs = blocks;
				m.leftShapeCells = left;
				m.rightShapeCells = right;
				m.lightPrefab = light;
				m.spotLight = spot;
				m.winVFX = win;
				m.zoomIn = GarageCar.Clip("zoom_in");
				m.zoomOut = GarageCar.Clip("zoom_out");
				m.tutorial = Sprite("Tilt Tutorial", null, 0f, -2f, 2f, 1f, 15).gameObject;
				m.touchEventsRaiser = raiser;
			});
		}
		else
		{
			// The dock of parts slides up from below the screen.
			GameObject dock = Sprite("Parts Dock", null, 0f, -6f, 10f, 1.6f, 5).gameObject;
			Make.Add<TrainingGarageEngineRepairManager>(manager, m =>
			{
				m.dockPositions = Enumerable.Range(1, 6).Select(i => Make.Go("Dock " + i, dock.transform, -3.75f + 1.5f * (i - 1), 0.9f).transform).ToArray();
				m.slotPrefabs = slots;
				m.blockPrefabs = blocks;
				m.leftShapeCells = left;
				m.rightShapeCells = right;
				m.lightPrefab = light;
				m.spotLight = spot;
				m.winVFX = win;
				m.UI = dock;
				m.zoomIn = GarageCar.Clip("zoom_in");
				m.zoomOut = GarageCar.Clip("zoom_out");
			});
		}
	}

	/// <summary>One side of the engine: four cells in a square, top row first.</summary>
	static Transform[] Cells(string name, float x)
	{
		Transform side = Make.Go(name, null, x, 1f).transform;
		return Enumerable.Range(0, 4).Select(i => Make.Go(name + " Cell " + (i + 1), side, i % 2 == 0 ? -0.75f : 0.75f, i < 2 ? 0.75f : -0.75f).transform).ToArray();
	}

	/// <summary>A socket for part n: its collider on InputControlsChild carries the part's tag (a trigger, so tilted parts roll over it).</summary>
	static TrainingGarageEngineRepairSlot EngineSlot(int n)
	{
		SpriteRenderer r = Sprite("Slot " + n, null, 0f, 0f, 1.1f, 1.1f, 1);
		GameObject go = r.gameObject;
		go.layer = Slots;
		go.tag = "EnginePart" + n;
		Make.Add<BoxCollider2D>(go, b => { b.size = new Vector2(1.1f, 1.1f); b.isTrigger = true; });
		TrainingGarageEngineRepairSlot slot = Make.Add<TrainingGarageEngineRepairSlot>(go, s =>
		{
			s.deg0 = s.deg1 = s.deg2 = s.deg3 = new[] { 0f, 90f, 180f, 270f };
			s.successVFX = Prefab(Sprite("Slot Sparkle", null, 0f, 0f, 1f, 1f, 20).gameObject);
		});
		Prefab(go);
		return slot;
	}

	/// <summary>Part n: dragged (drag variant) or a rolling body pushed by the tilt, with its hand hint (tilt variant).</summary>
	static Transform EnginePart(int n, bool tilt)
	{
		SpriteRenderer r = Sprite("Part " + n, null, 0f, 0f, 0.6f, 0.6f, 10);
		GameObject go = r.gameObject;
		go.layer = Controls;
		go.tag = "EnginePart" + n;
		if (tilt)
		{
			Make.Add<CircleCollider2D>(go, c => c.radius = 0.3f);
			Make.Add<Rigidbody2D>(go);
			Make.Add<TrainingGarageEngineRepairShapeAccelerometer>(go, s =>
			{
				s.accelerometerMultiplierX = AnimationCurve.Linear(-1f, -1f, 1f, 1f);
				s.accelerometerMultiplierY = AnimationCurve.Linear(-1f, -1f, 1f, 1f);
			});
			GameObject hand = Sprite("Hand", go.transform, 0.4f, -0.4f, 0.6f, 0.6f, 12).gameObject;
			Make.Add<TrainingGarageEngineRepairShapeTutorial>(go, t => t.handPivot = hand);
		}
		else
		{
			Make.Add<BoxCollider2D>(go, b => b.size = new Vector2(1f, 1f));
			Make.Add<TrainingGarageEngineRepairShape>(go);
		}
		return Prefab(go).transform;
	}

	static TrainingGarageEngineRepairLight EngineLight()
	{
		GameObject go = Sprite("Engine Light", null, 0f, 0f, 0.8f, 0.8f, 1).gameObject;
		SpriteRenderer on = Sprite("Lights On", go.transform, 0f, 0f, 0.8f, 0.8f, 2);
		TrainingGarageEngineRepairLight light = Make.Add<TrainingGarageEngineRepairLight>(go, l => l.lightsOn = on);
		Prefab(go);
		return light;
	}

	static BoxCollider2D Wall(string name, float x, float y, float w, float h)
	{
		return Make.Add<BoxCollider2D>(Make.Go(name, null, x, y), b => b.size = new Vector2(w, h));
	}

	// ---- Vehicle maintenance ----

	public static void VehicleManteinance()
	{
		TouchEventsRaiser raiser;
		SpotLightSimulator spot = Common(out raiser);
		GameObject go = Make.Go("Manteinance Manager");
		Make.Add<AudioSource>(go, a => a.clip = GarageCar.Clip("engine_running", 2f));
		TrainingGarageVehicleMantainanceManager m = Make.Add<TrainingGarageVehicleMantainanceManager>(go);
		m.spotLight = spot;
		m.coffer = GarageCar.HiRes(Sprite("Engine Coffer", null, 0f, 0f, 10f, 7f, 0));
		m.pistonRowLeft = new[] { Piston("L1", -4.2f), Piston("L2", -3.4f) };
		m.pistonRowRight = new[] { Piston("R1", 3.4f), Piston("R2", 4.2f) };
		m.pistonRowLeftLedOk = Led("Left Pistons Led OK", -3.8f, 2.6f, false);
		m.pistonRowLeftLedKo = Led("Left Pistons Led KO", -3.8f, 2.6f, true);
		m.pistonRowRightLedOk = Led("Right Pistons Led OK", 3.8f, 2.6f, false);
		m.pistonRowRightLedKo = Led("Right Pistons Led KO", 3.8f, 2.6f, true);
		m.oilLedOk = Led("Oil Led OK", -0.6f, 3.2f, false);
		m.oilLedKo = Led("Oil Led KO", -0.6f, 3.2f, true);
		m.waterLedOk = Led("Water Led OK", 0.6f, 3.2f, false);
		m.waterLedKo = Led("Water Led KO", 0.6f, 3.2f, true);
		m.rust = new[] { Rust(1, -1.2f, 1.5f), Rust(2, 0f, 1.9f), Rust(3, 1.2f, 1.5f) };
		m.cogwheels = new[] { -1.2f, 0f, 1.2f }.Select((x, i) => Make.Add<ConstantRotation>(Sprite("Cogwheel " + (i + 1), null, x, 1.7f, 1f, 1f, 1).gameObject, c => c.degreesPerSeconds = 0f)).ToArray();
		m.cogwheelsSparks = m.cogwheels.Select(c => Make.Add<ParticleSystem>(Make.Go("Sparks", c.transform))).ToArray();
		m.fluids = new[] { Fluid("Oil", -2.2f), Fluid("Water", 0.4f) };
		m.oilBottle = m.fluids[0].gameObject;
		m.waterBottle = m.fluids[1].gameObject;
		m.key = Touchable("Ignition Key", null, 2.2f, 0.3f, 0.8f, 0.8f).gameObject.AddComponent<ClickListener>();
		m.key.identity = "Key";
		Make.Add<Animator>(Make.Go("Key Animation", m.key.transform));
		m.tutorialBottles = Tutorial("Bottles Tutorial", -1.8f, -1.6f);
		m.tutorialPistons = Tutorial("Pistons Tutorial", -3.8f, 0.8f);
		m.tutorialCogwheels = Tutorial("Cogwheels Tutorial", 0f, 1f);
		m.engineStart = GarageCar.Clip("engine_start");
		m.winSound = GarageCar.Clip("win");
		m.zoomIn = GarageCar.Clip("zoom_in");
		m.zoomOut = GarageCar.Clip("zoom_out");
	}

	/// <summary>A piston standing in its cylinder: seated at the cylinder's origin (local y 0), started one unit up; the
	/// cylinder's base lies below the seat, so a drag to it pushes the piston all the way down.</summary>
	static TrainingGarageManteinancePiston Piston(string name, float x)
	{
		Transform cylinder = Sprite("Cylinder " + name, null, x, -1.2f, 0.7f, 0.4f, 1).transform;
		Sprite("Cylinder " + name + " Base", cylinder, 0f, -0.6f, 0.7f, 0.6f, 1);
		SpriteRenderer shadow = Sprite("Piston " + name + " Shadow", cylinder, 0f, 0.1f, 0.6f, 0.2f, 1);
		TrainingGarageManteinancePiston p = Make.Add<TrainingGarageManteinancePiston>(Touchable("Piston " + name, cylinder, 0f, 1f, 0.6f, 1.2f).gameObject);
		p.shadow = shadow;
		p.pistonOK = GarageCar.Clip("piston_ok");
		p.pistonKO = GarageCar.Clip("piston_ko");
		return p;
	}

	static SpriteRenderer Led(string name, float x, float y, bool on)
	{
		SpriteRenderer r = Sprite(name, null, x, y, 0.3f, 0.3f, 3);
		r.enabled = on;
		if (on) Make.Add<BlinkLight>(r.gameObject);
		return r;
	}

	static TrainingGarageRustManteinance Rust(int n, float x, float y)
	{
		SpriteRenderer r = Touchable("Rust " + n, null, x, y, 0.8f, 0.8f, 4);
		return Make.Add<TrainingGarageRustManteinance>(r.gameObject, s =>
		{
			s.tapFeedback = Prefab(Sprite("Tap Feedback", null, 0f, 0f, 0.4f, 0.4f, 20).gameObject);
			s.sparks = Prefab(Make.Go("Rust Sparks", null, 0f, 0f, typeof(ParticleSystem)));
			s.derust = GarageCar.Clip("derust");
		});
	}

	/// <summary>A bottle and its tank: the bottle pours once dragged to the tank (past the pouring point above it); the
	/// tank's gauge shows the fill through its material's cutoff.</summary>
	static TrainingGarageFluidManteinance Fluid(string name, float tankX)
	{
		Transform tank = Sprite(name + " Tank", null, tankX, -2.6f, 1.2f, 1f, 1).transform;
		MeshRenderer gauge = Make.Add<MeshRenderer>(Make.Go(name + " Gauge", tank, 0f, 0f, typeof(MeshFilter)));
		gauge.material = new Material(Shader.Find("Unlit/Transparent Cutout"));
		SpriteRenderer bottle = Touchable(name + " Bottle", null, tankX - 1.4f, -2.4f, 0.6f, 1f, 5);
		Make.Add<AudioSource>(bottle.gameObject, a => { a.clip = GarageCar.Clip("pour"); a.loop = true; });
		SpriteRenderer glow = Sprite(name + " Bottle Glow", bottle.transform, 0f, 0f, 0.8f, 1.2f, 4);
		glow.enabled = false;
		return Make.Add<TrainingGarageFluidManteinance>(bottle.gameObject, f =>
		{
			f.fluidID = name.ToLowerInvariant();
			f.plug = Sprite(name + " Cap", bottle.transform, 0f, 0.55f, 0.3f, 0.15f, 6).gameObject;
			f.fluid = Make.Add<ParticleSystem>(Make.Go(name + " Pour", bottle.transform, 0f, 0.6f));
			f.exceed = Make.Add<ParticleSystem>(Make.Go(name + " Overflow", tank, 0f, 0.5f));
			f.indicator = gauge;
			f.targetPosition = new Vector3(tankX - 0.3f, -1.4f, 0f);
			f.glow = glow;
			f.fluidSelect = GarageCar.Clip("fluid_select");
		});
	}

	static GameObject Tutorial(string name, float x, float y)
	{
		GameObject go = Sprite(name, null, x, y, 0.8f, 0.8f, 15).gameObject;
		go.SetActive(false);
		return go;
	}

	// ---- Light repair ----

	/// <summary>The board's cell (row, column) on the screen: rows run down from A, columns right from 1.</summary>
	public static string CellName(int row, int column)
	{
		return "Cell " + (char)('A' + row) + (column + 1);
	}

	public static void LightRepair()
	{
		TouchEventsRaiser raiser;
		SpotLightSimulator spot = Common(out raiser);
		GameObject go = Make.Go("Light Repair Manager");
		TrainingGarageLightRepairManager m = Make.Add<TrainingGarageLightRepairManager>(go);
		m.swipeHandler = Make.Add<SwipeHandler>(go);
		m.spotLight = spot;
		m.coffer = new[] { GarageCar.HiRes(Sprite("Light Housing", null, 0f, 0f, 10f, 7f, 0)) };
		Transform board = Make.Go("Board", null, -1f, 0f).transform;
		m.checkerboardCells = new Transform[36];
		for (int i = 0; i < 36; i++)
			m.checkerboardCells[i] = Make.Go(CellName(i / 6, i % 6), board, -2.5f + i % 6, 2.5f - i / 6).transform;

		// Links are (row step, column step); a turn of 90 degrees counterclockwise takes (r, c) to (-c, r).
		Vector2 n = new Vector2(-1, 0), s = new Vector2(1, 0), w = new Vector2(0, -1), e = new Vector2(0, 1);
		m.wireI = Wire("Wire I", new[] { w, e }, new[] { n, s }, new[] { e, w }, new[] { s, n });
		m.wireL = Wire("Wire L", new[] { n, e }, new[] { w, n }, new[] { s, w }, new[] { e, s });
		Vector2[] all = { n, e, s, w };
		m.wireX = Wire("Wire X", all, all, all, all);

		// The batteries in the corners, in the order (0,0), (0,5), (5,0), (5,5); each has a lead to its side and one
		// up or down, and the manager keeps the one the path needs.
		string[] corners = { "NW", "NE", "SW", "SE" };
		m.batteries = new WireTile[4];
		for (int b = 0; b < 4; b++)
		{
			Transform cell = m.checkerboardCells[(b < 2 ? 0 : 30) + (b % 2 == 0 ? 0 : 5)];
			GameObject battery = Sprite("Battery " + corners[b], board, cell.localPosition.x, cell.localPosition.y, 0.9f, 0.9f, 2).gameObject;
			WireTile t = Make.Add<WireTile>(battery, x => x.type = TrainingGarage.TileType.Source);
			t.batteryWireSide = Sprite("Battery Wire Side", battery.transform, b % 2 == 0 ? 0.4f : -0.4f, 0f, 0.3f, 0.1f, 1).gameObject;
			t.batteryWireVertical = Sprite("Battery Wire Vertical", battery.transform, 0f, b < 2 ? -0.4f : 0.4f, 0.1f, 0.3f, 1).gameObject;
			m.batteries[b] = t;
		}

		// The lamp in the middle of the board and its six cables: (2,2) west, (3,2) west, (3,2) south, (3,3) south,
		// (3,3) east, (2,3) east.
		m.targetLight = Sprite("Lamp Light", board, 0f, 0f, 1.6f, 1.6f, 8);
		m.targetLight.enabled = false;
		Sprite("Lamp", board, 0f, 0f, 1.4f, 1.4f, 7);
		float[][] cables = { new[] { -1f, 0.5f }, new[] { -1f, -0.5f }, new[] { -0.5f, -1f }, new[] { 0.5f, -1f }, new[] { 1f, -0.5f }, new[] { 1f, 0.5f } };
		m.lightCables = cables.Select((c, i) =>
		{
			GameObject cable = Make.Go("Lamp Cable " + (i + 1), board, c[0], c[1]);
			Sprite("Cable Light", cable.transform, 0f, 0f, 0.4f, 0.1f, 3).enabled = false;
			return cable;
		}).ToArray();
		m.lightCableW = m.lightCables[0];
		m.lightCableSW = m.lightCables[2];
		m.lightCableSE = m.lightCables[3];
		m.lightCableE = m.lightCables[5];

		// The switch: tapped, or swiped down.
		m.battterySwitch = Touchable("Battery Switch", null, 4f, -1f, 1f, 1.6f, 3).gameObject.AddComponent<ClickListener>();
		m.battterySwitch.identity = "Switch";
		m.batterySwitchFill = Sprite("Switch Fill", m.battterySwitch.transform, 0f, 0f, 0.6f, 1.2f, 4);
		m.batterySwitchFill.color = Color.red;
		m.batterySwitchGrip = Sprite("Switch Grip", m.battterySwitch.transform, 0f, 0.2f, 0.8f, 0.4f, 5).gameObject;

		m.winVFX = Prefab(Sprite("Win VFX", null, 0f, 0f, 3f, 3f, 20).gameObject);
		m.sparks = Prefab(Make.Go("Sparks", null, 0f, 0f, typeof(ParticleSystem)));
		// In front of everything while a test of the circuit runs, so no tile turns meanwhile.
		m.blockingScreen = Make.Add<BoxCollider2D>(Make.Go("Blocking Screen", null, 0f, 0f), b => { b.size = new Vector2(10.24f, 7.68f); b.enabled = false; });
		m.blockingScreen.gameObject.layer = Controls;
		m.blockingScreen.transform.position = new Vector3(0f, 0f, -1f);
		m.click = GarageCar.Clip("click");
		m.lampOn = GarageCar.Clip("lamp_on");
		m.zoomIn = GarageCar.Clip("zoom_in");
		m.zoomOut = GarageCar.Clip("zoom_out");
	}

	/// <summary>A wire tile prefab: its open sides at each turn, a dark cable and the lit cable ("light") over it, and a
	/// collider that takes taps to turn it.</summary>
	static WireTile Wire(string name, Vector2[] o0, Vector2[] o90, Vector2[] o180, Vector2[] o270)
	{
		GameObject go = Touchable(name, null, 0f, 0f, 0.95f, 0.95f, 1).gameObject;
		Sprite("Cable", go.transform, 0f, 0f, 0.9f, 0.2f, 2);
		Sprite("Cable Light", go.transform, 0f, 0f, 0.9f, 0.2f, 3);
		Make.Add<ClickListener>(go, c => c.identity = "Wire");
		WireTile t = Make.Add<WireTile>(go, x =>
		{
			x.o0 = o0; x.o90 = o90; x.o180 = o180; x.o270 = o270;
			x.rotationSound = GarageCar.Clip("rotate");
		});
		Prefab(go);
		return t;
	}
}
