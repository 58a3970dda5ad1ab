/*
 * Switches among three story screens: screens[0] title input, screens[1] editor ending and
 * screens[2] player ending. Each Show method hides all screens, then loads a full background from
 * Resources using the first page's first imageName. Update keeps the title screen's buttons and
 * confirm state in line with the input.
 */
using UnityEngine;

public class SCScreenMngr : MonoBehaviour {
    public GameObject[] screens;
    public StoryEditor editor;

    public UIInput titleInput;
    public TweenPosition titleBtnsTP;
    public UIButton titleConfirmBtn;
    public UITexture titleBg;
    public UITexture playerFinalBg;
    public UITexture endBg;
    public UILabel storyTitle;
    public UILabel storyPlayerTitle;

    public UIButton storyPlayerFinalEditButton;
    public UIButton storyEditorFinalShare_Button;
    public UIButton storyEditorFinalShare_Button0;

    public UILabel shareLbl;
    public UILabel shareLbl0;

    void Awake() {
        HideAllScreens();
    }

    void Update() {
        if (screens[0].activeSelf) {
            // Plays the button tween only when it is not already at the target end, so it is not
            // restarted every frame.
            if (titleInput.isSelected && titleBtnsTP.value != titleBtnsTP.to)
                titleBtnsTP.PlayForward();
            else if (!titleInput.isSelected && titleBtnsTP.value != titleBtnsTP.from)
                titleBtnsTP.PlayReverse();

            string userInput = titleInput.value.Trim();
            // A title of only spaces trims to empty and disables confirm; the enabled state
            // changes only when it differs.
            if (userInput == string.Empty && titleConfirmBtn.isEnabled == true)
                titleConfirmBtn.isEnabled = false;
            else if (userInput != string.Empty && titleConfirmBtn.isEnabled == false)
                titleConfirmBtn.isEnabled = true;
        }
    }

    public void ShowInputTitle() {
        HideAllScreens();
        titleInput.value = editor.storyTitle;
        string imgName = editor.storyPages[0][0].imageName;
        string path = "backgrounds_full/" + imgName;
        Texture tex;
        // Image names containing "limbo" use the editor's default background instead of a
        // Resources lookup.
        if (imgName.ToLower().Contains("limbo")) {
            endBg.mainTexture = titleBg.mainTexture = tex = editor.defaultBg;
        } else {
            endBg.mainTexture = titleBg.mainTexture = tex = Resources.Load(path) as Texture2D;
        }
        screens[0].SetActive(true);
    }

    public void ShowEditorEnding() {
        // The typed title is stored in the editor before the screens are switched.
        editor.SetStoryTitle(titleInput.value);
        storyTitle.text = titleInput.value;
        HideAllScreens();
        string path = "backgrounds_full/" + editor.storyPages[0][0].imageName;
        titleBg.mainTexture = Resources.Load(path) as Texture2D;
        screens[1].SetActive(true);

        //Utilizado para que despues al volver, aparezca de nuevo pero no aparezca en el final anterior a este
        storyEditorFinalShare_Button0.transform.localScale = Vector3.zero;
    }

    public void ShowPlayerEnding() {
        storyPlayerTitle.text = editor.storyTitleLabel.text;
        // The edit button follows the editor's editable flag.
        storyPlayerFinalEditButton.isEnabled = editor.isEditable;
        HideAllScreens();
        string path = "backgrounds_full/" + editor.storyPages[0][0].imageName;
        playerFinalBg.mainTexture = Resources.Load(path) as Texture2D;
        screens[2].SetActive(true);

        //Utilizado para que despues al volver, aparezca de nuevo pero no aparezca en el final anterior a este
        storyEditorFinalShare_Button.transform.localScale = Vector3.zero;
    }

    public void HideAllScreens() {
        foreach (GameObject go in screens)
            go.SetActive(false);
    }
}
