// The scene "StoryEditor": the story editor and player. "_EditorCtrl" holds StoryEditor (with its AudioSource) and
// PinchToZoom; under the scene's NGUI root are the current background, the sticker container, the picker toolbar
// (ToolToggle category toggles, the ScrollviewTriangle marker and the elements, backgrounds and balloons grids), the
// page buttons, the page-tools popups (Popup) and the three screens of SCScreenMngr (title input, editor ending,
// player ending). The sticker, background and tutorial-hand prefabs are kept as templates.
using UnityEngine;

public static class StoryEditorScene
{
	/// <summary>The layer of the scene's own UI: UI, as StoryEditor puts the pickers' thumbnails there, so that one
	/// camera sees both and widget depth puts the popups and screens above the thumbnails.</summary>
	const int Layer = Make.UI;
	/// <summary>The stickers' layer, named "ResizableSticker" in the project; the main camera draws it with the background (Default).</summary>
	const int StickerLayer = 12;
	/// <summary>The main camera's mask as StoryEditor sets it back after the cover capture: Default, UI, stickers and layer 18.</summary>
	const int MainMask = 266273;

	public static void Build()
	{
		LayerMask.SetLayerName(StickerLayer, "ResizableSticker");
		GameObject ctrl = Make.Go("_EditorCtrl");
		Make.Add<AudioSource>(ctrl);
		StoryEditor editor = Make.Add<StoryEditor>(ctrl);
		Make.Add<PinchToZoom>(ctrl, p => p.layerMask = 1 << StickerLayer);
		editor.elementSound = new AudioClip { name = "element_talk", length = 1f };
		editor.balloonSound = new AudioClip { name = "balloon_talk", length = 1f };

		GameObject root = Make.UIRoot("UI Root", Layer, 1 << Layer, 5f);
		Camera main = Make.Add<Camera>(Make.Go("Main Camera", root.transform), c =>
		{
			c.orthographicSize = 1f;
			c.nearClipPlane = -10f;
			c.farClipPlane = 10f;
			c.cullingMask = MainMask;
			c.depth = 4f;
		});
		main.gameObject.tag = "MainCamera";
		Make.Add<UICamera>(main.gameObject);

		// The current background: a tap on it closes the toolbar and hides the stickers' edit buttons.
		GameObject bg = Make.Go("CurrBg", root.transform);
		bg.layer = 0;
		Make.Add<UIPanel>(bg);
		editor.currBgTex = Make.Add<UITexture>(bg, t => { t.SetDimensions(1024, 768); t.depth = 0; });
		Make.Add<BoxCollider>(bg, b => b.size = new Vector3(1024f, 768f, 1f));
		Make.Add<AudioSource>(bg);
		UIButton bgButton = Make.Add<UIButton>(bg);
		bgButton.onClick.Add(new EventDelegate(editor, "HideToobar"));
		bgButton.onClick.Add(new EventDelegate(editor, "HideAssetButtons"));
		editor.currentBackground = Make.Add<SCAsset>(bg, a => { a.type = SCAsset.AssetType.Background; a.assetUITex = editor.currBgTex; });
		editor.currentBackground.ta = Make.Fade(bg, 1f, 0f, 0.25f);
		editor.defaultBg = Resources.Load("backgrounds_full/limbo") as Texture2D;
		editor.currBgTex.mainTexture = editor.defaultBg;

		editor.stickerContainer = Make.Go("D&D-Asset_Container", root.transform);
		editor.elementPrefab = Sticker("Element", SCAsset.AssetType.Element, "Character");
		editor.balloonPrefab = Sticker("Balloon", SCAsset.AssetType.Balloon, "Balloon");
		editor.backgroundPrefab = Engine.MakePrefab(BackgroundItem("Background", null).gameObject).GetComponent<SCAsset>();
		editor.tapHandPrefab = TapHand();

		Toolbar(editor, root.transform);
		PagesUI(editor, root.transform);
		editor.popup = Popups(editor, root.transform);
		editor.screenMngr = Screens(editor, root.transform);

		editor.tutorialBtns = new[] { Make.Child(root, "BackgroundsToggle").gameObject, Make.Child(root, "ElementsToggle").gameObject,
			Make.Child(root, "BalloonsToggle").gameObject, editor.pagesToolBtn.gameObject };
		editor.tutorialAssContainer = new[] { editor.backgroundsGrid.transform, editor.elementsGrid.transform, editor.balloonsGrid.transform };
		editor.tutorialTips = new[] { "SCTutorialTip0", "SCTutorialTip1", "SCTutorialTip2", "SCTutorialTip3" };
	}

