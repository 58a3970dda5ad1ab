// The Training Garage's car prefabs as the project's car assets hold them: a TrainingGarageCar with its body, wheels
// (blurred wheel sprites under a ShakeRotation, the two rims), the spots where trouble signs stand, the stencil
// renderers and their locator, the dirt and crack slots, two inflatable tyres with their leaks, the shadow, the
// highlight lines and the engine sound. The garage's own layer names are set here too, as the tag manager would,
// and the six trouble sign prefabs every TrainingGarageGameManager holds (Signs). Every garage scene reads the same
// car prefabs through TrainingGarageRegistry.carPrefabs, which the car pick scene's TrainingGarageCarPick fills.
using UnityEngine;

public static class GarageCar
{
	// The project's garage layers (the tag manager's user layers).
	public const int InputControls = 17, InputControlsChild = 18, Tyre = 19, TyrePuncture = 20, Paintable = 21, Scratch = 22, Dirt = 23;

	/// <summary>Names the garage layers; every garage scene builder calls this first.</summary>
	public static void NameLayers()
	{
		LayerMask.SetLayerName(InputControls, "InputControls");
		LayerMask.SetLayerName(InputControlsChild, "InputControlsChild");
		LayerMask.SetLayerName(Tyre, "Tyre");
		LayerMask.SetLayerName(TyrePuncture, "TyrePuncture");
		LayerMask.SetLayerName(Paintable, "Paintable");
		LayerMask.SetLayerName(Scratch, "Scratch");
		LayerMask.SetLayerName(Dirt, "Dirt");
	}

