// The scenes "SequenceEditor" and "SequencePlayer" of the brain app. The editor: "_SequenceEditor" (tagged
// SequenceEditor) holds SequenceEditor, which makes its eight slots from the slot prefab (blank, add, the face waiting
// for a picture and the picture face with its number field, remove button and arrows); the picture toolbar
// (ImagesScrollviewCtrl with one MBToolToggle tab and one ImagesView grid a tab: bundled pictures, the camera roll,
// numbers), SequenceUIManager, MBPopupMgr (back, save, title) and ScreenMgr with the final screen. The player:
// "_SequencePlayerMgr" (tagged SequenceEditor) holds SequencePlayerMgr with the confetti, the hint, slot and to-place
// grids (card and slot prefabs: a slot takes one dropped card) and the long arrow; then the check button,
// BucketSoundMgr, SequenceUIManager, MBPopupMgr (back) and ScreenMgr with the end screen.
using UnityEngine;

public static class SequenceScenes
{
	const int Layer = BucketScenes.Layer;
	/// <summary>The toolbar's tabs, as tags: bundled picture sets (images/gallery/&lt;tag&gt;), the camera roll and numbers.</summary>
	static readonly string[] Tabs = { "Animals", "Shapes", "Objects", "CustomPhotos", "Numbers" };

	public static void BuildEditor()
	{
		Transform root = BucketScenes.Root();
		BucketScenes.SoundMgr(root);
		MBPopupMgr popups = Make.Add<MBPopupMgr>(Make.Go("_PopupMgr", root));
		ScreenMgr screens = Make.Add<ScreenMgr>(Make.Go("_ScreenMgr", root));
		SequenceUIManager ui = Make.Add<SequenceUIManager>(Make.Go("_UIManager", root));

		GameObject editorGo = Make.Go("_SequenceEditor", root);
		editorGo.tag = "SequenceEditor";
		SequenceEditor editor = Make.Add<SequenceEditor>(editorGo);
		editor.pictureSlotPrefab = EditorSlot();
		Make.Button("BackButton", root, popups, "ShowB2C", -450f, 330f, 80, 80);
		UIButton done = Make.Button("DoneButton", root, editor, "CheckMissingImages", 430f, 330f, 140, 70);
		BucketScenes.Localized(done, "MBFDone");
		ui.testSaveBtn = done.gameObject;

		Toolbar(root, editor);

		popups.popups = new GameObject[3];
		popups.popups[0] = BucketScenes.Popup("BackPopup", popups.transform, "");
		BucketScenes.Localized(Make.Button("LeaveButton", popups.popups[0].transform, editor, "LoadMain", -120f, -80f, 160, 70), "dashConfirm");
		BucketScenes.Localized(Make.Button("StayButton", popups.popups[0].transform, popups, "HideAll", 120f, -80f, 160, 70), "dashCancel");
		popups.popups[1] = BucketScenes.Popup("SavePopup", popups.transform, "MBSSaveQuestion");
		BucketScenes.Localized(Make.Button("SaveButton", popups.popups[1].transform, popups, "ShowTitleInsertion", -120f, -80f, 160, 70), "dashConfirm");
		BucketScenes.Localized(Make.Button("KeepEditingButton", popups.popups[1].transform, popups, "HideAll", 120f, -80f, 160, 70), "dashCancel");
		popups.popups[2] = BucketScenes.Popup("TitlePopup", popups.transform, "MBSGiveTitle");
		ui.chosenTitle = Make.Input("TitleInput", popups.popups[2].transform, "", 0f, 20f, 400, 70);
		ui.chosenTitle.onChange.Add(new EventDelegate(ui, "CheckTitleValue"));
		// The title's confirm saves, then shows the final screen (SaveSequence does not).
		ui.titleConfirmBtn = Make.Button("SaveTitleButton", popups.popups[2].transform, editor, "SaveSequence", -120f, -100f, 160, 70);
		ui.titleConfirmBtn.onClick.Add(new EventDelegate(screens, "ShowFinalScreen"));
		ui.titleConfirmBtn.isEnabled = false;
		BucketScenes.Localized(ui.titleConfirmBtn, "dashConfirm");
		BucketScenes.Localized(Make.Button("CancelTitleButton", popups.popups[2].transform, popups, "HideAll", 120f, -100f, 160, 70), "dashCancel");

		GameObject end = BucketScenes.EndScreen("FinalScreen", screens.transform);
		ui.endSequenceNameLbl = Make.Label("EndLabel", end.transform, "", 0f, 150f);
		Transform buttons = Make.Go("Buttons", end.transform).transform;
		BucketScenes.Localized(Make.Button("PlayButton", buttons, editor, "PlayCreatedGame", -330f, 0f, 200, 80), "MBFPlay");
		BucketScenes.Localized(Make.Button("NewButton", buttons, editor, "RestartEditor", -110f, 0f, 200, 80), "MBFNew");
		BucketScenes.Localized(Make.Button("HomeButton", buttons, editor, "LoadMain", 110f, 0f, 200, 80), "MBFHome");
		ui.shareButton = screens.shareButton = Make.Button("ShareButton", buttons, null, null, 330f, 0f, 200, 80);
		screens.screens = new[] { end };
	}