	/// <summary>A sticker as the pickers and the page hold it: its picture, panel, drag and fade, its tap, and its edit
	/// buttons (remove, flip, resize); a balloon also has its text field.</summary>
	static SCAsset Sticker(string name, SCAsset.AssetType type, string tag)
	{
		GameObject go = Make.Go(name);
		go.layer = StickerLayer;
		go.tag = tag;
		SCAsset a = Make.Add<SCAsset>(go, s => s.type = type);
		a.panel = Make.Add<UIPanel>(go);
		a.assetUITex = Make.Add<UITexture>(go, t => { t.SetDimensions(100, 100); t.depth = 1; t.autoResizeBoxCollider = true; });
		a.coll = Make.Add<BoxCollider>(go, b => b.size = new Vector3(100f, 100f, 1f));
		a.ta = Make.Fade(go, 0f, 1f, 0.25f);
		a.ddi = Make.Add<UIDragDropItem>(go, d => d.restriction = UIDragDropItem.Restriction.Vertical);
		a.dscroll = Make.Add<UIDragScrollView>(go);
		// A tap adds a thumbnail's sticker to the page, selects a placed sticker in the editor (shows its edit buttons),
		// moves the tutorial on, and in the player makes the sticker talk; each of these acts only in its own case.
		UIButton button = Make.Add<UIButton>(go);
		foreach (string method in new[] { "AddIntoScene", "ShowRemoveButton", "EndTutorial", "Talk" })
			button.onClick.Add(new EventDelegate(a, method));
		if (type == SCAsset.AssetType.Balloon)
		{
			a.balloon_UIL = Make.Widget<UILabel>("Text", go.transform, 0f, 0f, 180, 80, 3);
			a.balloon_UIL.gameObject.tag = tag;
			a.balloon_UIL.maxLineCount = 4;
			Make.Add<BoxCollider>(a.balloon_UIL.gameObject, b => b.size = new Vector3(180f, 80f, 1f));
			a.inputText = Make.Add<UIInput>(a.balloon_UIL.gameObject, i => i.label = a.balloon_UIL);
		}
		a.resizeBox = Make.Add<UIDragResize>(Make.Widget<UISprite>("ResizeBox", go.transform, 0f, 0f, 120, 120, 2).gameObject).gameObject;
		a.removeButton = Make.Button("Remove", go.transform, a, "Remove", -60f, 60f, 40, 40).gameObject;
		a.flipButton = Make.Button("Flip", go.transform, a, "Flip", 60f, 60f, 40, 40).gameObject;
		a.scaleButtons = new[] { ScaleHandle("ScaleTopLeft", go.transform, -60f, -60f), ScaleHandle("ScaleBottomRight", go.transform, 60f, -60f) };
		foreach (GameObject b in new[] { a.removeButton, a.flipButton }) b.GetComponent<UISprite>().depth = 5;
		Engine.MakePrefab(go);
		return a;
	}

	static GameObject ScaleHandle(string name, Transform parent, float x, float y)
	{
		UISprite handle = Make.Widget<UISprite>(name, parent, x, y, 40, 40, 5);
		Make.Add<BoxCollider>(handle.gameObject, b => b.size = new Vector3(40f, 40f, 1f));
		Make.Add<UIDragResize>(handle.gameObject);
		return handle.gameObject;
	}

	/// <summary>A background in its picker: a toggle of the backgrounds' group whose tap sets it as the page's
	/// background and moves the tutorial on.</summary>
	static SCAsset BackgroundItem(string name, Transform parent)
	{
		GameObject go = Make.Go(name, parent);
		go.layer = Make.UI;
		go.tag = "Background";
		SCAsset a = Make.Add<SCAsset>(go, s => s.type = SCAsset.AssetType.Background);
		a.assetUITex = Make.Add<UITexture>(go, t => { t.SetDimensions(115, 86); t.depth = 1; t.autoResizeBoxCollider = true; });
		a.coll = Make.Add<BoxCollider>(go, b => b.size = new Vector3(115f, 86f, 1f));
		UIButton button = Make.Add<UIButton>(go);
		button.onClick.Add(new EventDelegate(a, "SetBackground"));
		button.onClick.Add(new EventDelegate(a, "EndTutorial"));
		Make.Add<UIToggle>(go, t => t.group = 2);
		Make.Add<UIDragScrollView>(go);
		return a;
	}

