// The scenes "FlashcardsEditor" and "FlashcardsPlayer" of the brain app. The editor: "_FlashcardsEditor" holds
// FlashcardsEditor with its two rows of card slots (the slot prefab: blank, add and card faces, the picture or typed
// text side, the description side and the edit buttons), the picture toolbar (MBFImagesScrollviewCtrl with its five
// MB_FToolToggle tabs, the ScrollviewTriangle marker and one ImagesView grid a tab), BucketUIManager, MBFPopupMgr with
// its popups (back, save, title, rules, share; save opens the title popup directly, as no ChoicePopup here could
// reach MBFPopupMgr) and ScreenMgr with the final screen. The player: FlashcardsPlayerCtrl with one grid of slots for
// each card count (5 to 10), the description cards' area, the fade, the arrow and the confetti, BucketSoundMgr,
// BucketUIManager, MBFPopupMgr (back) and ScreenMgr with the end screen.
using System.Collections.Generic;
using UnityEngine;
using static BucketScenes;

public static class FlashcardsScenes
{
	/// <summary>The layer of the scenes' own NGUI root, apart from the shared UI root's.</summary>
	const int Layer = BucketScenes.Layer;
	/// <summary>The toolbar's tabs, as tags: three bundled picture sets (images/gallery/&lt;tag&gt;), the camera roll and typed text.</summary>
	static readonly string[] Tabs = { "Animals", "Shapes", "Objects", "CustomPhotos", "Numbers" };

	public static void BuildEditor()
	{
		Transform root = Root();
		MBFPopupMgr popups = Make.Add<MBFPopupMgr>(Make.Go("_PopupMgr", root));
		ScreenMgr screens = Make.Add<ScreenMgr>(Make.Go("_ScreenMgr", root));
		BucketUIManager ui = Make.Add<BucketUIManager>(Make.Go("_UIManager", root));

		GameObject editorGo = Make.Go("_FlashcardsEditor", root);
		FlashcardsEditor editor = Make.Add<FlashcardsEditor>(editorGo);
		editor.cardSlots = new List<FlashcardSlot>();
		editor.gridRowOne = Make.Add<UIGrid>(Make.Go("RowOne", editorGo.transform, -380f, 190f), g => g.cellWidth = 190f);
		editor.gridRowTwo = Make.Add<UIGrid>(Make.Go("RowTwo", editorGo.transform, -380f, -30f), g => g.cellWidth = 190f);
		editor.cardSlotPrefab = Slot();
		Make.Button("BackButton", root, popups, "ShowB2C", -450f, 330f, 80, 80);
		editor.saveBtn = Make.Button("DoneButton", root, editor, "CheckGameValidity", 430f, 330f, 140, 70);
		Localized(editor.saveBtn, "MBFDone");
		ui.testSaveBtn = editor.saveBtn.gameObject;

		Toolbar(root);

		popups.popups = new GameObject[5];
		SavePopups(popups, ui, editor, "BackToMain", "SaveFlashcards", "MBF", out popups.titleInsertButtonsTP).CopyTo(popups.popups, 0);
		ui.titleConfirmBtn.onClick.Add(new EventDelegate(screens, "ShowFinalScreen"));
		popups.popups[3] = Popup("RulesPopup", popups.transform, "MBFRules");
		Localized(Make.Button("RulesOkButton", popups.popups[3].transform, popups, "HideAll", 0f, -80f, 160, 70), "dashConfirm");
		popups.popups[4] = Popup("SharePopup", popups.transform, "");
		Localized(Make.Button("ShareCloseButton", popups.popups[4].transform, popups, "HideAll", 0f, -80f, 160, 70), "dashCancel");
		popups.blackOverlay = Make.Widget<UISprite>("BlackOverlay", popups.transform, 0f, 0f, 1024, 768, 0);
		popups.blackOverlay.gameObject.SetActive(false);

		GameObject end = EndScreen("FinalScreen", screens.transform);
		ui.endSequenceNameLbl = Make.Label("EndLabel", end.transform, "", 0f, 150f);
		Transform buttons = Make.Go("Buttons", end.transform, 0f, -120f).transform;
		Localized(Make.Button("PlayButton", buttons, editor, "PlayCreatedGame", -330f, 0f, 200, 80), "MBFPlay");
		Localized(Make.Button("NewButton", buttons, editor, "RestartEditor", -110f, 0f, 200, 80), "MBFNew");
		Localized(Make.Button("HomeButton", buttons, editor, "BackToMain", 110f, 0f, 200, 80), "MBFHome");
		ui.shareButton = Make.Button("ShareButton", buttons, popups, "ShowShare", 330f, 0f, 200, 80);
		screens.screens = new[] { end };
	}

