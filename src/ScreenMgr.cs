/*
 * Singleton over end-of-activity screens: index 0 is the final screen, which both Show methods
 * open after closing every screen and the popups of whichever popup manager exists, then have the
 * scene's UI manager fly its buttons in. The player variant also plays the first particle system
 * under that screen.
 */
using UnityEngine;

public class ScreenMgr : MonoBehaviour {

	public static ScreenMgr instance = null;

	public GameObject[] screens;
    public UIButton shareButton;
	// Use this for initialization
	void Awake () {
		instance = this;

		HideAll ();
	}

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Runs every frame, so the share button stays disabled and scaled to zero whatever else turns
    /// it on.
    /// </summary>
    void Update()
    {
        if (shareButton != null)
        {
            shareButton.enabled = false;
            shareButton.transform.localScale = Vector3.zero;
        }
    }	

    public void ShowFinalScreen()
    {
        HideAllPopups();
        HideAll();
        screens[0].SetActive(true);
		
		if (SequenceUIManager.instance != null) {
			SequenceUIManager.instance.ShowInButtonsOnClick ();
		} else if (BucketUIManager.instance != null) {
			BucketUIManager.instance.ShowInButtonsOnClick ();
		}
    }

    public void ShowPlayerFinalScreen()
    {
        HideAllPopups();
        HideAll();
        screens[0].SetActive(true);
        
        if (SequenceUIManager.instance != null)
        {
            SequenceUIManager.instance.ShowInButtonsOnClick();
        }
        else if (BucketUIManager.instance != null)
        {
            BucketUIManager.instance.ShowInButtonsOnClick();
        }
        
        screens[0].GetComponentInChildren<ParticleSystem>().Play();
    }
	
	public void HideAll()
	{
		foreach(GameObject screen in screens)
		{
			screen.SetActive(false);
		}
	}

    public void HideAllPopups()
    {
        // Only the first popup manager found, in this order, is hidden.
        if (MBPopupMgr.instance != null)
        {
            MBPopupMgr.instance.HideAll();
        }
        else if (MBBPopupMgr.instance != null)
        {
            MBBPopupMgr.instance.HideAll();
        }
        else if (MBFPopupMgr.instance != null)
        {
            MBFPopupMgr.instance.HideAll();
        }
    }
}
