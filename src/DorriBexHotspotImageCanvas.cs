/*
 * Turns a tap on the chosen image into a new pin when the UI is in Spot state. The press must
 * start with MouseDown in that state; Update cancels it if the touch ends first, and MouseUp
 * creates the pin and raises OnHotspotCreated for the controls to check.
 */
using System;
using UnityEngine;

public class DorriBexHotspotImageCanvas : MonoBehaviour
{

    public event Action<DorriBexHotspotPin> OnHotspotCreated = delegate { };

    public DorriBexHotspotUIManager uiManager;
    public DorriBexHotspotPin hotspotPrefab;

    private bool downState;

    void Update()
    {
        // The press is dropped when no touch is active or the first touch has ended or been
        // cancelled.
        if (!downState || uiManager == null || uiManager.uiState != DorriBexHotspotUIManager.UIState.Spot)
            return;

        if (Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
        {
            downState = false;
        }
    }

    void MouseDown()
    {
        if (uiManager == null || uiManager.uiState != DorriBexHotspotUIManager.UIState.Spot)
            return;

        downState = true;
    }

    void MouseUp(RaycastHit2D hit)
    {
        if (!downState)
            return;

        downState = false;

        if (hotspotPrefab == null)
            return;

        // The pin is placed at the hit point, one unit toward the camera on z, so it draws in
        // front of the image.
        DorriBexHotspotPin hstp = Instantiate(hotspotPrefab, (Vector3)hit.point - Vector3.forward, Quaternion.identity) as DorriBexHotspotPin;
        OnHotspotCreated(hstp);
    }
}
