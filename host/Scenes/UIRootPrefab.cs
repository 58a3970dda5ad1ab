// The prefab "ui/UI Root - UI_MGR": the shared UI root that UIMKInteraction keeps across scenes, with the loading
// spinner, the white fade, the avatar panel and its avatar prefabs, the chosen-avatar frame, the confirm popup and
// the install/login popup; and the PIN popup prefabs: the parent's PIN that UserAvatar opens and the parental gate
// that MasterAppLinkButton opens.
using UnityEngine;

public static class UIRootPrefab
{
	/// <summary>The layer UserAvatar moves the chosen avatar's clone to.</summary>
	const int CloneLayer = 16;

	public static GameObject Build()
	{
		GameObject root = Make.UIRoot("UI Root - UI_MGR", Make.UI, (1 << Make.UI) | (1 << CloneLayer), 10f);
		UIMKInteraction ui = Make.Add<UIMKInteraction>(root);
		ui.uiCamera = root.GetComponentInChildren<Camera>();

		UISprite white = Make.Widget<UISprite>("White-Background", root.transform, 0f, 0f, 1024, 768, 0);
		white.alpha = 0f;
		Make.Fade(white.gameObject, 0f, 1f, 0.5f);

		GameObject loading = Make.Go("Loading", root.transform, 0f, 0f, typeof(UIPanel));
		loading.GetComponent<UIPanel>().depth = 200;
		ui.loadingTA = Make.Fade(loading, 0f, 1f);
		ui.loadingTA.value = 0f;
		ui.loadingIcon = Make.Widget<UISprite>("LoadingIcon", loading.transform, 0f, 0f, 120, 120);

		ui.avatarPanel = AvatarPanel(root.transform);
		ui.avatarFrame = AvatarFrame(root.transform);
		ui.confirmPopup = ConfirmPopup();
		ui.pokePopup = PokePopup(root.transform);
		PauseOverlay(root.transform);
		return root;
	}

	static AvatarPanel AvatarPanel(Transform root)
	{
		GameObject go = Make.Go("AvatarPanel", root, 0f, 0f, typeof(UIPanel));
		go.GetComponent<UIPanel>().depth = 100;
		AvatarPanel panel = Make.Add<AvatarPanel>(go);
		panel.ta = Make.Fade(go, 0f, 1f);
		GameObject scroll = Make.Go("ScrollView", go.transform, 0f, 0f, typeof(UIScrollView));
		panel.avatarsGrid = Make.Add<UIGrid>(Make.Go("Grid", scroll.transform, 0f, 0f, typeof(UICenterOnChild)), g => g.cellWidth = 350f);
		panel.avatarNameLabel = Make.Label("AvatarName", go.transform, "", 0f, -250f, 3);
		panel.avatarNameLabel.gameObject.tag = "AvatarName";
		panel.avNameLabelTA = Make.Fade(panel.avatarNameLabel.gameObject, 0f, 1f);
		panel.closeButton = Make.Button("CloseButton", go.transform, panel, "Hide", 450f, 320f, 80, 80);
		panel.guestPrefab = Avatar("Guest");
		panel.avatarPrefab = Avatar("Avatar");
		return panel;
	}

	/// <summary>An avatar as the panel's grid holds it: its picture is the button that chooses it.</summary>
	static GameObject Avatar(string name)
	{
		UITexture image = Make.Widget<UITexture>(name, null, 0f, 0f, 300, 300, 5);
		GameObject go = image.gameObject;
		go.layer = Make.UI;
		Make.Add<BoxCollider>(go, b => b.size = new Vector3(300f, 300f, 1f));
		UserAvatar avatar = Make.Add<UserAvatar>(go);
		Make.Add<UIButton>(go).onClick.Add(new EventDelegate(avatar, "ChooseAvatar"));
		Make.Add<UIDragScrollView>(go);
		avatar.imageUIT = image;
		avatar.imageOneEyeUIT = Make.Widget<UITexture>("ImageOneEye", go.transform, 0f, 0f, 300, 300, 6);
		avatar.imageOneEyeUIT.alpha = 0f;
		Make.Fade(avatar.imageOneEyeUIT.gameObject, 0f, 1f, 0.15f);
		avatar.imageClosedEyeUIT = Make.Widget<UITexture>("ImageClosedEye", go.transform, 0f, 0f, 300, 300, 7);
		avatar.imageClosedEyeUIT.alpha = 0f;
		if (name == "Avatar") avatar.pincodePrefab = Engine.MakePrefab(PinPopup(null, PinCodeType.FourDigits));
		return Engine.MakePrefab(go);
	}

