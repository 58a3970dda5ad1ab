/*
 * Shows one popup from a fixed array by index (0 back to container, 1 edit, 2 title insertion, 3
 * editor rules, 4 share), with each Show method hiding all popups first. Awake sets the static
 * instance, chooses the back-to-container label's localization key from the loaded scene name,
 * localizes it and hides everything again.
 */
using UnityEngine;

public class MBFPopupMgr : MonoBehaviour
{
    public static MBFPopupMgr instance = null;

    public GameObject[] popups;
    public TweenPosition titleInsertButtonsTP;
    public UISprite blackOverlay;
    private UILabel b2cLabel;

    void Awake()
    {
        instance = this;
        // Popup 0 is activated first so GetComponentInChildren can find its label.
        ShowB2C();

        b2cLabel = popups[0].GetComponentInChildren<UILabel>();
        if (Application.loadedLevelName == "FlashcardsEditor")
        {
            b2cLabel.text = "popupBack2ContainerApp";
        }
        else
        {
            b2cLabel.text = "popupBack2ContainerAppPlayer";
        }

        b2cLabel.text = LocalizationService.GetString(b2cLabel.text, false);

        HideAll();
    }
    void OnDestroy()
    {
        instance = null;
    }

    public void HideAll()
    {
        foreach (GameObject pop in popups)
        {
            pop.SetActive(false);
        }
        // Hiding also reverses the title insertion buttons tween.
        titleInsertButtonsTP.PlayReverse();
    }
    public void ShowB2C()
    {
        HideAll();
        popups[0].SetActive(true);
    }
    public void ShowEdit()
    {
        HideAll();
        popups[1].SetActive(true);
    }
    public void ShowTitleInsertion()
    {
        HideAll();
        popups[2].SetActive(true);
        // Rewinding makes the buttons animate in from the start each time, and the input is then
        // focused.
        titleInsertButtonsTP.ResetToBeginning();
        titleInsertButtonsTP.PlayForward();
        popups[2].GetComponentInChildren<UIInput>().isSelected = true;
    }
    public void ShowShare()
    {
        HideAll();
        popups[4].SetActive(true);
    }

    public void ShowEditorRules()
    {
        HideAll();
        popups[3].SetActive(true);
    }

    public void ShowBlackOverlay(bool b)
    {
        blackOverlay.gameObject.SetActive(b);
    }
}
