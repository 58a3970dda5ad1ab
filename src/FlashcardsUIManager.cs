/*
 * Holds the title and share UI of the flashcards screens and slides groups of buttons in and out
 * with iTween. Buttons move one after another, each starting 0.15 s after the one before. Share
 * buttons are disabled and greyed for guest profiles.
 */
using UnityEngine;

public class FlashcardsUIManager : MonoBehaviour 
{
	#region VARIABLES
		public static FlashcardsUIManager instance = null;
		
		public GameObject testSaveBtn;

		public UIButton titleConfirmBtn;

		public UIInput chosenTitle;

	    public UILabel endSequenceNameLbl;

		public UILabel shareLabel;

		/// <summary>
		/// Scales pixel offsets to world units: -1200 × 0.001302083 ≈ -1.5625.
		/// </summary>
		public float nguiRatio = 0.001302083f;
	#endregion

	#region UNITY_METHODS
		void Awake()
		{
			instance = this;
		}
		
		void OnDestroy()
		{
			instance = null;
		}	
	#endregion

	#region METHODS
   		public void EnableEditButton( bool enabled )
    	{
    		testSaveBtn.GetComponent<UIButton>().isEnabled = enabled;
    	}

    	public void CheckTitleValue()
    	{
    		// Reads UIInput.current, so it works only when called from an input's change event.
    		if( !string.IsNullOrEmpty(UIInput.current.value) ) titleConfirmBtn.isEnabled = true;
    		else titleConfirmBtn.isEnabled = false;
    	}

		public void ShowInButtonsOnClick()
		{
			// Targets the buttons under the first screen.
			UIButton[] buttons = ScreenMgr.instance.screens[0].GetComponentsInChildren<UIButton>();

	    	for( int i = 0; i < buttons.Length; i++ )
	    	{
	            iTween.MoveTo( buttons[i].gameObject, iTween.Hash( "time", 0.5f
	                                                             , "delay", (i * 0.15f)
	                                                             , "y", (0 * nguiRatio)
	                                                             , "easetype", iTween.EaseType.easeOutSine ) );

				if (buttons[i].name.ToLower().Contains("share")) { 
					// Parsed as (profileMode == Guest) == false, so the share button is enabled
					// for any non-guest profile.
					buttons[i].isEnabled = LoginManager.instance.profileMode == ProfileMode.Guest == false; 
					shareLabel.color = LoginManager.instance.profileMode == ProfileMode.Guest ? Color.gray : Color.white;
				}
	    	}
		}

	    public void HideOutButtonsOnClick()
	    {
	    	// Uses UIButton.current, so it must run from a button's click; it moves that button
	    	// and its siblings below the screen.
	    	UIButton[] buttons = UIButton.current.transform.parent.GetComponentsInChildren<UIButton>();

	    	for( int i = 0; i < buttons.Length; i++ )
	    	{
	            iTween.MoveTo( buttons[i].gameObject, iTween.Hash( "time", 0.5f
	                                                             , "delay", (i * 0.15f)
	                                                             , "y", (-1200 * nguiRatio)
	                                                             , "easetype", iTween.EaseType.easeInSine ) );
	            
				if (buttons[i].name.ToLower().Contains("share")) { 
					buttons[i].isEnabled = LoginManager.instance.profileMode == ProfileMode.Guest == false; 
					shareLabel.color = LoginManager.instance.profileMode == ProfileMode.Guest ? Color.gray : Color.white;
				}
	    	}
	    }
	#endregion
}
