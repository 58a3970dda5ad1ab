/*
 * Popup reached through a static instance that is set in Awake and cleared on destroy; it starts
 * hidden and is shown or hidden by scaling its transform between one and zero.
 */
using UnityEngine;

public class LoginPopupCtrl : MonoBehaviour 
{
	#region Public properties
	public GameObject popupGO;
	public UILabel popupMsgUIL;
	#endregion
	
	#region Singleton like classes
	//Singleton pattern
	public static LoginPopupCtrl instance = null;
	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		Hide();
	}
	#endregion
	
	void OnDestroy()
	{
		instance = null;
	}
	
	public void ShowPopup(string popupMessage)
	{		
		// The argument is a localization key, not display text.
		popupMsgUIL.text = LocalizationService.GetString(popupMessage, false);
		
		Show();
	}
	
	public void Show()
	{
		transform.localScale = Vector2.one;
	}
	
	public void Hide()
	{
		transform.localScale = Vector2.zero;
	}
}