	/// <summary>The tutorial's tapping hand: an animated sprite that would go on the first tap.</summary>
	static GameObject TapHand()
	{
		GameObject go = Make.Go("TapHand");
		go.layer = Layer;
		GameObject hand = Make.Go("Hand", go.transform);
		Make.Add<SpriteRenderer>(hand);
		Make.Add<Animator>(hand);
		Make.Add<DestroyOnFirstTap>(hand);
		return Engine.MakePrefab(go);
	}

	/// <summary>The category toggles (backgrounds, elements, balloons) with their marker, and the sliding toolbar
	/// "T&A" holding one scroll view and grid per category.</summary>
	static void Toolbar(StoryEditor editor, Transform root)
	{
		GameObject tools = Make.Go("Tools", root);
		editor.toggles = tools;
		editor.togglesOverlay = Make.Fade(Make.Widget<UISprite>("TogglesOverlay", root, 0f, -340f, 1024, 90, 0).gameObject, 0f, 1f);

		GameObject bar = Make.Go("T&A", tools.transform, 0f, -230f, typeof(UIPanel), typeof(AudioSource));
		editor.toolbarTp = Make.Add<TweenPosition>(bar, t => { t.from = new Vector3(0f, -500f, 0f); t.to = new Vector3(0f, -230f, 0f); t.duration = 0.3f; t.enabled = false; });
		editor.toolbarTp.onFinished.Add(new EventDelegate(editor, "ToggleOverlayToggles"));
		// The pickers show (and take taps) only within the bar's strip.
		bar.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 1024f, 100f);
		GameObject assets = Make.Go("Asset_Container-Panel", bar.transform);
		editor.backgroundsGrid = Grid("Backgrounds", "Background", assets.transform, 0f);
		editor.elementsGrid = Grid("Elements", "Character", assets.transform, 1f);
		editor.balloonsGrid = Grid("Balloons", "Balloon", assets.transform, 0f);
		SCAsset limbo = BackgroundItem("limbo", editor.backgroundsGrid.transform);
		limbo.assetUITex.mainTexture = editor.defaultBg;
		editor.defaultBackgroundButton = limbo.GetComponent<UIToggle>();
		editor.defaultBackgroundButton.startsActive = true;