	public static void BuildPlayer()
	{
		Transform root = Root();
		MBFPopupMgr popups = Make.Add<MBFPopupMgr>(Make.Go("_PopupMgr", root));
		ScreenMgr screens = Make.Add<ScreenMgr>(Make.Go("_ScreenMgr", root));
		BucketUIManager ui = Make.Add<BucketUIManager>(Make.Go("_UIManager", root));
		SoundMgr(root);

		GameObject ctrlGo = Make.Go("_FlashcardsPlayer", root);
		FlashcardsPlayerCtrl ctrl = Make.Add<FlashcardsPlayerCtrl>(ctrlGo);
		ctrl.cardsList = new List<FlashcardCard>();
		ctrl.flashcardPrefab = Card();
		ctrl.fcTitleLabel = Make.Label("Title", root, "", 0f, 340f);
		ctrl.fcTipLabel = Make.Label("Tip", root, "", 0f, 290f);
		Make.Add<MBTipMessage>(ctrl.fcTipLabel.gameObject);
		ctrl.dCardsCounterLbl = Make.Label("Counter", root, "n/n", 400f, -270f);
		ctrl.grids = new GameObject[6];
		for (int n = 5; n <= 10; n++)
		{
			GameObject grid = Make.Go("Grid" + n, ctrlGo.transform, 0f, 0f);
			int perRow = (n + 1) / 2;
			for (int i = 0; i < n; i++)
			{
				int row = i / perRow, col = i % perRow, inRow = row == 0 ? perRow : n - perRow;
				Make.Go("Slot" + (i + 1), grid.transform, (col - (inRow - 1) / 2f) * 190f, row == 0 ? 150f : -70f);
			}
			grid.SetActive(false);
			ctrl.grids[n - 5] = grid;
		}
		ctrl.descriptionCardsArea = Make.Go("DescriptionCards", ctrlGo.transform, 0f, -270f);
		GameObject fade = Make.Go("WhiteFade", root, 0f, 0f, typeof(UIPanel));
		fade.GetComponent<UIPanel>().depth = 500;
		ctrl.whiteFadeTA = Make.Fade(Make.Widget<UISprite>("White", fade.transform, 0f, 0f, 1024, 768, 0).gameObject, 0f, 1f, 0.5f);
		ctrl.whiteFadeTA.GetComponent<UISprite>().alpha = 0f;
		GameObject arrow = Make.Widget<UISprite>("BlueArrow", root, -150f, -270f, 80, 60).gameObject;
		ctrl.blueArrowTA = Make.Add<TweenPosition>(arrow, t => { t.from = new Vector3(-170f, -270f, 0f); t.to = new Vector3(-140f, -270f, 0f); t.style = UITweener.Style.PingPong; });
		arrow.SetActive(false);
		ctrl.coriandoli = Make.Add<ParticleSystem>(Make.Go("Confetti", root));

		popups.popups = new[] { Popup("BackPopup", popups.transform, "") };
		Localized(Make.Button("LeaveButton", popups.popups[0].transform, ctrl, "LoadMain", -120f, -80f, 160, 70), "dashConfirm");
		Localized(Make.Button("StayButton", popups.popups[0].transform, popups, "HideAll", 120f, -80f, 160, 70), "dashCancel");
		popups.titleInsertButtonsTP = Make.Add<TweenPosition>(Make.Go("TitleButtons", popups.transform), t => t.enabled = false);
		popups.blackOverlay = Make.Widget<UISprite>("BlackOverlay", popups.transform, 0f, 0f, 1024, 768, 0);
		popups.blackOverlay.gameObject.SetActive(false);
		Make.Button("BackButton", root, popups, "ShowB2C", -450f, 330f, 80, 80);

		GameObject end = EndScreen("EndScreen", screens.transform);
		ctrl.attempsLabel = Make.Label("MistakesLabel", end.transform, "", 0f, 150f);
		Make.Add<ParticleSystem>(Make.Go("Confetti", end.transform));
		Transform buttons = Make.Go("Buttons", end.transform, 0f, -120f).transform;
		Localized(Make.Button("ReplayButton", buttons, ctrl, "RestartGame", -330f, 0f, 200, 80), "MBFReplay");
		Localized(Make.Button("EditorButton", buttons, ctrl, "LoadEditor", -110f, 0f, 200, 80), "MBFNew");
		Localized(Make.Button("HomeButton", buttons, ctrl, "LoadMain", 110f, 0f, 200, 80), "MBFHome");
		ui.shareButton = Make.Button("ShareButton", buttons, null, null, 330f, 0f, 200, 80);
		screens.screens = new[] { end };
	}

