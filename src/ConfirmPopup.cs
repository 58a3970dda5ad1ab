/*
 * Confirmation popup that, on confirm, runs the parent avatar's choice animation with false; both
 * buttons then remove the popup.
 */
using UnityEngine;

public class ConfirmPopup : MonoBehaviour {
	
	public UILabel warning_Lbl;
	
	void Start () {
		warning_Lbl.text = LocalizationService.GetString("popUpAVConfirmFromDashboard", false);
	}
	
	public void ConfirmCallback ()
	{
		UserAvatar userAvatar = GetComponentInParent<UserAvatar>();
		// The coroutine is started on the avatar so it keeps running after this popup is
		// destroyed.
		userAvatar.StartCoroutine(userAvatar.AvatarChoiceAnim(false));
		
		CancelCallback();
	}
	
	public void CancelCallback ()
	{
		DestroyImmediate(gameObject);
	}
}