	/// <summary>A blank placeholder sprite of the given size in world units (20 pixels a unit).</summary>
	public static Sprite Sprite(string name, float width, float height)
	{
		int w = Mathf.Max(1, Mathf.RoundToInt(width * 20f)), h = Mathf.Max(1, Mathf.RoundToInt(height * 20f));
		Sprite s = UnityEngine.Sprite.Create(new Texture2D(w, h) { name = name }, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f), 20f);
		s.name = name;
		return s;
	}

	/// <summary>An object with a sprite renderer showing a placeholder of that size.</summary>
	public static SpriteRenderer SpriteGo(string name, Transform parent, float x, float y, float width, float height, int order = 0)
	{
		GameObject go = Make.Go(name, parent, x, y);
		return Make.Add<SpriteRenderer>(go, r => { r.sprite = Sprite(name, width, height); r.sortingLayerName = "Scene"; r.sortingOrder = order; });
	}

	/// <summary>Gives a large sprite (a background, the car body) its AdaptiveTexture, which swaps in "NAME_h.png" from the
	/// high-resolution server; the placeholders have 20 pixels a unit where the garage art has the default 300.</summary>
	public static SpriteRenderer HiRes(SpriteRenderer r)
	{
		Make.Add<AdaptiveTexture>(r.gameObject, a => a.originalPixelToUnits = 20f);
		return r;
	}

	/// <summary>A clip of that length, standing in for a sound asset.</summary>
	public static AudioClip Clip(string name, float length = 1f)
	{
		return new AudioClip { name = name, length = length };
	}

	/// <summary>The cars to pick from, as prefabs: id, body colour and the repaint colour the body already has.</summary>
	public static TrainingGarageCar[] Build()
	{
		NameLayers();
		return new[]
		{
			Car("Car 1 (Van)", 1, new Color(0.2f, 0.5f, 0.9f), 1),
			Car("Car 2 (Truck)", 2, new Color(0.95f, 0.4f, 0f), 2),
			Car("Car 3 (Racer)", 3, new Color(0.6f, 0f, 0f), 0),
		};
	}

	static TrainingGarageCar Car(string name, int id, Color color, int symerexColor)
	{
		SpriteRenderer body = HiRes(SpriteGo(name, null, 0f, 0f, 4f, 2f, 2));
		body.color = color;
		GameObject go = body.gameObject;
		Make.Add<AudioSource>(go, a => { a.clip = Clip("engine", 2f); a.loop = true; });
		TrainingGarageCar car = Make.Add<TrainingGarageCar>(go);
		car.ID = id;
		car.carColor = color;
		car.symerexColor = symerexColor;
		car.engineStop = Clip("engine_stop");
		car.smallAsset = Sprite(name + " small", 2f, 1f);
		car.smallAsset2 = Sprite(name + " small lines", 2f, 1f);
		Transform t = go.transform;

		// Blurred wheels shown only while driving, and the rims that spin.
		GameObject shake = Make.Go("Body Shake", t, 0f, 0f, typeof(ShakeRotation));
		SpriteGo("Wheel Blur (Rear)", shake.transform, -1.3f, -1f, 0.9f, 0.9f, 4);
		SpriteGo("Wheel Blur (Front)", shake.transform, 1.3f, -1f, 0.9f, 0.9f, 4);
		SpriteGo("Rim (Rear)", t, -1.3f, -1f, 0.5f, 0.5f, 5);
		SpriteGo("Rim (Front)", t, 1.3f, -1f, 0.5f, 0.5f, 5);
		SpriteGo("smallAsset2", t, 0f, 0f, 4f, 2f, 3);
		Make.Add<PulseHiglight>(SpriteGo("Highlight Lines", t, 0f, 0.2f, 3.8f, 0.2f, 3).gameObject);
		SpriteGo("Shadow", t, 0f, -1.5f, 4.4f, 0.4f, 0).gameObject.AddComponent<CarShadow>();

		// Where the trouble signs stand.
		car.spotTyre = Make.Go("Spot Tyre", t, 1.3f, -0.2f).transform;
		car.spotChassis = Make.Go("Spot Chassis", t, -0.4f, 0.6f).transform;
		car.spotEngine = Make.Go("Spot Engine", t, 1.2f, 0.9f).transform;
		car.spotLight = Make.Go("Spot Light", t, 1.9f, 0.3f).transform;

		// Stencils: the back and front paint places, and the locator the outlines follow.
		car.stencilsLocator = Make.Go("Stencils Locator", t).transform;
		car.backStencilRenderer = SpriteGo("Back Stencil", t, -1f, 0.1f, 1.2f, 0.8f, 6);
		car.backStencilRenderer.sprite = null;
		car.frontStencilRenderer = SpriteGo("Front Stencil", t, 1f, 0.1f, 1.2f, 0.8f, 6);
		car.frontStencilRenderer.sprite = null;

		// Slots where the chassis game puts dirt and scratches.
		car.dirt = new Transform[4];
		car.cracks = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			car.dirt[i] = Make.Go("Dirt Slot " + (char)('A' + i), t, -1.5f + i, -0.3f).transform;
			car.cracks[i] = Make.Go("Crack Slot " + (char)('A' + i), t, -1.5f + i, 0.4f).transform;
		}

		car.rearTyre = TyreGo("Tyre (Rear)", t, -1.3f);
		car.frontTyre = TyreGo("Tyre (Front)", t, 1.3f);
		return Engine.MakePrefab(go).GetComponent<TrainingGarageCar>();
	}

	/// <summary>An inflatable tyre: its sprite, its glow, and three leaks (particle systems named with their index only).</summary>
	static Transform TyreGo(string name, Transform car, float x)
	{
		GameObject go = Make.Go(name, car, x, -1f);
		go.layer = Tyre;
		// The tyre repair turns on what is so tagged, and its pump finds the tyres by the tag.
		go.tag = "EnableInTyreRepair";
		Make.Add<CircleCollider2D>(go, c => c.radius = 0.5f);
		Tyre tyre = Make.Add<Tyre>(go);
		tyre.tyreSprite = SpriteGo("Tyre Sprite", go.transform, 0f, 0f, 1f, 1f, 1).transform;
		tyre.deflated = Sprite("tyre_deflated", 1f, 0.8f);
		tyre.patch = new[] { Sprite("patch", 0.2f, 0.2f) };
		tyre.patchPositioned = Clip("patch_positioned");
		tyre.explosion = Clip("explosion");
		SpriteRenderer glow = SpriteGo("Highlight", go.transform, 0f, 0f, 1.2f, 1.2f, 0);
		glow.enabled = false;
		for (int i = 0; i < 3; i++)
		{
			float a = i * 2.1f;
			GameObject leak = Make.Go("Leak" + i, go.transform, Mathf.Cos(a) * 0.4f, Mathf.Sin(a) * 0.4f);
			leak.layer = TyrePuncture;
			Make.Add<ParticleSystem>(leak);
			Make.Add<AudioSource>(leak, s => { s.clip = Clip("air_leak"); s.loop = true; });
			Make.Add<CircleCollider2D>(leak, c => c.radius = 0.15f);
			Make.Add<TyrePunctureFixerButton>(leak);
		}
		return go.transform;
	}

	/// <summary>Sets a manager's six sign prefabs. A sign's triangle (named after its game, e.g. "TyreRepairSign")
	/// takes the tap on the Default layer once it has dropped.</summary>
	public static void Signs(TrainingGarageGameManager manager)
	{
		manager.tyreSign = Sign(TrainingGarage.Game.TyreRepair);
		manager.chassisSign = Sign(TrainingGarage.Game.ChassisRepair);
		manager.lightSign = Sign(TrainingGarage.Game.LightRepair);
		manager.engineSign = Sign(TrainingGarage.Game.EngineRepair);
		manager.repaintSign = Sign(TrainingGarage.Game.Repaint);
		manager.manteinanceSign = Sign(TrainingGarage.Game.VehicleManteinance);
	}

	static TraininggarageMiniGameButton Sign(TrainingGarage.Game game)
	{
		GameObject go = Make.Go(game + " Sign");
		go.tag = "Sign";
		SpriteRenderer triangle = SpriteGo(game + "Sign", go.transform, 0f, 0f, 1f, 0.9f, 10);
		Make.Add<BoxCollider2D>(triangle.gameObject, c => { c.size = new Vector2(1f, 0.9f); c.enabled = false; });
		Make.Add<TrainingGarageMiniGameInputHandler>(triangle.gameObject);
		SpriteRenderer icon = SpriteGo("Icon", triangle.transform, 0f, 0f, 0.5f, 0.5f, 11);
		TraininggarageMiniGameButton sign = Make.Add<TraininggarageMiniGameButton>(go, b =>
		{
			b.triangle = triangle.gameObject;
			b.iconCanvas = icon;
			b.icon = Sprite(game + " icon", 0.5f, 0.5f);
			b.shadow = SpriteGo("Shadow", go.transform, 0f, 0f, 0.8f, 0.2f, 1).transform;
			b.drop = Clip("sign_drop");
			b.pull = Clip("sign_pull");
		});
		return Engine.MakePrefab(go).GetComponent<TraininggarageMiniGameButton>();
	}
}