		// The toggles' panel is above the thumbnails'.
		GameObject toggleBar = Make.Go("ToggleBar", tools.transform, 0f, -340f, typeof(UIPanel));
		toggleBar.GetComponent<UIPanel>().depth = 10;
		GameObject triangle = Make.Widget<UISprite>("Triangle", toggleBar.transform, -150f, 45f, 30, 20, 3).gameObject;
		TweenPosition triangleTP = Make.Add<TweenPosition>(triangle, t => t.enabled = false);
		TweenScale triangleTS = Make.Add<TweenScale>(triangle, t => { t.from = Vector3.zero; t.to = Vector3.one; t.duration = 0.3f; t.enabled = false; });
		Make.Add<ScrollviewTriangle>(triangle);
		float x = -300f;
		foreach (string[] t in new[] { new[] { "BackgroundsToggle", "Background" }, new[] { "ElementsToggle", "Character" }, new[] { "BalloonsToggle", "Balloon" } })
		{
			UIButton button = Make.Button(t[0], toggleBar.transform, null, null, x, 0f, 120, 80);
			button.gameObject.tag = t[1];
			UIToggle toggle = Make.Add<UIToggle>(button.gameObject, g => g.startsActive = t[1] == "Character");
			ToolToggle tool = Make.Add<ToolToggle>(button.gameObject, g => { g.triangleTP = triangleTP; g.triangleTS = triangleTS; });
			button.onClick.Add(new EventDelegate(tool, "ButtonCallback"));
			toggle.onChange.Add(new EventDelegate(tool, "ToggleState"));
			x += 150f;
		}
	}

	/// <summary>A horizontal scroll view with its grid, tagged by category; only the shown category has scale 1.</summary>
	static GameObject Grid(string name, string tag, Transform parent, float scale)
	{
		GameObject view = Make.Go(name + "View", parent, -420f, 0f, typeof(UIScrollView));
		GameObject grid = Make.Go("Grid", view.transform);
		grid.tag = tag;
		grid.transform.localScale = Vector3.one * scale;
		Make.Add<UIGrid>(grid, g => g.cellWidth = 170f);
		return grid;
	}

	/// <summary>What fades in the player: the back and edit buttons and the page bar (previous, next, page tools,
	/// page counter); and the story's title.</summary>
	static void PagesUI(StoryEditor editor, Transform root)
	{
		GameObject ui = Make.Go("UI", root, 0f, 0f, typeof(UIPanel));
		ui.GetComponent<UIPanel>().depth = 20;
		editor.uiATween = Make.Fade(ui, 1f, 0f, 0.5f);
		editor.storyTitleLabel = Make.Label("StoryTitle", root, "", 0f, 330f);
		editor.storyTitleLabel.enabled = false;
		// The back button and the page tools are wired to the popup once it exists (see Popups).
		Make.Button("BackButton", ui.transform, null, null, -450f, 330f, 100, 80);
		editor.editBtn = Make.Button("EditButton", ui.transform, editor, "StartEditorMode", 450f, 330f, 100, 80).transform;

		GameObject pages = Make.Go("PagesBar", ui.transform);
		editor.prevPageBtn = Make.Button("PrevPage", pages.transform, editor, "PrevPage", -450f, 0f, 100, 100).transform;
		editor.nextPageBtn = Make.Button("NextPage", pages.transform, editor, "NextPage", 450f, 0f, 100, 100).transform;
		Make.Add<UIAnchor>(editor.prevPageBtn.gameObject);
		Make.Add<UIAnchor>(editor.nextPageBtn.gameObject);
		UIButton tools = Make.Button("PagesButton", pages.transform, null, null, 440f, 250f, 100, 80);
		tools.gameObject.tag = "Pages";
		editor.pagesToolBtn = tools.transform;
		GameObject counter = Make.Go("PageCounterBox", pages.transform, 440f, 180f);
		editor.pageCounter = Make.Label("PageCounter", counter.transform, "1/1");
	}

	/// <summary>The popups of Popup: page tools (add, duplicate, remove, end), back to the dashboard, page removal
	/// and share; each blocks the taps behind it.</summary>
	static Popup Popups(StoryEditor editor, Transform root)
	{
		GameObject go = Make.Go("Popups", root, 0f, 0f, typeof(UIPanel), typeof(AudioSource));
		go.GetComponent<UIPanel>().depth = 70;
		Popup popup = Make.Add<Popup>(go, p => p.editor = editor);
		GameObject tools = PopupPanel("PageToolsPopup", go.transform);
		UIToggle[] toggles = new UIToggle[4];
		string[] names = { "1-AddPage", "2-DuplicatePage", "3-RemovePage", "4-EndStory" };
		for (int i = 0; i < names.Length; i++)
		{
			UIButton b = Make.Button(names[i], tools.transform, popup, "SetupConfirmAction", -300f + 200f * i, 60f, 160, 100);
			toggles[i] = Make.Add<UIToggle>(b.gameObject, t => t.group = 3);
		}
		UISprite remove = toggles[2].GetComponent<UISprite>();
		popup.removeSprite = remove;
		popup.removeCollider = remove.GetComponent<BoxCollider>();
		popup.removeText = Make.Label("Caption", remove.transform, "", 0f, 0f, 3);
		popup.toggles = toggles;
		popup.confirmButton = Make.Button("PageToolsConfirm", tools.transform, null, null, -120f, -120f);
		popup.cancelButton = Make.Button("PageToolsCancel", tools.transform, null, null, 120f, -120f);

		GameObject b2c = PopupPanel("BackPopup", go.transform);
		editor.popupB2C = Make.Label("Message", b2c.transform, "popupBack2ContainerApp", 0f, 80f, 3);
		Make.Button("BackConfirm", b2c.transform, editor, "BackToContainerApp", -120f, -80f);
		Make.Button("BackCancel", b2c.transform, popup, "Hide", 120f, -80f);

		GameObject removal = PopupPanel("RemovePopup", go.transform);
		Make.Add<LocalizedLabel>(Make.Label("Message", removal.transform, "SCRemovePage", 0f, 80f, 3).gameObject);
		UIButton removeYes = Make.Button("RemoveConfirm", removal.transform, editor, "RemovePage", -120f, -80f);
		removeYes.onClick.Add(new EventDelegate(popup, "Hide"));
		Make.Button("RemoveCancel", removal.transform, popup, "Hide", 120f, -80f);

		GameObject share = PopupPanel("SharePopup", go.transform);
		Make.Button("ShareClose", share.transform, popup, "Hide", 0f, -80f);
		popup.popups = new[] { tools, b2c, removal, share };

		Make.Child(root.gameObject, "BackButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(popup, "ShowB2C"));
		editor.pagesToolBtn.GetComponent<UIButton>().onClick.Add(new EventDelegate(popup, "ShowPageTools"));
		editor.pagesToolBtn.GetComponent<UIButton>().onClick.Add(new EventDelegate(editor, "ProceedWithTutorialBtn"));
		return popup;
	}

	/// <summary>A full-screen panel whose backdrop catches the taps behind it.</summary>
	static GameObject PopupPanel(string name, Transform parent)
	{
		GameObject go = Make.Go(name, parent);
		UISprite backdrop = Make.Widget<UISprite>("Backdrop", go.transform, 0f, 0f, 1024, 768, 0);
		Make.Add<BoxCollider>(backdrop.gameObject, b => b.size = new Vector3(1024f, 768f, 1f));
		return go;
	}

	/// <summary>SCScreenMngr's screens: the title input (confirm saves the story), the editor ending and the player
	/// ending (edit, replay, home).</summary>
	static SCScreenMngr Screens(StoryEditor editor, Transform root)
	{
		GameObject go = Make.Go("Screens", root, 0f, 0f, typeof(UIPanel));
		go.GetComponent<UIPanel>().depth = 60;
		SCScreenMngr m = Make.Add<SCScreenMngr>(go, s => s.editor = editor);

		GameObject title = PopupPanel("TitleScreen", go.transform);
		m.titleBg = Make.Widget<UITexture>("TitleBg", title.transform, 0f, 100f, 400, 300, 1);
		Make.Add<LocalizedLabel>(Make.Label("Prompt", title.transform, "SCGiveTitle", 0f, 300f, 3).gameObject);
		m.titleInput = Make.Input("TitleInput", title.transform, "", 0f, -100f, 500);
		GameObject buttons = Make.Go("TitleButtons", title.transform, 0f, -220f);
		m.titleBtnsTP = Make.Add<TweenPosition>(buttons, t => { t.from = new Vector3(0f, -220f, 0f); t.to = new Vector3(0f, -180f, 0f); t.duration = 0.3f; t.enabled = false; });
		m.titleConfirmBtn = Make.Button("TitleConfirm", buttons.transform, m, "ShowEditorEnding", -120f, 0f);
		m.titleConfirmBtn.onClick.Add(new EventDelegate(editor, "SaveStory"));
		Make.Button("TitleCancel", buttons.transform, m, "HideAllScreens", 120f, 0f);

		GameObject end = PopupPanel("EditorEnding", go.transform);
		m.endBg = Make.Widget<UITexture>("EndBg", end.transform, 0f, 100f, 400, 300, 1);
		m.storyTitle = Make.Label("Title", end.transform, "", 0f, 300f, 3);
		Make.Button("EndHome", end.transform, editor, "BackToContainerApp", -240f, -200f);
		Make.Button("EndNewStory", end.transform, editor, "CreateNewStory", 0f, -200f);
		Make.Button("EndEditAgain", end.transform, m, "HideAllScreens", 240f, -200f);
		m.storyEditorFinalShare_Button0 = Make.Button("EndShare", end.transform, editor.popup, "ShowShare", 0f, -300f);
		m.shareLbl0 = Make.Label("Caption", m.storyEditorFinalShare_Button0.transform, "", 0f, 0f, 3);

		GameObject played = PopupPanel("PlayerEnding", go.transform);
		m.playerFinalBg = Make.Widget<UITexture>("PlayerEndBg", played.transform, 0f, 100f, 400, 300, 1);
		m.storyPlayerTitle = Make.Label("Title", played.transform, "", 0f, 300f, 3);
		m.storyPlayerFinalEditButton = Make.Button("EndEdit", played.transform, m, "HideAllScreens", -240f, -200f);
		m.storyPlayerFinalEditButton.onClick.Add(new EventDelegate(editor, "StartEditorMode"));
		UIButton replay = Make.Button("EndReplay", played.transform, m, "HideAllScreens", 0f, -200f);
		replay.onClick.Add(new EventDelegate(editor, "LoadFirstPage"));
		Make.Button("EndHomePlayer", played.transform, editor, "BackToContainerApp", 240f, -200f);
		m.storyEditorFinalShare_Button = Make.Button("PlayerShare", played.transform, editor.popup, "ShowShare", 0f, -300f);
		m.shareLbl = Make.Label("Caption", m.storyEditorFinalShare_Button.transform, "", 0f, 0f, 3);

		m.screens = new[] { title, end, played };
		return m;
	}
}
