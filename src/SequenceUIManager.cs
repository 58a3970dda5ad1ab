/*
 * Singleton with sequence-editor UI references: it enables the edit and title-confirm buttons and
 * tweens the final screen's buttons in or out, enabling share buttons only for non-guest profiles
 * and hiding shareButton.
 */
using UnityEngine;

public class SequenceUIManager : MonoBehaviour 
{
	public static SequenceUIManager instance = null;
	
	public GameObject testSaveBtn;

	public UIButton titleConfirmBtn;
    public UIInput chosenTitle;
    public UILabel endSequenceNameLbl;
    public UIButton shareButton;
	
	/// <summary>
	/// Scales the NGUI y targets for iTween: -1200 becomes about -1.5625.
	/// </summary>
	public float nguiRatio = 0.001302083f;

	void Awake ()
	{
		instance = this;
	}

    void Update()
    {
      
    }
	
    void OnDestroy()
    {
        instance = null;
    }

	public void EnableEditButton(bool enabled)
	{
		testSaveBtn.GetComponent<UIButton>().isEnabled = enabled;
	}

	/// <summary>
	/// Must run from an NGUI input change, since it reads UIInput.current; any non-empty text
	/// enables the confirm button.
	/// </summary>
	public void CheckTitleValue()
	{
		if (UIInput.current.value != string.Empty && UIInput.current.value != null)
		{
			titleConfirmBtn.isEnabled = true;
		}
		else
		{
			titleConfirmBtn.isEnabled = false;
		}
	}

	public void ShowInButtonsOnClick()
	{
		UIButton[] inButtons = ScreenMgr.instance.screens[0].GetComponentsInChildren<UIButton>();
		for( int bI = 0; bI < inButtons.Length; bI++ )
		{
			// Delays grow by 0.15 s per button, so the fourth starts at 0.45 s and each takes 0.5
			// s to reach y 0.
			iTween.MoveTo( inButtons[bI].gameObject, iTween.Hash("time", 0.5f, "delay", bI * 0.15f, "y", 0f * nguiRatio, "easetype", iTween.EaseType.easeOutSine) );
            if (inButtons[bI].name.ToLower().Contains("share"))
            {
                inButtons[bI].isEnabled = !(LoginManager.instance.profileMode == ProfileMode.Guest);
                shareButton.gameObject.SetActive(false);
            }
		}
	}

	public void HideOutButtonsOnClick()
	{
		// Uses the clicked button's siblings, so it works only as an NGUI click handler while
		// UIButton.current is set.
		UIButton[] inButtons = UIButton.current.transform.parent.GetComponentsInChildren<UIButton>();
		for( int bI = 0; bI < inButtons.Length; bI++ )
		{
			iTween.MoveTo(inButtons[bI].gameObject, iTween.Hash("time", 0.5f, "delay", bI * 0.15f, "y", -1200f * nguiRatio, "easetype", iTween.EaseType.easeInSine));
            if (inButtons[bI].name.ToLower().Contains("share"))
            {
                inButtons[bI].isEnabled = !(LoginManager.instance.profileMode == ProfileMode.Guest);
                shareButton.gameObject.SetActive(false);
            }
		}
	}
}