	/// <summary>The games' sounds, keyed as the scripts ask for them.</summary>
	static void SoundMgr(Transform parent)
	{
		GameObject go = Make.Go("_SoundMgr", parent);
		BucketSoundMgr sounds = Make.Add<BucketSoundMgr>(go);
		sounds.aS = Make.Add<AudioSource>(go);
		sounds.soundClipsKeys = new List<string> { "error", "win", "card_flip" };
		sounds.soundClips = new List<AudioClip>();
		foreach (string key in sounds.soundClipsKeys) sounds.soundClips.Add(new AudioClip { name = key, length = 1f });
	}

	/// <summary>The picture toolbar below the cards: it slides up when a grid is shown; its tabs are off until the first
	/// card is added; the shared picture grids, with the flashcards' templates, and the in-app camera.</summary>
	static void Toolbar(Transform root)
	{
		GameObject bar = Make.Go("Toolbar", root, 0f, -120f, typeof(UIPanel));
		bar.GetComponent<UIPanel>().depth = 200;
		Make.Add<AudioSource>(bar);
		Make.Add<TweenPosition>(bar, t => { t.from = new Vector3(0f, -120f, 0f); t.to = Vector3.zero; t.duration = 0.2f; t.enabled = false; });
		MBFImagesScrollviewCtrl ctrl = Make.Add<MBFImagesScrollviewCtrl>(bar);
		ctrl.loadingLabel = Make.Label("LoadingLabel", bar.transform, "...", 0f, -200f);
		ctrl.loadingLabel.gameObject.SetActive(false);
		ctrl.noContentLabel = Make.Label("NoContentLabel", bar.transform, "", 0f, -200f);

		// The tabs sit above the pictures, whose grids the anchor pins to the bottom edge while the toolbar slides up.
		ctrl.imagesBarToggles = new MB_FToolToggle[Tabs.Length];
		for (int i = 0; i < Tabs.Length; i++)
		{
			UISprite tab = Make.Widget<UISprite>(Tabs[i] + "Toggle", bar.transform, -300f + 150f * i, -160f, 130, 60, 2);
			tab.gameObject.tag = Tabs[i];
			Make.Add<BoxCollider>(tab.gameObject, b => { b.size = new Vector3(130f, 60f, 1f); b.enabled = false; });
			UIToggle toggle = Make.Add<UIToggle>(tab.gameObject);
			UIButton button = Make.Add<UIButton>(tab.gameObject);
			MB_FToolToggle tool = Make.Add<MB_FToolToggle>(tab.gameObject);
			toggle.onChange.Add(new EventDelegate(tool, "ToggleState"));
			button.onClick.Add(new EventDelegate(tool, "ButtonCallback"));
			Make.Label("Label", tab.transform, Tabs[i], 0f, 0f, 3);
			ctrl.imagesBarToggles[i] = tool;
		}
		UISprite overlay = Make.Widget<UISprite>("TogglesOverlay", bar.transform, 0f, -160f, 760, 70, 1);
		ctrl.togglesOverlayTA = Make.Fade(overlay.gameObject, 0f, 1f);
		overlay.gameObject.SetActive(false);
		GameObject triangle = Make.Widget<UISprite>("Triangle", bar.transform, -300f, -120f, 30, 20, 3).gameObject;
		Make.Add<TweenPosition>(triangle, t => { t.duration = 0.2f; t.enabled = false; });
		Make.Add<TweenScale>(triangle, t => { t.from = Vector3.zero; t.to = Vector3.one; t.duration = 0.2f; t.enabled = false; });
		triangle.transform.localScale = Vector3.zero;
		Make.Add<ScrollviewTriangle>(triangle);

		MBFScrollviewCard thumbnail = Thumbnail();
		GalleryPicture photo = Photo();
		foreach (string tag in Tabs)
		{
			ImagesView images = PicturePrefabs.Grid(bar.transform, tag, ctrl, 0f, 0f);
			images.transform.parent.localScale = Vector3.zero;
			images.transform.parent.GetComponent<UIPanel>().depth = 210;
			// A card takes its picture's type from the grid, and the saved game names the type's folder by it.
			images.picturesGrid.gameObject.tag = tag;
			images.picturesGrid.GetComponent<UIAnchor>().side = UIAnchor.Side.BottomLeft;
			images.flashPicPrefab = thumbnail;
			if (images.cameraButton != null) images.cameraButton.transform.localPosition = new Vector3(-440f, -290f, 0f);
			images.picPrefab = photo;
		}
		ctrl.camModulePrefab = PicturePrefabs.CameraModule();
	}

