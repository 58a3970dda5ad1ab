/*
 * Ties one toolbar toggle to a grid through its tag: showing the grid goes through
 * MBFImagesScrollviewCtrl and slides the ScrollviewTriangle marker under this toggle. toggleState
 * is set only by the ToggleState coroutine, and a click while it is true opens or closes the
 * toolbar.
 */
using UnityEngine;
using System.Collections;

public class MB_FToolToggle : MonoBehaviour
{
    private bool toggleState = false;
    public UIToggle toggleComp;
    void Awake()
    {
        toggleComp = GetComponent<UIToggle>();
        // Sharing group 1 makes the toolbar toggles behave as radio buttons.
        toggleComp.group = 1;
    }

    public void ButtonCallback()
    {
        if (toggleState)
        {
            ToggleToolbar();
        }

        if (this.tag == "Numbers")
        {
            FlashcardSlot currSelectedCard = FlashcardsEditor.instance.selectedCard;

            // Numbers also puts an alphanumeric image on the selected card, but only when that
            // card is an image and not animating.
            if (currSelectedCard.IsImage() && !currSelectedCard.IsAnimating())
            {
                //Set AlphaNumeric Image for current card
                currSelectedCard.SetAlphaNumericImage();
            }

            ShowGrid();
        }
    }

    public void ToggleState()
    {
        StartCoroutine("ToggleToggleState");
    }

    IEnumerator ToggleToggleState()
    {
        if (toggleComp.value)
        {
            ShowGrid();
        }
        // toggleState takes the toggle's value 0.1 s after the grid step.
        yield return new WaitForSeconds(0.1f);
        toggleState = toggleComp.value;
    }

    public void SwitchToggle(bool toggleValue)
    {
        toggleComp.value = toggleValue;
    }

    public void ShowGrid()
    {
        MBFImagesScrollviewCtrl.instance.ShowGrid(tag);
        // The marker moves only when its x differs from this toggle's, tweening from its current
        // local position to this toggle's local x while keeping its y.
        if (ScrollviewTriangle.instance.transform.position.x != this.transform.position.x)
        {
            ScrollviewTriangle.instance.triangleTP.from = ScrollviewTriangle.instance.triangleTP.transform.localPosition;
            ScrollviewTriangle.instance.triangleTP.to = new Vector3(transform.localPosition.x, ScrollviewTriangle.instance.triangleTP.transform.localPosition.y, 0f);
            ScrollviewTriangle.instance.triangleTP.ResetToBeginning();
            ScrollviewTriangle.instance.triangleTP.enabled = true;
            ScrollviewTriangle.instance.triangleTP.PlayForward();
        }
    }

    void ToggleToolbar()
    {
        MBFImagesScrollviewCtrl.instance.ToggleToolbar();
    }

    public void ResetToggle()
    {
        toggleComp.value = false;
    }
}
