// The scene "ContainerDashboard": the home screen of the story and brain apps. Its own NGUI root holds the back button
// (ExitGame) with its exit confirmation, the logo, the language list, the scroll view with the Dashboard grid (tile and
// column prefabs), the delete-mode banner with its buttons, the FilteredDashboard and the "_Popup-Mngr" with the two
// new-game choosers.
using UnityEngine;

public static class DashboardScene
{
	/// <summary>The layer of the scene's own NGUI root, apart from the shared UI root's.</summary>
	const int Layer = 8;
	/// <summary>The layer of the exit confirmation, drawn by its own camera above the scene's.</summary>
	const int ExitLayer = 9;

	public static void Build()
	{
		GameObject root = Make.UIRoot("UI Root", Layer, 1 << Layer, 5f);

		ExitGame exit = Make.Add<ExitGame>(Make.Button("BackButton", root.transform, null, null, -450f, 330f, 80, 80).gameObject);
		exit.GetComponent<UIButton>().onClick.Add(new EventDelegate(exit, "CloseButtonCallback"));
		exit.confirmBox = ExitConfirmation();
		Make.Widget<UISprite>("Kinderino", root.transform, 0f, 330f, 200, 80);

		GameObject languages = Make.Go("Languages", root.transform, 420f, 330f, typeof(UIPanel));
		languages.GetComponent<UIPanel>().depth = 30;
		UISprite list = Make.Widget<UISprite>("LanguageSelection", languages.transform, 0f, 0f, 160, 50);
		Make.Add<BoxCollider>(list.gameObject, b => b.size = new Vector3(160f, 50f, 1f));
		Make.Add<LanguageSelection>(list.gameObject);

		// The scroll view sits at the screen's left edge; the Dashboard grid slides in from above into it.
		GameObject scroll = Make.Go("ScrollView", root.transform, -462f, 0f, typeof(UIPanel), typeof(UIScrollView));
		scroll.GetComponent<UIPanel>().depth = 1;
		Make.Add<UIAnchor>(scroll, a => { a.side = UIAnchor.Side.Left; a.pixelOffset = new Vector2(50f, 0f); a.runOnlyOnce = false; });
		GameObject grid = Make.Go("Dashboard", scroll.transform, 170f, 0f);
		grid.tag = "Dashboard";
		Make.Add<UIGrid>(grid, g => g.cellWidth = 320f);
		Make.Add<UIAnchor>(grid, a => { a.side = UIAnchor.Side.Left; a.enabled = false; });
		Dashboard dashboard = Make.Add<Dashboard>(grid);
		TweenPosition slide = Make.Add<TweenPosition>(grid, t => { t.from = new Vector3(170f, 800f, 0f); t.to = new Vector3(170f, 0f, 0f); t.duration = 0.5f; t.enabled = false; });
		slide.onFinished.Add(new EventDelegate(dashboard, "DisableAnchor"));
		dashboard.gameTilePrefab = Tile();
		dashboard.columnGridPrefab = ColumnGrid();

		GameObject filtered = Make.Go("FilteredDashboard", root.transform, 0f, -800f, typeof(UIAnchor));
		FilteredDashboard filter = Make.Add<FilteredDashboard>(filtered);
		filter.tp = Make.Add<TweenPosition>(filtered, t => { t.from = new Vector3(0f, -800f, 0f); t.to = Vector3.zero; t.enabled = false; });
		filter.tp.onFinished.Add(new EventDelegate(filter, "ToggleAnchor"));
		dashboard.filteredDashboard = filtered.transform;

		// The banner shown in delete mode: the count label's grandparent, with the confirm and cancel buttons.
		GameObject banner = Make.Go("SelectionBanner", root.transform, 0f, -320f, typeof(UIPanel));
		banner.GetComponent<UIPanel>().depth = 40;
		UISprite bar = Make.Widget<UISprite>("Bar", banner.transform, 0f, 0f, 1024, 100, 0);
		dashboard.tileSelectedLabel = Make.Label("Label", bar.transform, "", -200f, 0f);
		Localized(Make.Button("ConfirmButton", banner.transform, dashboard, "ConfirmDeletion", 250f, 0f, 160, 70), "dashDelete");
		Localized(Make.Button("CancelButton", banner.transform, dashboard, "CancelDeletMode", 420f, 0f, 160, 70), "dashCancel");

		PopupMngr popups = Make.Add<PopupMngr>(Make.Go("_Popup-Mngr", root.transform));
		popups.radioPopup = Chooser("RadioPopup", popups.transform, 1, "dashChooseStory", "0-NewStory", "dashNewStory", "1-NewGuidedStory", "dashNewGuidedStory");
		popups.mbRadioPopup = Chooser("MBRadioPopup", popups.transform, 2, "dashChooseGame", "0-Flashcards", "dashFlashcards", "1-Bucket", "dashBucket",
			"2-Hotspot", "dashHotspot", "3-Sequence", "dashSequence");
	}

	/// <summary>A button with a label whose text is a key that LocalizedLabel turns into the string.</summary>
	static void Localized(UIButton button, string key)
	{
		Make.Add<LocalizedLabel>(Make.Label("Label", button.transform, key, 0f, 0f, 3).gameObject);
	}