	/// <summary>A bundled picture in a toolbar grid: a tap puts it on the selected card.</summary>
	static MBFScrollviewCard Thumbnail()
	{
		GameObject go = Make.Go("Picture");
		go.layer = Layer;
		Make.Add<UITexture>(go, t => { t.SetDimensions(100, 100); t.depth = 5; });
		Make.Add<BoxCollider>(go, b => b.size = new Vector3(100f, 100f, 1f));
		UIButton button = Make.Add<UIButton>(go);
		MBFScrollviewCard card = Make.Add<MBFScrollviewCard>(go);
		button.onClick.Add(new EventDelegate(card, "ChooseImage"));
		Make.Add<UIDragScrollView>(go);
		Engine.MakePrefab(go);
		return card;
	}

	/// <summary>A camera-roll photo in the custom photos grid: a tap puts it on the selected card, its delete button removes the file.</summary>
	static GalleryPicture Photo()
	{
		GameObject go = Make.Go("Photo");
		go.layer = Layer;
		UITexture tex = Make.Add<UITexture>(go, t => { t.SetDimensions(100, 100); t.depth = 5; });
		Make.Add<BoxCollider>(go, b => b.size = new Vector3(100f, 100f, 1f));
		UIButton button = Make.Add<UIButton>(go);
		MBFScrollviewCard card = Make.Add<MBFScrollviewCard>(go);
		button.onClick.Add(new EventDelegate(card, "ChooseImage"));
		Make.Add<UIDragScrollView>(go);
		GalleryPicture picture = Make.Add<GalleryPicture>(go, p => p.picture_UITexture = tex);
		picture.deleteButton = Make.Button("DeleteButton", go.transform, picture, "DeletePicture", 40f, 40f, 30, 30);
		picture.deleteButton.GetComponent<UISprite>().depth = 6;
		Engine.MakePrefab(go);
		return picture;
	}

