// The hotspot game's scenes, 2D sprites under the main camera with a TouchEventsRaiser over the project's
// "InputControls" layer. "DorriBexHotspotEditor": DorriBexHotspotControls with the picture canvas (its pin template:
// name field, drag arrows, edit and delete icons), the frame, the tutorial text, the tool bar of
// DorriBexHotspotUIManager (gallery, camera and pin tools) with its two picture sliders (the bundled pictures; the
// camera-roll photos with the take-picture and album buttons, each photo with its delete control), the album picker,
// the save (options) button, the exit button, and the pin-bounds, title and exit pop-ups and the end screen as
// templates. "DorriBexHotspotPlayer": DorriBexHotspotPlayerControls with the picture, the title and subtitle, the card
// pile, the spot and card templates, the sounds and the end screen template.
using System.Collections.Generic;
using UnityEngine;

public static class HotspotScenes
{
	// The project's layers (the tag manager's user layers), as the garage scenes name them.
	const int InputControls = GarageCar.InputControls, InputControlsChild = GarageCar.InputControlsChild;
	/// <summary>The picture's centre: the pins' drag bounds (x ±2.235, y -1.32..2.03) are its edges.</summary>
	static readonly Vector3 PictureCentre = new Vector3(0f, 0.355f, 0f);

	static void Start2D()
	{
		LayerMask.SetLayerName(InputControls, "InputControls");
		LayerMask.SetLayerName(InputControlsChild, "InputControlsChild");
		// First, so it raises the touches before the pins, canvas and sliders read them in the same frame.
		Make.Add<TouchEventsRaiser>(Make.Go("_TouchEvents")).touchElements = 1 << InputControls;
		Make.MainCamera();
	}

	public static void BuildEditor()
	{
		Start2D();
		DorriBexHotspotControls controls = Make.Add<DorriBexHotspotControls>(Make.Go("_HotspotControls"));
		List<ClickListener> listeners = new List<ClickListener>();
		controls.background = Sprite("Background", null, 0f, 0f, 10.24f, 7.68f, 5f);

		DorriBexHotspotUIManager ui = ToolBar(listeners);
		controls.uiManager = ui;

		GameObject picture = Make.Go("ChosenImage", null, PictureCentre.x, PictureCentre.y);
		picture.layer = InputControls;
		controls.chosenImageRenderer = Make.Add<SpriteRenderer>(picture);
		Make.Add<BoxCollider2D>(picture, b => b.size = new Vector2(4.47f, 3.35f));
		controls.chosenImage = Make.Add<DorriBexHotspotImageCanvas>(picture, c => { c.uiManager = ui; c.hotspotPrefab = Pin(); });

		GameObject frame = Make.Go("Frame", null, PictureCentre.x, PictureCentre.y);
		frame.transform.position = PictureCentre + Vector3.forward * 0.1f;
		Make.Add<MeshFilter>(frame);
		Make.Add<MeshRenderer>(frame);
		controls.frame = Make.Add<Scale9Sprite>(frame, s => s.scale9Texture = new Texture2D(4, 4));
		controls.txtTutorial = Text("Tutorial", null, "", -3f, 3f, true).GetComponent<WrapTextMesh>();

		ClickListener options = Button("OptionsButton", null, "options", 4.5f, 3.2f, 0.35f);
		controls.optionsIcon = options.GetComponent<SpriteRenderer>();
		listeners.Add(options);
		controls.exitButton = ExitButton().transform;

		controls.gallerySlider = ui.gallerySlider.GetComponent<DorriBexHotspotImageSlider>();
		controls.photoSlider = ui.photoSlider.GetComponent<DorriBexHotspotImageSlider>();
		listeners.Add(controls.photoSlider.mainButton.GetComponent<ClickListener>());
		listeners.Add(controls.photoSlider.galleryButton.GetComponent<ClickListener>());
		controls.clickListeners = listeners.ToArray();
		controls.cameraModule = PicturePrefabs.CameraModule();
		Make.Add<PromptGalleryPicture>(Make.Go("_PromptGalleryPicture")).receiver = ui.photoSlider;

		controls.pinBoundsPopUp = PopUp("PinBoundsPopUp", false).GetComponent<PopUp>();
		controls.optionsPopup = controls.pinBoundsPopUp;
		controls.titlePopup = PopUp("TitlePopUp", true).GetComponent<PopUpInput>();
		controls.endScreen = Make.Add<DorriBexHotspotEndScreen>(EndScreen("EndScreen", "play", "new", "share"));
		controls.endScreen.buttons = controls.endScreen.GetComponentsInChildren<ClickListener>();
		controls.endScreen.txtSummary = Make.Child(controls.endScreen.gameObject, "Summary").GetComponent<TextMesh>();
	}