	/// <summary>A tile as Dashboard clones it: texture, label, game icons, the remove frame and the Loading child with each game's loading icon (Background, Fill, Overlay sprites); its button and toggle are set up by GameTileInstance.</summary>
	static GameTileInstance Tile()
	{
		GameObject go = Make.Go("GameTile");
		go.layer = Layer;
		Make.Add<BoxCollider>(go, b => b.size = new Vector3(0f, 0f, 1f));
		UIButton button = Make.Add<UIButton>(go);
		Make.Add<UIToggle>(go);
		Make.Add<UIDragScrollView>(go);
		GameTileInstance tile = Make.Add<GameTileInstance>(go);
		button.onClick.Add(new EventDelegate(tile, "UpdateTileToRemoveCount"));

		tile.textureComp = Make.Widget<UITexture>("Texture", go.transform, 0f, 0f, 140, 105, 2);
		tile.textureComp.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
		tile.tileLabel = Make.Label("Label", go.transform, "", 0f, -135f, 4);
		tile.removeFrame = Make.Widget<UISprite>("RemoveFrame", go.transform, 0f, 0f, 140, 105, 3).gameObject;

		GameObject shadow = Make.Go("IconShadow", go.transform, -120f, 85f);
		tile.gameIcons = new GameObject[3];
		string[] games = { "DorriBex", "StoryCreator", "TrainingGarage" };
		for (int i = 0; i < games.Length; i++)
		{
			tile.gameIcons[i] = Make.Widget<UISprite>(games[i] + "Icon", shadow.transform, 0f, 0f, 40, 40, 5).gameObject;
			tile.gameIcons[i].SetActive(false);
		}

		Loading loading = Make.Add<Loading>(Make.Go("Loading", go.transform));
		loading.scIcon = LoadingIcon("SCIcon", loading.transform);
		loading.mbIcon = LoadingIcon("MBIcon", loading.transform);
		loading.tgIcon = LoadingIcon("TGIcon", loading.transform);
		tile.loadingIcons = new[] { loading.scIcon, loading.mbIcon, loading.tgIcon };
		Engine.MakePrefab(go);
		return tile;
	}

	static GameObject LoadingIcon(string name, Transform parent)
	{
		GameObject icon = Make.Go(name, parent);
		foreach (string part in new[] { "Background", "Fill", "Overlay" })
			Make.Widget<UISprite>(part, icon.transform, 0f, 0f, 80, 80, 6).alpha = 0f;
		icon.SetActive(false);
		return icon;
	}

	static GameObject ColumnGrid()
	{
		GameObject go = Make.Go("ColumnGrid");
		go.layer = Layer;
		Make.Add<UIGrid>(go, g => { g.arrangement = UIGrid.Arrangement.Vertical; g.cellHeight = 260f; });
		return Engine.MakePrefab(go);
	}

	/// <summary>A new-game chooser: a blocking backdrop, a header, one radio toggle per choice (named as RadioPopup reads them), confirm and cancel.</summary>
	static GameObject Chooser(string name, Transform parent, int group, string header, params string[] choices)
	{
		GameObject go = Make.Go(name, parent, 0f, 0f, typeof(UIPanel));
		go.GetComponent<UIPanel>().depth = 50;
		RadioPopup popup = Make.Add<RadioPopup>(go);
		UISprite blocker = Make.Widget<UISprite>("Blocker", go.transform, 0f, 0f, 1024, 768, 0);
		Make.Add<BoxCollider>(blocker.gameObject, b => b.size = new Vector3(1024f, 768f, 1f));
		Make.Widget<UISprite>("Background", go.transform, 0f, 0f, 600, 460, 1);
		popup.popupHeader = Make.Label("Header", go.transform, header, 0f, 180f);
		Make.Add<LocalizedLabel>(popup.popupHeader.gameObject);
		for (int i = 0; i < choices.Length; i += 2)
		{
			UISprite option = Make.Widget<UISprite>(choices[i], go.transform, 0f, 100f - 60f * (i / 2), 400, 50, 2);
			Make.Add<BoxCollider>(option.gameObject, b => b.size = new Vector3(400f, 50f, 1f));
			Make.Add<UIToggle>(option.gameObject, t => t.group = group);
			Make.Add<LocalizedLabel>(Make.Label("Label", option.transform, choices[i + 1], 0f, 0f, 3).gameObject);
		}
		popup.confirmButton = Make.Button("ConfirmButton", go.transform, popup, "Setup", -120f, -180f, 160, 70);
		Localized(popup.confirmButton, "dashConfirm");
		popup.cancelButton = Make.Button("CancelButton", go.transform, popup, "Hide", 120f, -180f, 160, 70);
		Localized(popup.cancelButton, "dashCancel");
		return go;
	}

	/// <summary>The exit confirmation ExitGame clones: its own NGUI root and camera, a blocking backdrop, the question, quit and cancel.</summary>
	static PopUp ExitConfirmation()
	{
		GameObject go = Make.UIRoot("ExitConfirmPanel", ExitLayer, 1 << ExitLayer, 6f);
		PopUp popup = Make.Add<PopUp>(go);
		ExitConfirmPanel panel = Make.Add<ExitConfirmPanel>(go);
		GameObject content = Make.Go("Panel", go.transform, 0f, 0f, typeof(UIPanel));
		UISprite blocker = Make.Widget<UISprite>("Blocker", content.transform, 0f, 0f, 1024, 768, 0);
		Make.Add<BoxCollider>(blocker.gameObject, b => b.size = new Vector3(1024f, 768f, 1f));
		Make.Add<LocalizedLabel>(Make.Label("Message", content.transform, "dashExitQuestion", 0f, 80f).gameObject);
		Localized(Make.Button("QuitButton", content.transform, panel, "QuitCallback", -120f, -80f, 160, 70), "dashConfirm");
		Localized(Make.Button("CancelButton", content.transform, panel, "CancelCallback", 120f, -80f, 160, 70), "dashCancel");
		Engine.MakePrefab(go);
		return popup;
	}
}
