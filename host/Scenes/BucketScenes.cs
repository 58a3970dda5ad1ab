// The scenes "BucketEditor" and "BucketPlayer" of the brain app, and the parts the bucket and sequence scenes share
// (root, sounds, pop-ups, end screen). The editor: "_BucketEditorCtrl" (tagged SequenceEditor) holds BucketEditorCtrl
// and BucketUIManager with four bucket slots (blank, add and the bucket: its toggle, name, edit and remove buttons), the
// picture toolbar (MBBImagesScrollviewCtrl with one MB_BToolToggle tab and one ImagesView grid a tab: bundled pictures,
// the camera roll and the selected bucket's contents, the ScrollviewTriangle marker), MBBPopupMgr with its seven popups
// (back, save, title, bucket name and colour, share, rules, remove) and ScreenMgr with the final screen. The player:
// "_BucketPlayerCtrl" (tagged SequenceEditor) holds BucketPlayerCtrl with the cards' area and the buckets' grid (card
// and bucket prefabs), then BucketSoundMgr, BucketUIManager, MBBPopupMgr (back) and ScreenMgr with the end screen.
using System.Collections.Generic;
using UnityEngine;

public static class BucketScenes
{
	/// <summary>The layer of the scenes' own NGUI root, apart from the shared UI root's.</summary>
	public const int Layer = 8;
	/// <summary>The toolbar's tabs, as tags: bundled picture sets (images/gallery/&lt;tag&gt;), the camera roll and the selected bucket.</summary>
	static readonly string[] Tabs = { "Animals", "Shapes", "Objects", "CustomPhotos", "Bucket" };
	static readonly Color[] Colors = { Color.red, new Color(1f, 1f, 0f), Color.green, new Color(0f, 0f, 1f), new Color(1f, 0.5f, 0f), new Color(0.6f, 0.2f, 0.8f) };

	public static void BuildEditor()
	{
		Transform root = Root();
		SoundMgr(root);
		MBBPopupMgr popups = Make.Add<MBBPopupMgr>(Make.Go("_PopupMgr", root));
		ScreenMgr screens = Make.Add<ScreenMgr>(Make.Go("_ScreenMgr", root));

		GameObject ctrlGo = Make.Go("_BucketEditorCtrl", root);
		ctrlGo.tag = "SequenceEditor";
		BucketEditorCtrl ctrl = Make.Add<BucketEditorCtrl>(ctrlGo);
		BucketUIManager ui = Make.Add<BucketUIManager>(ctrlGo);
		ctrl.buckets = new List<Bucket>();
		for (int i = 0; i < 4; i++) ctrl.buckets.Add(EditorBucket(i, ctrlGo.transform, -390f + 260f * i));
		Make.Button("BackButton", root, popups, "ShowB2C", -450f, 330f, 80, 80);
		ctrl.saveBtn = Make.Button("DoneButton", root, popups, "ShowEdit", 430f, 330f, 140, 70);
		Localized(ctrl.saveBtn, "MBFDone");
		ui.testSaveBtn = ctrl.saveBtn.gameObject;

		Toolbar(root);

		popups.popups = new GameObject[7];
		SavePopups(popups, ui, ctrl, "BackToMain", "SaveSequence", "MBB", out popups.titleInsertButtonsTP).CopyTo(popups.popups, 0);
		popups.popups[3] = BucketEditPopup(popups, ctrl);
		popups.popups[4] = Popup("SharePopup", popups.transform, "");
		Localized(Make.Button("ShareCloseButton", popups.popups[4].transform, popups, "HideAll", 0f, -80f, 160, 70), "dashCancel");
		popups.popups[5] = Popup("RulesPopup", popups.transform, "MBBRules");
		Localized(Make.Button("RulesOkButton", popups.popups[5].transform, popups, "HideAll", 0f, -80f, 160, 70), "dashConfirm");
		popups.popups[6] = Popup("RemovePopup", popups.transform, "MBBRemoveQuestion");
		Localized(Make.Button("RemoveButton", popups.popups[6].transform, ctrl, "RemoveCurrBucket", -120f, -80f, 160, 70), "dashDelete");
		Localized(Make.Button("KeepButton", popups.popups[6].transform, popups, "HideAll", 120f, -80f, 160, 70), "dashCancel");

		GameObject end = EndScreen("FinalScreen", screens.transform);
		ui.endSequenceNameLbl = Make.Label("EndLabel", end.transform, "", 0f, 150f);
		Transform buttons = Make.Go("Buttons", end.transform).transform;
		Localized(Make.Button("PlayButton", buttons, ctrl, "PlayCreatedGame", -330f, 0f, 200, 80), "MBFPlay");
		Localized(Make.Button("NewButton", buttons, ctrl, "RestartEditor", -110f, 0f, 200, 80), "MBFNew");
		Localized(Make.Button("HomeButton", buttons, ctrl, "BackToMain", 110f, 0f, 200, 80), "MBFHome");
		ui.shareButton = screens.shareButton = Make.Button("ShareButton", buttons, popups, "ShowShare", 330f, 0f, 200, 80);
		screens.screens = new[] { end };
	}