	/// <summary>An editor slot: blank, "add" and card faces; the card's toggle selects it; the picture side with its
	/// typed-text field, the description side with its field, and the edit buttons (remove, flip).</summary>
	static GameObject Slot()
	{
		GameObject go = Make.Go("Flashcard");
		go.layer = Layer;
		Make.Add<UIPanel>(go);
		FlashcardSlot slot = Make.Add<FlashcardSlot>(go);
		slot.blankCardGO = Make.Widget<UISprite>("BlankCard", go.transform, 0f, 0f, 160, 200, 1).gameObject;
		UIButton add = Make.Button("AddCard", go.transform, slot, "AddNewFlashcard", 0f, 0f, 160, 200);
		slot.addCardGO = add.gameObject;

		UISprite card = Make.Widget<UISprite>("Card", go.transform, 0f, 0f, 160, 200, 1);
		slot.theCard = card.gameObject;
		slot.cardBaseGO = card.gameObject;
		Make.Add<BoxCollider>(card.gameObject, b => b.size = new Vector3(160f, 200f, 1f));
		slot.cardToggle = Make.Add<UIToggle>(card.gameObject, t => t.group = 3);
		slot.cardToggle.onChange.Add(new EventDelegate(slot, "SelectToggle"));

		slot.cardUITex = Make.Widget<UITexture>("Picture", card.transform, 0f, 0f, 140, 140, 2);
		slot.cardTexTC = Make.Add<TweenColor>(slot.cardUITex.gameObject, t => { t.duration = 0.325f; t.enabled = false; });
		slot.cardTexTipLabel = Make.Label("Tip", slot.cardUITex.transform, "", 0f, 0f, 3);
		slot.cardUII = Make.Input("TextInput", slot.cardUITex.transform, "", 0f, 0f, 140, 140);
		slot.cardUII.GetComponent<UISprite>().depth = 5;
		slot.cardUII.GetComponent<BoxCollider>().enabled = false;
		slot.cardUILShadow = slot.cardUII.label;
		slot.cardUII.onChange.Add(new EventDelegate(slot, "UpdateShadowLabel"));

		slot.cardDescriptionInput = Make.Input("DescriptionInput", card.transform, "", 0f, 0f, 140, 140);
		slot.cardDescriptionInput.GetComponent<UISprite>().depth = 6;
		slot.cardDescrUITex = Make.Widget<UITexture>("Backdrop", slot.cardDescriptionInput.transform, 0f, 0f, 140, 140, 6);
		slot.cardDescrTC = Make.Add<TweenColor>(slot.cardDescrUITex.gameObject, t => { t.duration = 0.325f; t.enabled = false; });
		slot.descriptionLabel = slot.cardDescriptionInput.label;
		slot.descriptionLabel.name = "Description";
		slot.descriptionLabel.depth = 7;
		slot.cardDescriptionInput.onChange.Add(new EventDelegate(slot, "SetDescription"));

		slot.cardEditGO = Make.Go("Edit", card.transform);
		Make.Button("RemoveButton", slot.cardEditGO.transform, slot, "Remove", -55f, 85f, 40, 30).GetComponent<UISprite>().depth = 8;
		slot.cardFlipBtn = Make.Button("FlipButton", slot.cardEditGO.transform, slot, "FlipCard", 55f, 85f, 40, 30);
		slot.cardFlipBtn.GetComponent<UISprite>().depth = 8;
		return Engine.MakePrefab(go);
	}

	/// <summary>A player card: tapped through its button; the picture side (a picture or its text), the description side
	/// with the picture behind it, and the sparkles of a right match.</summary>
	static GameObject Card()
	{
		GameObject go = Make.Go("Flashcard");
		go.layer = Layer;
		Make.Add<UIPanel>(go);
		Make.Widget<UISprite>("Base", go.transform, 0f, 0f, 160, 200, 1);
		Make.Add<BoxCollider>(go, b => b.size = new Vector3(160f, 200f, 1f));
		UIButton button = Make.Add<UIButton>(go);
		Make.Add<AudioSource>(go);
		FlashcardCard card = Make.Add<FlashcardCard>(go);
		button.onClick.Add(new EventDelegate(card, "Choose"));
		card.cardUITex = Make.Widget<UITexture>("Picture", go.transform, 0f, 0f, 140, 140, 2);
		card.cardTexTC = Make.Add<TweenColor>(card.cardUITex.gameObject, t => { t.duration = 0.325f; t.enabled = false; });
		card.cardUIL = Make.Label("PictureText", card.cardUITex.transform, "", 0f, 0f, 3);
		card.descriptionLabel = Make.Label("Description", go.transform, "", 0f, 0f, 5);
		card.cardDescrTC = Make.Add<TweenColor>(card.descriptionLabel.gameObject, t => { t.duration = 0.325f; t.enabled = false; });
		card.backUITex = Make.Widget<UITexture>("BackPicture", card.descriptionLabel.transform, 0f, 40f, 60, 60, 4);
		card.backUIL = Make.Label("BackText", card.descriptionLabel.transform, "", 0f, 40f, 4);
		card.greenFeedbackPS = Make.Add<ParticleSystem>(Make.Go("Sparkles", go.transform));
		return Engine.MakePrefab(go);
	}
}
