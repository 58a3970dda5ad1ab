/*
 * Drives the story editor's popup panels, held by index in popups: 0 page tools, 1 back to the
 * container app, 2 page removal and 3 share. Each Show method bails out while the touch keyboard
 * is visible. All but ShowRemoval hide the other panels first. Page-tool toggles call
 * SetupConfirmAction, which rewires the confirm button so it runs Hide and then the chosen editor
 * action.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
    private UILabel popupLabel;

    public StoryEditor editor;
    public UIButton confirmButton;
    public UIButton cancelButton;
    public UIToggle[] toggles;
    public GameObject[] popups;

    public UISprite removeSprite;
    public UILabel removeText;
    public Collider removeCollider;

    private AudioSource addPageSound;

    public string text {
        get { return popupLabel.text; }
        set { popupLabel.text = value; }
    }

	void Awake () {
        addPageSound = GetComponent<AudioSource>();
        // Resets every toggle to off, allowing none selected, so no tool starts chosen.
        foreach(UIToggle tgl in toggles) {
            tgl.optionCanBeNone = true;
            tgl.value = false;
            tgl.startsActive = false;
        }
        HideAll();
        // This runs after HideAll, so the default lookup only finds labels on objects that are
        // still active, not inside the hidden panels.
        popupLabel = GetComponentInChildren<UILabel>();
        EventDelegate.Add(cancelButton.onClick, Hide);
	}

    public void Show() {
    }

    public void Hide() {
        HideAll();
        foreach (UIToggle tgl in toggles) {
            tgl.value = false;
            tgl.startsActive = false;
        }
    }

    public void HideAll() {
        foreach (GameObject go in popups) go.SetActive(false);
    }


    public void ShowPageTools() {

        if (IsTouchScreenKeyboardOpened()) {
            KeychainWrapper.Log("ShowPageTools... but keyboard open... ignore!!!");
            return;
        }

        KeychainWrapper.Log("ShowPageTools");
        // Confirm stays disabled until a tool toggle is picked.
        confirmButton.isEnabled = false;
        KeychainWrapper.Log("confirmButton.isEnabled");

        HideAll();
        KeychainWrapper.Log("HideAll");
        
        popups[0].SetActive(true);
        KeychainWrapper.Log("popups[0].SetActive");
        
        // Removal is possible only when the editor has at least one page; otherwise its sprite and
        // text drop to half alpha.
        removeCollider.enabled = StoryEditor.instance.storyPages.Count > 0;
        KeychainWrapper.Log("removeCollider.enabled");
        
        removeSprite.alpha = removeText.alpha = removeCollider.enabled ? 1 : 0.5f;
        KeychainWrapper.Log("removeSprite.alpha");
    }

    public void ShowB2C() {
        // Returns early when the panel is already open, so the label is not processed again.
        if (popups[1].activeSelf == true)
            return;

        if (IsTouchScreenKeyboardOpened()) {
            KeychainWrapper.Log("ShowB2C... but keyboard open... ignore!!!");
            return;
        }

        HideAll();
        popups[1].SetActive(true);
        UILabel lbl = GetComponentInChildren<UILabel>();
        // Translates the label only while it still holds a raw key, so an already translated label
        // is left alone.
        if (lbl.text == "popupBack2ContainerApp" || lbl.text == "popupBack2ContainerAppPlayer") {
            lbl.text = LocalizationService.GetString(lbl.text);
        }
    }

    public void ShowRemoval() {
        if (IsTouchScreenKeyboardOpened()) {
            KeychainWrapper.Log("ShowRemoval... but keyboard open... ignore!!!");
            return;
        }

        // Does not hide other panels, so the removal panel opens on top of whatever is showing.
        popups[2].SetActive(true);
    }

    public void ShowShare() {
        if (IsTouchScreenKeyboardOpened()) {
            KeychainWrapper.Log("ShowShare... but keyboard open... ignore!!!");
            return;
        }

        HideAll();
        popups[3].SetActive(true);
    }

    public void SetupConfirmAction() {
        // Enabled state is the inverse of the clicked toggle's value at the moment of the call.
        confirmButton.isEnabled = !UIButton.current.GetComponent<UIToggle>().value;
        // Clearing drops the action from a previous selection; Hide is added first so the panels
        // close before the action runs.
        confirmButton.onClick.Clear();
        EventDelegate.Add(confirmButton.onClick, Hide);
        // Dispatches on the first character of the clicked button's name: for example "3…" wires
        // Hide then ShowRemoval. Any other leading character leaves only Hide.
        switch (UIButton.current.name.Substring(0, 1)) {
            case "1":
                EventDelegate.Add(confirmButton.onClick, AddPage);
                break;
            case "2":
                EventDelegate.Add(confirmButton.onClick, DuplicatePage);
                break;
            case "3":
                EventDelegate.Add(confirmButton.onClick, ShowRemoval);
                break;
            case "4":
                EventDelegate.Add(confirmButton.onClick, EndStory);
                break;
        }
    }

    public void AddPage() {
        editor.AddPage();
        addPageSound.Play();
    }

    public void DuplicatePage() {
        editor.DuplicatePage();
        addPageSound.Play();
    }

    public void RemovePageConfirmation() {
        ShowRemoval();
    }

    public void EndStory() {
        editor.EndStory();
    }

    void ConfirmCallback() {
        Hide();
    }
    
    bool IsTouchScreenKeyboardOpened() {
        return TouchScreenKeyboard.visible;
    }
}