	public static void BuildPlayer()
	{
		Transform root = Root();
		SoundMgr(root);
		MBBPopupMgr popups = Make.Add<MBBPopupMgr>(Make.Go("_PopupMgr", root));
		ScreenMgr screens = Make.Add<ScreenMgr>(Make.Go("_ScreenMgr", root));
		BucketUIManager ui = Make.Add<BucketUIManager>(Make.Go("_UIManager", root));

		GameObject ctrlGo = Make.Go("_BucketPlayerCtrl", root);
		ctrlGo.tag = "SequenceEditor";
		BucketPlayerCtrl ctrl = Make.Add<BucketPlayerCtrl>(ctrlGo);
		ctrl.bucketTitleLabel = Make.Label("Title", root, "", 0f, 340f);
		// The cards lie under the controller, so a card taken up asks it to bring the card forward.
		ctrl.cardsArea = Make.Go("CardsArea", ctrlGo.transform);
		ctrl.bucketsGrid = Make.Add<UIGrid>(Make.Go("BucketsGrid", ctrlGo.transform, -256f, -250f));
		ctrl.coriandoli = Make.Add<ParticleSystem>(Make.Go("Confetti", ctrlGo.transform));
		ctrl.bucketPrefab = PlayerBucket();
		ctrl.contentPrefab = Card();
		ctrl.buckets = new List<BucketPlayer>();
		ctrl.contentsToPlace = new List<Object>();
		ctrl.contentsToPlaceGO = new List<GameObject>();

		popups.popups = new[] { Popup("BackPopup", popups.transform, "") };
		Localized(Make.Button("LeaveButton", popups.popups[0].transform, ctrl, "LoadMain", -120f, -80f, 160, 70), "dashConfirm");
		Localized(Make.Button("StayButton", popups.popups[0].transform, popups, "HideAll", 120f, -80f, 160, 70), "dashCancel");
		Make.Button("BackButton", root, popups, "ShowB2C", -450f, 330f, 80, 80);

		GameObject end = EndScreen("EndScreen", screens.transform);
		ctrl.attempsLabel = Make.Label("MistakesLabel", end.transform, "", 0f, 150f);
		Make.Add<ParticleSystem>(Make.Go("Confetti", end.transform));
		Transform buttons = Make.Go("Buttons", end.transform).transform;
		Localized(Make.Button("ReplayButton", buttons, ctrl, "RestartGame", -330f, 0f, 200, 80), "MBFReplay");
		Localized(Make.Button("EditorButton", buttons, ctrl, "LoadEditor", -110f, 0f, 200, 80), "MBFNew");
		Localized(Make.Button("HomeButton", buttons, ctrl, "LoadMain", 110f, 0f, 200, 80), "MBFHome");
		ui.shareButton = screens.shareButton = Make.Button("ShareButton", buttons, null, null, 330f, 0f, 200, 80);
		screens.screens = new[] { end };
	}

	/// <summary>The scene's NGUI root; its camera is the main camera, which the scripts ask for the UICamera and the screen's edges.</summary>
	internal static Transform Root()
	{
		GameObject root = Make.UIRoot("UI Root", Layer, 1 << Layer, 5f);
		root.transform.Find("Camera").gameObject.tag = "MainCamera";
		return root.transform;
	}

	/// <summary>A label under the button whose text is a key that LocalizedLabel turns into the string.</summary>
	internal static void Localized(UIButton button, string key)
	{
		Make.Add<LocalizedLabel>(Make.Label("Label", button.transform, key, 0f, 0f, 3).gameObject);
	}

