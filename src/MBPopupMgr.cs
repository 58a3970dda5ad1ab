/*
 * Singleton that shows one popup at a time from popups: index 0 is the back-to-container popup,
 * also opened by Escape, 1 is edit and 2 is title insertion.
 */
using UnityEngine;

public class MBPopupMgr : MonoBehaviour {

    public static MBPopupMgr instance = null;
    public GameObject[] popups;
    
	private UILabel b2cLabel;

    private TweenPosition titlwBtnTP;

	void Awake () {

		instance = this;

		// Showing popup 0 first makes its label active, since GetComponentInChildren skips
		// inactive objects; HideAll then closes it again.
		ShowB2C ();
		
		b2cLabel = popups[0].GetComponentInChildren<UILabel>();
        if (Application.loadedLevelName == "SequenceEditor")
        {
            b2cLabel.text = "popupBack2ContainerApp";
        }
        else
        {
            b2cLabel.text = "popupBack2ContainerAppPlayer";
        }
		b2cLabel.text = LocalizationService.GetString(b2cLabel.text, false);
        
		HideAll ();
	}
	
	void Update()
	{
		if (Input.GetKeyUp (KeyCode.Escape))
        {
            ShowB2C();
		}
	}

    void OnDestroy()
    {
        instance = null;
    }

	public void HideAll()
	{
		foreach(GameObject popup in popups)
		{
			popup.SetActive(false);
		}
	}

	public void ShowB2C()
	{
        // Already open: returning keeps repeated Escape presses from re-running HideAll.
        if (popups[0].activeSelf) { return; }

		HideAll ();
        popups[0].SetActive(true);
	}

	public void ShowEdit()
	{
		HideAll ();
		popups[1].SetActive(true);
	}

	public void ShowTitleInsertion()
	{
		HideAll ();
		popups[2].SetActive(true);
	}
}
