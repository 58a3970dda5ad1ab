/*
 * Slides groups of end-screen buttons in and out and gates some buttons. Buttons move one after
 * another, 0.15 s apart, in 0.5 s tweens. nguiRatio turns values in 768-unit screen terms into
 * world units, so -1200 becomes -1.5625.
 */
using UnityEngine;

public class BucketUIManager : MonoBehaviour
{
	public static BucketUIManager instance = null;
	
	public GameObject testSaveBtn;
	
	public UIButton titleConfirmBtn;
	public UIInput chosenTitle;
	
	public UILabel endSequenceNameLbl;
	
	public UIButton shareButton;
	
	public float nguiRatio = 1f/768f;
	
	void Awake()
	{
		instance = this;
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	public void EnableEditButton(bool enabled)
	{
		testSaveBtn.GetComponent<UIButton>().isEnabled = enabled;
	}
	
	public void CheckTitleValue()
	{
		// UIInput.current is only set during an input's callback, so this must be wired to the
		// title input's change event.
		if(!string.IsNullOrEmpty(UIInput.current.value)) titleConfirmBtn.isEnabled = true;
		else titleConfirmBtn.isEnabled = false;
	}
	
	public void ShowInButtonsOnClick()
	{
		UIButton[] buttons = ScreenMgr.instance.screens[0].GetComponentsInChildren<UIButton>();
		
		for(int i = 0; i < buttons.Length; i++)
		{
			iTween.MoveTo(buttons[i].gameObject, iTween.Hash("time", 0.5f, "delay", 0.15f*i, "y", 0*nguiRatio, "easetype", iTween.EaseType.easeOutSine));
			
			if(buttons[i].name.ToLower().Contains("share"))
			{
				// Sharing is enabled for every profile mode except Guest. The separate shareButton
				// is hidden either way.
				buttons[i].isEnabled = LoginManager.instance.profileMode != ProfileMode.Guest;
				shareButton.gameObject.SetActive(false);
			}
		}
	}
	
	public void HideOutButtonsOnClick()
	{
		// UIButton.current must be the clicked button. The buttons moved are that button's
		// siblings under its parent, the clicked one among them.
		UIButton[] buttons = UIButton.current.transform.parent.GetComponentsInChildren<UIButton>();
		
		for(int i = 0; i < buttons.Length; i++)
		{
			iTween.MoveTo(buttons[i].gameObject, iTween.Hash("time", 0.5f, "delay", 0.15f*i, "y", -1200*nguiRatio, "easetype", iTween.EaseType.easeInSine));
			
			if(buttons[i].name.ToLower().Contains("share"))
			{
				buttons[i].isEnabled = LoginManager.instance.profileMode != ProfileMode.Guest;
				shareButton.gameObject.SetActive(false);
			}
		}
	}
}