	/// <summary>A popup above the scene: a backdrop that blocks taps, then its message (the first label, with its key or empty for the script to fill).</summary>
	internal static GameObject Popup(string name, Transform parent, string key)
	{
		GameObject go = Make.Go(name, parent, 0f, 0f, typeof(UIPanel));
		go.GetComponent<UIPanel>().depth = 300;
		UISprite blocker = Make.Widget<UISprite>("Blocker", go.transform, 0f, 0f, 1024, 768, 0);
		Make.Add<BoxCollider>(blocker.gameObject, b => b.size = new Vector3(1024f, 768f, 1f));
		UILabel message = Make.Label("Message", go.transform, key, 0f, 120f);
		if (key != "") Make.Add<LocalizedLabel>(message.gameObject);
		return go;
	}

	/// <summary>The DorriBex editors' first three popups: back (leave or stay), save (go on to the title or keep editing) and
	/// the title, whose buttons slide in; their messages are the prefix's SaveQuestion and GiveTitle keys.</summary>
	internal static GameObject[] SavePopups(MonoBehaviour popups, BucketUIManager ui, MonoBehaviour editor, string leave, string save, string keyPrefix, out TweenPosition titleButtonsTP)
	{
		GameObject back = Popup("BackPopup", popups.transform, "");
		Localized(Make.Button("LeaveButton", back.transform, editor, leave, -120f, -80f, 160, 70), "dashConfirm");
		Localized(Make.Button("StayButton", back.transform, popups, "HideAll", 120f, -80f, 160, 70), "dashCancel");
		GameObject savePopup = Popup("SavePopup", popups.transform, keyPrefix + "SaveQuestion");
		Localized(Make.Button("SaveButton", savePopup.transform, popups, "ShowTitleInsertion", -120f, -80f, 160, 70), "dashConfirm");
		Localized(Make.Button("KeepEditingButton", savePopup.transform, popups, "HideAll", 120f, -80f, 160, 70), "dashCancel");
		GameObject title = Popup("TitlePopup", popups.transform, keyPrefix + "GiveTitle");
		ui.chosenTitle = Make.Input("TitleInput", title.transform, "", 0f, 20f, 400, 70);
		ui.chosenTitle.onChange.Add(new EventDelegate(ui, "CheckTitleValue"));
		GameObject titleButtons = Make.Go("TitleButtons", title.transform, 0f, -100f);
		titleButtonsTP = Make.Add<TweenPosition>(titleButtons, t => { t.from = new Vector3(0f, -300f, 0f); t.to = new Vector3(0f, -100f, 0f); t.duration = 0.2f; t.enabled = false; });
		ui.titleConfirmBtn = Make.Button("SaveTitleButton", titleButtons.transform, editor, save, -120f, 0f, 160, 70);
		ui.titleConfirmBtn.isEnabled = false;
		Localized(ui.titleConfirmBtn, "dashConfirm");
		Localized(Make.Button("CancelTitleButton", titleButtons.transform, popups, "HideAll", 120f, 0f, 160, 70), "dashCancel");
		return new[] { back, savePopup, title };
	}

	/// <summary>A full screen of ScreenMgr, above the popups; its buttons slide in to the middle of the screen.</summary>
	internal static GameObject EndScreen(string name, Transform parent)
	{
		GameObject go = Make.Go(name, parent, 0f, 0f, typeof(UIPanel));
		go.GetComponent<UIPanel>().depth = 400;
		UISprite blocker = Make.Widget<UISprite>("Background", go.transform, 0f, 0f, 1024, 768, 0);
		Make.Add<BoxCollider>(blocker.gameObject, b => b.size = new Vector3(1024f, 768f, 1f));
		return go;
	}

	/// <summary>The games' sounds, keyed as the scripts ask for them.</summary>
	internal static void SoundMgr(Transform parent)
	{
		GameObject go = Make.Go("_SoundMgr", parent);
		BucketSoundMgr sounds = Make.Add<BucketSoundMgr>(go);
		sounds.aS = Make.Add<AudioSource>(go);
		sounds.soundClipsKeys = new List<string> { "drop", "dunk", "ok", "error", "win", "card_flip", "bucket_in", "drag_start", "delete" };
		sounds.soundClips = new List<AudioClip>();
		foreach (string key in sounds.soundClipsKeys) sounds.soundClips.Add(new AudioClip { name = key, length = 1f });
	}