	/// <summary>The tool bar: the gallery, camera and pin tools (ClickListeners whose children are the outline and the
	/// icon), the tool pointer, and under them the two picture sliders.</summary>
	static DorriBexHotspotUIManager ToolBar(List<ClickListener> listeners)
	{
		GameObject bar = Make.Go("ToolBar", null, 0f, -3.65f);
		DorriBexHotspotUIManager ui = Make.Add<DorriBexHotspotUIManager>(bar);
		SpriteRenderer[] outlines = new SpriteRenderer[3], icons = new SpriteRenderer[3];
		string[] tools = { "gallery", "camera", "hotspot" };
		for (int i = 0; i < tools.Length; i++)
		{
			ClickListener tool = Button(char.ToUpper(tools[i][0]) + tools[i].Substring(1) + "Tool", bar.transform, tools[i], i - 1f, 0.25f, 0.3f);
			outlines[i] = Sprite("Outline", tool.transform, 0f, 0f, 0.7f, 0.7f, 0.01f);
			outlines[i].enabled = false;
			icons[i] = Sprite("Icon", tool.transform, 0f, 0f, 0.5f, 0.5f, -0.01f);
			listeners.Add(tool);
		}
		ui.galleryOutline = outlines[0]; ui.cameraOutline = outlines[1]; ui.hotspotOutline = outlines[2];
		ui.galleryIcon = icons[0]; ui.cameraIcon = icons[1]; ui.hotspotIcon = icons[2];
		ui.toolPointer = Make.Go("ToolPointer", bar.transform, -5f, 0.65f);

		// Bundled pictures are 4 by 3 pixels (100 a unit) and photos 312 by 234 (70 a unit): each thumbnail is scaled
		// to about 1.1 units wide, with its collider the size of its picture.
		ui.gallerySlider = Slider("GallerySlider", bar.transform, Thumbnail("Thumbnail", new Vector2(0.04f, 0.03f), 28f, false), false).gameObject;
		DorriBexHotspotImageSlider photos = Slider("PhotoSlider", bar.transform, Thumbnail("PhotoThumbnail", new Vector2(4.457f, 3.343f), 0.25f, true), true);
		photos.mainButton = Button("TakePictureButton", photos.transform, "takepicture", 0.45f, 0.22f, 0.2f).transform;
		photos.galleryButton = Button("AlbumButton", photos.transform, "promptalbum", 0.45f, -0.22f, 0.2f).transform;
		foreach (Transform button in new[] { photos.mainButton, photos.galleryButton })
		{
			button.localPosition += Vector3.back * 0.5f;
			Make.Add<ScreenAnchor>(button.gameObject).distanceFromBorder = new Vector2(0.7f, 0f);
		}
		ui.photoSlider = photos.gameObject;
		return ui;
	}

	static DorriBexHotspotImageSlider Slider(string name, Transform bar, SpriteRenderer thumbnail, bool photos)
	{
		GameObject go = Make.Go(name, bar, -3f, -0.85f);
		go.layer = InputControls;
		// Wide enough to be dragged anywhere along the strip when it is longer than the screen.
		Make.Add<BoxCollider2D>(go, b => b.size = new Vector2(20.5f, 0.9f));
		Make.Add<ScreenAnchor>(go).distanceFromBorder = new Vector2(0.3f, 0f);
		return Make.Add<DorriBexHotspotImageSlider>(go, s => { s.imageThumbnail = thumbnail; s.shiftByOne = photos; });
	}

	/// <summary>A slider thumbnail: its sprite is set by the slider; a photo's first child is its delete control.</summary>
	static SpriteRenderer Thumbnail(string name, Vector2 size, float scale, bool photo)
	{
		GameObject go = Make.Go(name);
		go.layer = InputControlsChild;
		go.transform.localScale = Vector3.one * scale;
		SpriteRenderer renderer = Make.Add<SpriteRenderer>(go);
		Make.Add<BoxCollider2D>(go, b => b.size = size);
		Make.Add<ClickListener>(go).identity = "picture";
		if (photo)
		{
			ClickListener delete = Button("DeletePhoto", go.transform, "deletephoto", size.x * 0.4f, size.y * 0.4f, 0.2f);
			delete.gameObject.layer = InputControlsChild;
			delete.transform.localScale = Vector3.one / scale;
			delete.transform.localPosition += Vector3.back * 0.4f;
			delete.gameObject.SetActive(false);
		}
		Engine.MakePrefab(go);
		return renderer;
	}