	public static void BuildPlayer()
	{
		Transform root = BucketScenes.Root();
		BucketScenes.SoundMgr(root);
		MBPopupMgr popups = Make.Add<MBPopupMgr>(Make.Go("_PopupMgr", root));
		ScreenMgr screens = Make.Add<ScreenMgr>(Make.Go("_ScreenMgr", root));
		SequenceUIManager ui = Make.Add<SequenceUIManager>(Make.Go("_UIManager", root));

		GameObject mgrGo = Make.Go("_SequencePlayerMgr", root);
		mgrGo.tag = "SequenceEditor";
		SequencePlayerMgr mgr = Make.Add<SequencePlayerMgr>(mgrGo);
		Make.Add<ParticleSystem>(Make.Go("Confetti", mgrGo.transform));
		mgr.sequenceTitleLabel = Make.Label("Title", root, "", 0f, 340f);
		mgr.cardHintPrefab = mgr.cardToPlacePrefab = Card("Card", false);
		mgr.cardSlotPrefab = Card("Slot", true);
		// Up to four cards the hints and the slots share a row (the script sets their anchors); from five, two rows.
		mgr.cardsHintGrid = AnchoredGrid("HintGrid", mgrGo.transform, new Vector2(-400f, 170f));
		mgr.cardsSlotsGrid = AnchoredGrid("SlotsGrid", mgrGo.transform, new Vector2(-400f, -40f));
		mgr.cardsToPlaceGrid = Make.Add<UIGrid>(Make.Go("ToPlaceGrid", mgrGo.transform, -300f, -270f));
		mgr.longArrow = Make.Widget<UISprite>("LongArrow", mgrGo.transform, 0f, 70f, 145, 20, 3);
		mgr.longArrow.alpha = 0f;
		mgr.sequenceConfirmBtn = Make.Button("CheckButton", root, mgr, "CheckSequenceValidity", 430f, -330f, 160, 70);
		mgr.sequenceConfirmBtn.isEnabled = false;
		BucketScenes.Localized(mgr.sequenceConfirmBtn, "dashConfirm");

		popups.popups = new[] { BucketScenes.Popup("BackPopup", popups.transform, "") };
		BucketScenes.Localized(Make.Button("LeaveButton", popups.popups[0].transform, mgr, "LoadMain", -120f, -80f, 160, 70), "dashConfirm");
		BucketScenes.Localized(Make.Button("StayButton", popups.popups[0].transform, popups, "HideAll", 120f, -80f, 160, 70), "dashCancel");
		Make.Button("BackButton", root, popups, "ShowB2C", -450f, 330f, 80, 80);

		GameObject end = BucketScenes.EndScreen("EndScreen", screens.transform);
		mgr.attempsLabel = Make.Label("MistakesLabel", end.transform, "", 0f, 150f);
		Make.Add<ParticleSystem>(Make.Go("Confetti", end.transform));
		Transform buttons = Make.Go("Buttons", end.transform).transform;
		BucketScenes.Localized(Make.Button("ReplayButton", buttons, mgr, "RestartGame", -330f, 0f, 200, 80), "MBFReplay");
		BucketScenes.Localized(Make.Button("EditorButton", buttons, mgr, "LoadEditor", -110f, 0f, 200, 80), "MBFNew");
		BucketScenes.Localized(Make.Button("HomeButton", buttons, mgr, "LoadMain", 110f, 0f, 200, 80), "MBFHome");
		ui.shareButton = screens.shareButton = Make.Button("ShareButton", buttons, null, null, 330f, 0f, 200, 80);
		screens.screens = new[] { end };
	}

	/// <summary>The picture toolbar under the slots: a grid a tab (the pictures helper's grid, anchored to the bottom
	/// edge, below the slots' second row); the numbers tab asks the editor for a number card instead.</summary>
	static void Toolbar(Transform root, SequenceEditor editor)
	{
		GameObject bar = Make.Go("Toolbar", root, 0f, -10f, typeof(UIPanel));
		bar.GetComponent<UIPanel>().depth = 200;
		Make.Add<AudioSource>(bar);
		Make.Add<TweenPosition>(bar, t => { t.from = new Vector3(0f, -10f, 0f); t.to = Vector3.zero; t.duration = 0.2f; t.enabled = false; });
		ImagesScrollviewCtrl ctrl = Make.Add<ImagesScrollviewCtrl>(bar);
		ctrl.sequenceEditor = editor;
		ctrl.camModulePrefab = PicturePrefabs.CameraModule();
		ctrl.loadingLabel = Make.Label("LoadingLabel", bar.transform, "...", 0f, -200f);
		ctrl.loadingLabel.gameObject.SetActive(false);
		ctrl.imagesBarToggles = BucketScenes.Tabbed<MBToolToggle>(bar.transform, Tabs, out ctrl.togglesOverlayTA);
		foreach (string tag in Tabs)
		{
			ImagesView images = PicturePrefabs.Grid(bar.transform, tag, ctrl, 0f, 0f);
			images.picturesGrid.GetComponent<UIAnchor>().side = UIAnchor.Side.BottomLeft;
			images.transform.parent.localScale = Vector3.zero;
		}
	}