	/// <summary>The toolbar's tab row, off until the first bucket (or slot) is made, with the overlay and the marker under the shown tab.</summary>
	internal static T[] Tabbed<T>(Transform bar, string[] tabs, out TweenAlpha overlayTA) where T : MonoBehaviour
	{
		T[] tools = new T[tabs.Length];
		for (int i = 0; i < tabs.Length; i++)
		{
			UISprite tab = Make.Widget<UISprite>(tabs[i] + "Toggle", bar, -300f + 150f * i, -250f, 130, 60, 2);
			tab.gameObject.tag = tabs[i];
			Make.Add<BoxCollider>(tab.gameObject, b => { b.size = new Vector3(130f, 60f, 1f); b.enabled = false; });
			UIToggle toggle = Make.Add<UIToggle>(tab.gameObject);
			UIButton button = Make.Add<UIButton>(tab.gameObject);
			T tool = Make.Add<T>(tab.gameObject);
			toggle.onChange.Add(new EventDelegate(tool, "ToggleState"));
			button.onClick.Add(new EventDelegate(tool, "ButtonCallback"));
			Make.Label("Label", tab.transform, tabs[i], 0f, 0f, 3);
			tools[i] = tool;
		}
		UISprite overlay = Make.Widget<UISprite>("TogglesOverlay", bar, 0f, -250f, 760, 70, 1);
		overlayTA = Make.Fade(overlay.gameObject, 0f, 1f);
		overlay.gameObject.SetActive(false);
		GameObject triangle = Make.Widget<UISprite>("Triangle", bar, -300f, -210f, 30, 20, 3).gameObject;
		Make.Add<TweenPosition>(triangle, t => { t.duration = 0.2f; t.enabled = false; });
		Make.Add<TweenScale>(triangle, t => { t.from = Vector3.zero; t.to = Vector3.one; t.duration = 0.2f; t.enabled = false; });
		triangle.transform.localScale = Vector3.zero;
		Make.Add<ScrollviewTriangle>(triangle);
		return tools;
	}

	/// <summary>An editor bucket slot: the blank and "add" states and the bucket itself, whose toggle selects it (the
	/// buckets' radio group), with its coloured sprites, its name, and its edit and remove buttons.</summary>
	static Bucket EditorBucket(int i, Transform parent, float x)
	{
		GameObject go = Make.Go("Bucket" + i, parent, x, 220f, typeof(UIPanel));
		go.GetComponent<UIPanel>().depth = 10 * i;
		Bucket b = Make.Add<Bucket>(go);
		b.blankBucket = Make.Widget<UISprite>("Blank", go.transform, 0f, 0f, 200, 160, 1).gameObject;
		b.addBucket = Make.Button("AddButton", go.transform, b, "AddNewBucket", 0f, 0f, 200, 160).gameObject;
		b.theBucket = Make.Go("TheBucket", go.transform);
		UISprite toggle = Make.Widget<UISprite>("Toggle", b.theBucket.transform, 0f, 0f, 200, 160, 1);
		Make.Add<BoxCollider>(toggle.gameObject, c => c.size = new Vector3(200f, 160f, 1f));
		b.bucketToggle = Make.Add<UIToggle>(toggle.gameObject, t => t.group = 12);
		b.bucketToggle.onChange.Add(new EventDelegate(b, "SelectToggle"));
		b.bucketChecked = Make.Widget<UISprite>("Checked", toggle.transform, 0f, 0f, 180, 140, 2);
		b.bucketUnchecked = Make.Widget<UISprite>("Unchecked", toggle.transform, 0f, 0f, 180, 140, 2);
		b.bucketNameLabel = Make.Label("Name", b.theBucket.transform, "", 0f, -105f);
		Make.Button("EditButton", b.theBucket.transform, b, "Edit", 70f, -150f, 50, 40);
		b.removeBtn = Make.Button("RemoveButton", b.theBucket.transform, b, "Remove", -70f, -150f, 50, 40);
		return b;
	}