	/// <summary>The editor's pin: its circle on InputControls, the name field, the drag arrows and the edit and delete icons (hidden).</summary>
	static DorriBexHotspotPin Pin()
	{
		GameObject go = Make.Go("Hotspot");
		go.layer = InputControls;
		Make.Add<SpriteRenderer>(go, s => s.sprite = Blank(0.4f, 0.4f));
		Make.Add<CircleCollider2D>(go, c => c.radius = 0.2f);
		DorriBexHotspotPin pin = Make.Add<DorriBexHotspotPin>(go);
		GameObject field = Text("NameInput", go.transform, "", 0.9f, 0.45f, false);
		field.layer = InputControls;
		Make.Add<BoxCollider2D>(field, b => b.size = new Vector2(1.6f, 0.4f));
		pin.textInput = Make.Add<TextInputBox>(field, t => t.maxLenght = 20);
		pin.dragArrows = new[] { Sprite("ArrowLeft", go.transform, -0.35f, 0f, 0.2f, 0.2f, 0f), Sprite("ArrowRight", go.transform, 0.35f, 0f, 0.2f, 0.2f, 0f) };
		foreach (SpriteRenderer arrow in pin.dragArrows) arrow.enabled = false;
		pin.editStateIcons = new[] { Button("EditIcon", go.transform, "edit", -0.45f, 0.45f, 0.18f), Button("DeleteIcon", go.transform, "delete", 0.45f, 0.45f, 0.18f) };
		foreach (ClickListener icon in pin.editStateIcons) icon.gameObject.SetActive(false);
		Engine.MakePrefab(go);
		return pin;
	}

	public static void BuildPlayer()
	{
		Start2D();
		BucketSoundMgr sounds = Make.Add<BucketSoundMgr>(Make.Go("_SoundMgr", null, 0f, 0f, typeof(AudioSource)));
		sounds.soundClipsKeys = new List<string> { "error" };
		sounds.soundClips = new List<AudioClip> { new AudioClip { name = "error" } };

		DorriBexHotspotPlayerControls controls = Make.Add<DorriBexHotspotPlayerControls>(Make.Go("_HotspotPlayerControls"));
		Sprite("Background", null, 0f, 0f, 10.24f, 7.68f, 5f);
		GameObject holder = Make.Go("Picture", null, PictureCentre.x, PictureCentre.y);
		controls.image = Make.Add<SpriteRenderer>(Make.Go("Image", holder.transform));
		controls.txtTitle = Text("Title", null, "", -1.5f, 3.5f, false).GetComponent<TextMesh>();
		controls.txtSubtitle = Text("Subtitle", null, "", -2.5f, 2.8f, true).GetComponent<TextMesh>();
		controls.cardStack = Make.Go("CardPile", null, -3.92f, -2.6f).transform;
		controls.card = Card();

		GameObject spot = Make.Go("Spot");
		spot.tag = "Spot";
		spot.layer = InputControls;
		spot.transform.position = Vector3.back;
		Make.Add<CircleCollider2D>(spot, c => c.radius = 0.3f);
		controls.hotspot = Make.Add<ClickListener>(spot);
		Make.Add<DorriBexHotspotPinPlayer>(spot, p => { p.glow = Sprite("Glow", spot.transform, 0f, 0f, 0.6f, 0.6f, 0f); p.card = controls.card; });
		Engine.MakePrefab(spot);

		ExitButton();
		controls.endScreen = Make.Add<DorriBexHotspotEndScreenPlayer>(EndScreen("EndScreen", "play", "new", "share", "delete"));
		controls.endScreen.buttons = controls.endScreen.GetComponentsInChildren<ClickListener>();
		controls.endScreen.txtSummary = Make.Child(controls.endScreen.gameObject, "Summary").GetComponent<TextMesh>();
	}

	/// <summary>A name card: its label, the 9-sliced frame and the anchor to the screen's left edge.</summary>
	static DorriBexHotspotCard Card()
	{
		GameObject go = Make.Go("Card");
		go.transform.position = Vector3.back * 2f;
		Make.Add<MeshFilter>(go);
		Make.Add<MeshRenderer>(go);
		Make.Add<Scale9Sprite>(go, s => { s.scale9Texture = new Texture2D(4, 4); s.widthHeight = new Vector2(2f, 0.6f); });
		Make.Add<ScreenAnchor>(go).distanceFromBorder = new Vector2(1.2f, 0f);
		DorriBexHotspotCard card = Make.Add<DorriBexHotspotCard>(go);
		card.label = Text("Label", go.transform, "", -0.8f, 0.15f, false).GetComponent<TextMesh>();
		Engine.MakePrefab(go);
		return card;
	}

	/// <summary>The back button (ExitGame) with its confirmation pop-up.</summary>
	static ExitGame ExitButton()
	{
		GameObject go = Make.Go("ExitButton", null, -4.6f, 3.3f);
		go.layer = InputControls;
		Make.Add<SpriteRenderer>(go, s => s.sprite = Blank(0.6f, 0.6f));
		Make.Add<BoxCollider2D>(go, b => b.size = new Vector2(0.6f, 0.6f));
		return Make.Add<ExitGame>(go, e => e.confirmBox = PopUp("ExitPopUp", false).GetComponent<PopUp>());
	}

