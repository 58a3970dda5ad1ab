/*
 * Makes one grouped tool toggle that controls the editor's asset toolbar. When selected, it shows
 * only the grids and scroll bars tagged like itself, opens the toolbar and slides the indicator
 * triangle under itself. ToggleState records the selection a moment later. This lets
 * ButtonCallback open or close the toolbar only when the clicked tool was already selected.
 */
using UnityEngine;
using System.Collections;

public class ToolToggle : MonoBehaviour {
    public TweenPosition tp;
    public TweenPosition triangleTP;
    public TweenScale triangleTS;
    private GameObject assetContainer;
    private GameObject stickerContainer;

    private bool toggleState;
    private StoryEditor editor;
    private UIToggle toggleComp;

    void Awake() {
        // Looks up scene objects by name; tp is overwritten here even if set in the inspector.
        editor = GameObject.Find("_EditorCtrl").GetComponent<StoryEditor>();
        assetContainer = GameObject.Find("Asset_Container-Panel");
        stickerContainer = GameObject.Find("D&D-Asset_Container");
        tp = GameObject.Find("T&A").GetComponent<TweenPosition>();
        toggleComp = GetComponent<UIToggle>();
        // Group 1 with optionCanBeNone false keeps exactly one tool selected at a time.
        toggleComp.group = 1;
        toggleComp.optionCanBeNone = false;
    }

    public void ButtonCallback() {
        stickerContainer.BroadcastMessage("HideEditButtons", SendMessageOptions.DontRequireReceiver);
        if (toggleState == true)
            ToggleToolbar();
    }

    public void ToggleState() {
        StartCoroutine("ToggleToggleState");
    }

    IEnumerator ToggleToggleState() {
        if (toggleComp.value == true) {
            ShowGrid();
        }
        // The 0.1 s delay means a ButtonCallback in that window still sees the previous state.
        yield return new WaitForSeconds(0.1f);
        toggleState = toggleComp.value;
    }

    public void ShowGrid() {
        UIGrid[] grids = assetContainer.GetComponentsInChildren<UIGrid>();
        foreach (UIGrid grid in grids) {
            // Untagged grids and scroll bars stay visible for every tool; others are hidden by
            // scaling to zero.
            if(grid.tag == this.tag || grid.tag == "Untagged")
                grid.transform.localScale = Vector3.one;
            else {
                grid.transform.localScale = Vector3.zero;
            }
        }

        UIScrollBar[] scrolls = assetContainer.GetComponentsInChildren<UIScrollBar>();
        foreach (UIScrollBar scroll in scrolls) {
            if (scroll.tag == this.tag || scroll.tag == "Untagged")
                scroll.transform.localScale = Vector3.one;
            else {
                scroll.transform.localScale = Vector3.zero;
            }
        }

        // The toolbar opens automatically unless the guided wizard is running or it is already
        // open.
        if (!editor.guidedWizard && tp.value != tp.to) {
            tp.GetComponent<AudioSource>().Play();
            tp.enabled = true;
            tp.PlayForward();
            triangleTS.PlayForward();
        }

        // Compares world x, but animates the triangle from its current local position to this
        // toggle's local x.
        if (triangleTP.transform.position.x != transform.position.x) {
            triangleTP.from = triangleTP.transform.localPosition;
            triangleTP.to = new Vector3(transform.localPosition.x, triangleTP.transform.localPosition.y, 0);
            triangleTP.ResetToBeginning();
            triangleTP.enabled = true;
            triangleTP.PlayForward();
        }
    }
    void ToggleToolbar() {
        tp.GetComponent<AudioSource>().Play();
        // Opens the toolbar when it is not at its open end, otherwise closes it, and the triangle
        // scales with it.
        if (tp.value != tp.to) {
            tp.PlayForward();
            triangleTS.PlayForward();
        }
        else {
            tp.PlayReverse();
            triangleTS.PlayReverse();
        }
    }

    public void ResetToggle() {
        toggleComp.value = false;
    }

    public void ShowToggles() {
    }
}