	/// <summary>The bucket's name and colour: the name field, one colour toggle a colour (a radio group), the warning
	/// for a name another bucket has, confirm and cancel.</summary>
	static GameObject BucketEditPopup(MBBPopupMgr popups, BucketEditorCtrl ctrl)
	{
		GameObject go = Popup("BucketPopup", popups.transform, "MBBBucketEdit");
		popups.inputBucketName = Make.Input("BucketNameInput", go.transform, "", 0f, 40f, 400, 70);
		popups.inputBucketName.onChange.Add(new EventDelegate(popups, "CheckBucketInput"));
		string[] names = { "Red", "Yellow", "Green", "Blue", "Orange", "Purple" };
		for (int i = 0; i < Colors.Length; i++)
		{
			UIButton color = Make.Button("Color" + names[i], go.transform, null, null, -250f + 100f * i, -50f, 80, 60);
			color.GetComponent<UISprite>().color = Colors[i];
			UIToggle toggle = Make.Add<UIToggle>(color.gameObject, t => t.group = 13);
			toggle.onChange.Add(new EventDelegate(popups, "CheckBucketInput"));
		}
		popups.bucketNameWarning = Make.Label("NameWarning", go.transform, "MBBNameTaken", 0f, -110f);
		Make.Add<LocalizedLabel>(popups.bucketNameWarning.gameObject);
		popups.bucketNameWarning.alpha = 0f;
		GameObject buttons = Make.Go("BucketButtons", go.transform, 0f, -180f);
		popups.bucketEditButtonsTP = Make.Add<TweenPosition>(buttons, t => { t.from = new Vector3(0f, -300f, 0f); t.to = new Vector3(0f, -180f, 0f); t.duration = 0.2f; t.enabled = false; });
		popups.editConfirmButton = Make.Button("ConfirmButton", buttons.transform, ctrl, "CheckBucketName", -120f, 0f, 160, 70);
		Localized(popups.editConfirmButton, "dashConfirm");
		Localized(Make.Button("CancelButton", buttons.transform, popups, "HideAll", 120f, 0f, 160, 70), "dashCancel");
		return go;
	}

	/// <summary>The picture toolbar below the buckets: a grid a tab (the pictures helper's grid, its grid tagged as the
	/// picture type that BucketContent saves), with the bucket picture templates.</summary>
	static void Toolbar(Transform root)
	{
		GameObject bar = Make.Go("Toolbar", root, 0f, -10f, typeof(UIPanel));
		bar.GetComponent<UIPanel>().depth = 200;
		Make.Add<AudioSource>(bar);
		Make.Add<TweenPosition>(bar, t => { t.from = new Vector3(0f, -10f, 0f); t.to = Vector3.zero; t.duration = 0.2f; t.enabled = false; });
		MBBImagesScrollviewCtrl ctrl = Make.Add<MBBImagesScrollviewCtrl>(bar);
		ctrl.camModulePrefab = PicturePrefabs.CameraModule();
		ctrl.loadingLabel = Make.Label("LoadingLabel", bar.transform, "...", 0f, -200f);
		ctrl.loadingLabel.gameObject.SetActive(false);
		ctrl.noContentLabel = Make.Label("NoContentLabel", bar.transform, "MBAddPicture", 0f, 0f);
		Make.Add<LocalizedLabel>(ctrl.noContentLabel.gameObject);
		ctrl.noContentLabel.enabled = false;
		ctrl.imagesBarToggles = Tabbed<MB_BToolToggle>(bar.transform, Tabs, out ctrl.togglesOverlayTA);

		BucketContent picture = Picture("Picture", false), content = Picture("Content", true);
		GalleryPicture photo = Photo();
		Engine.MakePrefab(picture.gameObject);
		Engine.MakePrefab(content.gameObject);
		Engine.MakePrefab(photo.gameObject);
		foreach (string tag in Tabs)
		{
			ImagesView images = PicturePrefabs.Grid(bar.transform, tag, ctrl, 0f, 0f);
			images.picturesGrid.gameObject.tag = tag;
			images.transform.parent.localScale = Vector3.zero;
			images.bucketPicPrefab = picture;
			images.contentPrefab = content.gameObject;
			images.picPrefab = photo;
		}
	}