	/// <summary>A pop-up over the scene: a backdrop that stops touches, its message (WrapTextMesh), for a title its
	/// name field (TextInputBox), and the confirm and cancel buttons.</summary>
	internal static GameObject PopUp(string name, bool input)
	{
		GameObject go = Make.Go(name);
		GameObject blocker = Make.Go("Blocker", go.transform);
		blocker.layer = InputControls;
		blocker.transform.localPosition = Vector3.back * 5f;
		Make.Add<BoxCollider2D>(blocker, b => b.size = new Vector2(10.24f, 7.68f));
		Text("Message", go.transform, "", -3f, 1.5f, true).transform.localPosition += Vector3.back * 5.5f;
		if (input)
		{
			GameObject field = Text("TitleInput", go.transform, "", -1.5f, 0.3f, false);
			field.layer = InputControls;
			field.transform.localPosition += Vector3.back * 5.5f;
			Make.Add<BoxCollider2D>(field, b => b.size = new Vector2(4f, 0.6f));
			Make.Add<TextInputBox>(field, t => t.maxLenght = 30);
			Make.Add<PopUpInput>(go);
		}
		else
			Make.Add<PopUp>(go);
		Button("ConfirmButton", go.transform, "confirm", -1f, -1.2f, 0.4f).transform.localPosition += Vector3.back * 5.5f;
		Button("CancelButton", go.transform, "Cancel", 1f, -1.2f, 0.4f).transform.localPosition += Vector3.back * 5.5f;
		return Engine.MakePrefab(go);
	}

	/// <summary>An end screen: a backdrop that stops touches, the summary (x 10, slid in to 0) and the buttons below the
	/// screen (slid up by the script); the share button is tagged ShareButton.</summary>
	static GameObject EndScreen(string name, params string[] buttons)
	{
		GameObject go = Make.Go(name);
		GameObject blocker = Make.Go("Blocker", go.transform);
		blocker.layer = InputControls;
		blocker.transform.localPosition = Vector3.back * 6f;
		Make.Add<BoxCollider2D>(blocker, b => b.size = new Vector2(10.24f, 7.68f));
		Text("Summary", go.transform, "", 10f, 1.5f, true).transform.localPosition += Vector3.back * 7f;
		for (int i = 0; i < buttons.Length; i++)
		{
			ClickListener button = Button(char.ToUpper(buttons[i][0]) + buttons[i].Substring(1) + "Button", go.transform, buttons[i], -3f + 2f * i, -4.6f, 0.5f);
			button.transform.localPosition += Vector3.back * 7f;
			if (buttons[i] == "share") button.tag = "ShareButton";
		}
		return Engine.MakePrefab(go);
	}

	/// <summary>A round button on InputControls: a blank sprite, a circle collider and a ClickListener with that identity.</summary>
	static ClickListener Button(string name, Transform parent, string identity, float x, float y, float radius)
	{
		GameObject go = Make.Go(name, parent, x, y);
		go.layer = InputControls;
		Make.Add<SpriteRenderer>(go, s => s.sprite = Blank(radius * 2f, radius * 2f));
		Make.Add<CircleCollider2D>(go, c => c.radius = radius);
		return Make.Add<ClickListener>(go, l => l.identity = identity);
	}

	static SpriteRenderer Sprite(string name, Transform parent, float x, float y, float width, float height, float z)
	{
		GameObject go = Make.Go(name, parent, x, y);
		go.transform.localPosition += Vector3.forward * z;
		return Make.Add<SpriteRenderer>(go, s => s.sprite = Blank(width, height));
	}

	/// <summary>A text mesh with its renderer, wrapped by WrapTextMesh when asked.</summary>
	static GameObject Text(string name, Transform parent, string text, float x, float y, bool wrap)
	{
		GameObject go = Make.Go(name, parent, x, y);
		go.transform.localPosition += Vector3.back * 0.5f;
		Make.Add<MeshRenderer>(go);
		Make.Add<TextMesh>(go, t => { t.text = text; t.characterSize = 0.2f; });
		if (wrap) Make.Add<WrapTextMesh>(go);
		return go;
	}

	/// <summary>A blank placeholder sprite of that size in world units (100 pixels a unit).</summary>
	static Sprite Blank(float width, float height)
	{
		int w = Mathf.Max(1, Mathf.RoundToInt(width * 100f)), h = Mathf.Max(1, Mathf.RoundToInt(height * 100f));
		return UnityEngine.Sprite.Create(new Texture2D(w, h), new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f), 100f);
	}
}