	static UIPanel AvatarFrame(Transform root)
	{
		GameObject go = Make.Go("AvatarFrame", root, 0f, 0f, typeof(UIPanel));
		UIPanel frame = go.GetComponent<UIPanel>();
		frame.depth = 110;
		frame.alpha = 0f;
		ChosenAvatarFrame chosen = Make.Add<ChosenAvatarFrame>(go);
		chosen.tweenAlpha = Make.Fade(go, 0f, 1f);
		GameObject namePanel = Make.Go("NamePanel", go.transform, 0f, -200f, typeof(UIPanel));
		chosen.framePanel = namePanel.GetComponent<UIPanel>();
		chosen.framePanel.depth = 120;
		Make.Fade(namePanel, 0f, 1f);
		Make.Add<TweenPosition>(namePanel, t => { t.from = new Vector3(0f, 3700f, 0f); t.to = new Vector3(0f, -200f, 0f); t.enabled = false; });
		chosen.frameLabel = Make.Label("Balloon", namePanel.transform, "");
		chosen.frameLabel.gameObject.tag = "Balloon";
		return frame;
	}

	static ConfirmPopup ConfirmPopup()
	{
		GameObject go = Make.Go("ConfirmPopup", null, 0f, 0f, typeof(UIPanel));
		go.layer = Make.UI;
		go.GetComponent<UIPanel>().depth = 140;
		ConfirmPopup popup = Make.Add<ConfirmPopup>(go);
		popup.warning_Lbl = Make.Label("Warning", go.transform, "", 0f, 80f, 20);
		Make.Button("ConfirmButton", go.transform, popup, "ConfirmCallback", -120f, -80f);
		Make.Button("CancelButton", go.transform, popup, "CancelCallback", 120f, -80f);
		Engine.MakePrefab(go);
		return popup;
	}

	/// <summary>The pause overlay: it stays in the persistent root, shown over a game paused in the background, with its
	/// resume button below the middle of the screen.</summary>
	static void PauseOverlay(Transform root)
	{
		GameObject go = Make.Go("PauseOverlay", root, 0f, -300f, typeof(UIPanel));
		go.GetComponent<UIPanel>().depth = 190;
		PauseOverlay overlay = Make.Add<PauseOverlay>(go);
		Make.Button("ResumeButton", go.transform, overlay, "ResumeGameFromPause", 0f, 0f, 300, 120);
	}

	static InstallLoginPopup PokePopup(Transform root)
	{
		GameObject go = Make.Go("PokePopup", root, 0f, 0f, typeof(UIPanel));
		go.GetComponent<UIPanel>().depth = 150;
		InstallLoginPopup popup = Make.Add<InstallLoginPopup>(go);
		popup.messageLabel = Make.Label("Message", go.transform, "", 0f, 80f, 20);
		Make.Button("OkButton", go.transform, popup, "OkCallback", -120f, -80f);
		popup.cancelButton = Make.Button("CancelButton", go.transform, popup, "CancelCallback", 120f, -80f).gameObject;
		go.SetActive(false);
		return popup;
	}

	/// <summary>The parental gate: a UI root of its own holding a three-number PIN popup, as PinCode removes the whole root.</summary>
	public static GameObject ParentalGate()
	{
		GameObject root = Make.UIRoot("ParentalGate", Make.UI, 1 << Make.UI, 20f);
		PinPopup(root.transform, PinCodeType.ThreeDigits);
		return Engine.MakePrefab(root);
	}

	/// <summary>A PIN popup over a background that takes the touches: title, subtitle, one input that checks the PIN as it changes, confirm (off until the PIN is right) and close.</summary>
	static GameObject PinPopup(Transform parent, PinCodeType type)
	{
		GameObject go = Make.Go("PinCode", parent, 0f, 0f, typeof(UIPanel));
		go.layer = Make.UI;
		go.GetComponent<UIPanel>().depth = 130;
		PinCode pin = Make.Add<PinCode>(go);
		pin.pinType = type;
		pin.ta = Make.Fade(go, 0f, 1f);
		UISprite background = Make.Widget<UISprite>("Background", go.transform, 0f, 0f, 1024, 768, 0);
		Make.Add<BoxCollider>(background.gameObject, b => b.size = new Vector3(1024f, 768f, 1f));
		pin.popupTitle = Make.Label("Title", go.transform, "PIN_CODE_HEADER", 0f, 160f, 20);
		Make.Add<LocalizedLabel>(pin.popupTitle.gameObject);
		pin.popupSubtitle = Make.Label("Subtitle", go.transform, "", 0f, 90f, 20);
		UIInput input = Make.Input("PinInput", go.transform, "", 0f, 0f);
		input.onChange.Add(new EventDelegate(pin, "CheckPin"));
		pin.pinUIInputs = new[] { input };
		pin.confirmBtn = Make.Button("ConfirmButton", go.transform, pin, "ConfirmPin", -120f, -120f);
		pin.confirmBtn.isEnabled = false;
		Make.Button("CloseButton", go.transform, pin, "Close", 120f, -120f);
		return go;
	}
}
