/*
 * Re-enables this object's UIAnchor, so it updates each frame, whenever the TweenPosition is not
 * at its end value.
 */
using UnityEngine;

public class FilteredDashboard : MonoBehaviour
{
    public TweenPosition tp;
    UIAnchor anchor;

    void Awake()
    {
        anchor = this.GetComponent<UIAnchor>();
    }

    public void ToggleAnchor()
    {
        if(tp.value != tp.to)
        {
            anchor.runOnlyOnce = false;
            anchor.enabled = true;
        }
    }

    public void LoadTrainingGarage()
    {
    }
}