	/// <summary>A picture of the toolbar: a bundled one (a tap or a drag onto a bucket puts it into the selected bucket)
	/// or, in the bucket's own grid, one of its contents (a tap takes it out).</summary>
	static BucketContent Picture(string name, bool inBucket)
	{
		GameObject go = Make.Go(name);
		go.layer = Layer;
		UITexture tex = Make.Add<UITexture>(go, t => { t.SetDimensions(150, 150); t.depth = 5; });
		Make.Widget<UISprite>("Frame", go.transform, 0f, 0f, 160, 160, 4);
		Make.Add<BoxCollider>(go, b => b.size = new Vector3(150f, 150f, 1f));
		UIButton button = Make.Add<UIButton>(go);
		Make.Add<TweenScale>(go, t => { t.from = Vector3.one; t.to = Vector3.zero; t.duration = 0.5f; t.enabled = false; });
		BucketContent content = Make.Add<BucketContent>(go, c => c.uiTex = tex);
		button.onClick.Add(new EventDelegate(content, inBucket ? "ReleaseContent" : "AddContent"));
		if (!inBucket) content.dedI = Make.Add<UIDragDropItem>(go, d => d.cloneOnDrag = true);
		return content;
	}

	/// <summary>A camera-roll photo: a bucket picture that can also be deleted (which takes it out of the bucket too).</summary>
	static GalleryPicture Photo()
	{
		BucketContent content = Picture("Photo", false);
		GalleryPicture picture = Make.Add<GalleryPicture>(content.gameObject, p => p.picture_UITexture = content.uiTex);
		picture.deleteButton = Make.Button("DeleteButton", content.transform, picture, "DeletePicture", 60f, 60f, 40, 40);
		picture.deleteButton.GetComponent<UISprite>().depth = 6;
		return picture;
	}

	/// <summary>A card to sort: its picture, its panel (brought forward when taken up), its wrong-drop colour flash, the
	/// sparkles; a drag onto a bucket (or a tap) tries the selected bucket. Tagged Character until it is in its bucket.</summary>
	static GameObject Card()
	{
		GameObject go = Make.Go("Card");
		go.layer = Layer;
		go.tag = "Character";
		Make.Add<UIPanel>(go, p => p.depth = 20);
		Make.Add<UISprite>(go, s => { s.SetDimensions(170, 170); s.depth = 1; });
		Make.Add<BoxCollider>(go, b => b.size = new Vector3(170f, 170f, 1f));
		Make.Add<AudioSource>(go);
		Make.Add<TweenScale>(go, t => t.enabled = false);
		Make.Add<TweenColor>(go, t => { t.from = Color.red; t.to = Color.white; t.duration = 0.5f; t.enabled = false; });
		Make.Add<UIDragDropItem>(go);
		BucketCard card = Make.Add<BucketCard>(go);
		Make.Add<UIButton>(go).onClick.Add(new EventDelegate(card, "ImITheRightCardBtn"));
		card.pictureUITex = Make.Widget<UITexture>("Picture", go.transform, 0f, 0f, 150, 150, 2);
		card.sparkleSys = Make.Add<ParticleSystem>(Make.Go("Sparkles", go.transform));
		return Engine.MakePrefab(go);
	}

	/// <summary>A bucket to play: its toggle selects it (a radio group), coloured sprites, name and dunk particles.</summary>
	static GameObject PlayerBucket()
	{
		GameObject go = Make.Go("Bucket");
		go.layer = Layer;
		Make.Add<UIPanel>(go, p => p.depth = 10);
		BucketPlayer b = Make.Add<BucketPlayer>(go);
		b.theBucket = Make.Go("TheBucket", go.transform);
		UISprite toggle = Make.Widget<UISprite>("Toggle", b.theBucket.transform, 0f, 0f, 240, 200, 1);
		Make.Add<BoxCollider>(toggle.gameObject, c => c.size = new Vector3(240f, 200f, 1f));
		b.bucketToggle = Make.Add<UIToggle>(toggle.gameObject, t => t.group = 12);
		b.bucketToggle.onChange.Add(new EventDelegate(b, "SelectToggle"));
		b.bucketChecked = Make.Widget<UISprite>("Checked", toggle.transform, 0f, 0f, 220, 180, 2);
		b.bucketUnchecked = Make.Widget<UISprite>("Unchecked", toggle.transform, 0f, 0f, 220, 180, 2);
		b.bucketTC = Make.Add<TweenColor>(b.bucketChecked.gameObject, t => t.enabled = false);
		b.bucketNameLabel = Make.Label("Name", b.theBucket.transform, "", 0f, -125f);
		b.dunkParticles = Make.Add<ParticleSystem>(Make.Go("Dunk", b.theBucket.transform));
		return Engine.MakePrefab(go);
	}
}