	/// <summary>An editor slot: blank, "add", the face waiting for a picture (its toggle selects the slot, a tap opens
	/// the toolbar) and the picture face (its toggle, the picture, the number field, the remove button), and the arrows.</summary>
	static GameObject EditorSlot()
	{
		GameObject go = Make.Go("PictureSlot");
		go.layer = Layer;
		Make.Add<UIPanel>(go);
		Make.Add<AudioSource>(go);
		PictureSlot slot = Make.Add<PictureSlot>(go);
		slot.blank = Make.Widget<UISprite>("Blank", go.transform, 0f, 0f, 120, 120, 1).gameObject;
		slot.add = Make.Button("Add", go.transform, slot, "AddElement", 0f, 0f, 120, 120).gameObject;
		slot.add.SetActive(false);

		UIButton insert = Make.Button("Insert", go.transform, slot, "ShowPicsBar", 0f, 0f, 120, 120);
		Make.Add<UIToggle>(insert.gameObject, t => t.group = 14);
		slot.insertUIL = Make.Label("InsertLabel", insert.transform, "MBAddPicture", 0f, 0f, 2);
		Make.Add<LocalizedLabel>(slot.insertUIL.gameObject);
		slot.insert = insert.gameObject;
		slot.insert.SetActive(false);

		UIButton picture = Make.Button("Picture", go.transform, slot, "CheckState", 0f, 0f, 120, 120);
		Make.Add<UIToggle>(picture.gameObject, t => t.group = 14);
		slot.pictureUITex = Make.Widget<UITexture>("Texture", picture.transform, 0f, 0f, 110, 110, 2);
		UISprite field = Make.Widget<UISprite>("NumberInput", picture.transform, 0f, 0f, 110, 110, 3);
		slot.pictureUII = Make.Add<UIInput>(field.gameObject);
		slot.pictureUII.label = Make.Label("Number", field.transform, "", 0f, 0f, 4);
		slot.pictureUII.onChange.Add(new EventDelegate(slot, "CheckLabel"));
		Make.Button("RemoveButton", picture.transform, slot, "RemoveElement", 50f, 50f, 36, 36).GetComponent<UISprite>().depth = 6;
		slot.picture = picture.gameObject;
		slot.picture.SetActive(false);

		slot.arrowBody = Make.Widget<UISprite>("ArrowBody", go.transform, 70f, 0f, 2, 12, 2);
		slot.arrowHead = Make.Widget<UISprite>("ArrowHead", go.transform, 90f, 0f, 20, 20, 2);
		slot.longArrow = Make.Widget<UISprite>("LongArrow", go.transform, 0f, -90f, 20, 2, 2);
		return Engine.MakePrefab(go);
	}

	/// <summary>A card of the player (its picture or number, dragged into a slot) or a slot (a drop place that holds one
	/// card), with the arrow to the next one and the sparkles.</summary>
	static GameObject Card(string name, bool slot)
	{
		GameObject go = Make.Go(name);
		go.layer = Layer;
		Make.Add<UISprite>(go, s => { s.SetDimensions(180, 180); s.depth = slot ? 0 : 1; });
		Make.Add<BoxCollider>(go, b => b.size = new Vector3(180f, 180f, 1f));
		Make.Add<AudioSource>(go);
		if (slot) Make.Add<UIDragDropContainer>(go);
		else Make.Add<UIDragDropItem>(go);
		PlayedPicture card = Make.Add<PlayedPicture>(go);
		card.picture = Make.Go("Picture", go.transform);
		card.empty = Make.Go("Empty", go.transform);
		if (!slot)
		{
			Make.Widget<UITexture>("Texture", card.picture.transform, 0f, 0f, 160, 160, 2);
			Make.Label("Number", go.transform, "", 0f, 0f, 3);
		}
		card.arrowBody = Make.Widget<UISprite>("ArrowBody", go.transform, 100f, 0f, 2, 12, 2);
		card.arrowHead = Make.Widget<UISprite>("ArrowHead", go.transform, 120f, 0f, 20, 20, 2);
		card.longArrow = Make.Widget<UISprite>("LongArrow", go.transform, 0f, 110f, 20, 2, 2);
		GameObject sparkles = Make.Go("Sparkles", go.transform);
		card.sparkleSys = Make.Add<ParticleSystem>(sparkles);
		Make.Add<AudioSource>(sparkles);
		return Engine.MakePrefab(go);
	}

	static UIGrid AnchoredGrid(string name, Transform parent, Vector2 offset)
	{
		GameObject go = Make.Go(name, parent);
		Make.Add<UIAnchor>(go, a => a.pixelOffset = offset);
		return Make.Add<UIGrid>(go);
	}
}
