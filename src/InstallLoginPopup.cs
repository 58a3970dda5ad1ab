using UnityEngine;
using System;

/// <summary>
/// The popup that tells the user to install or sign in to the master app, or shows an alert.
/// Show runs the callback of the button tapped, then hides; an alert has only its OK button.
/// </summary>
public class InstallLoginPopup : MonoBehaviour
{
	public UILabel messageLabel;
	public GameObject cancelButton;

	private Action onOk;
	private Action onCancel;

	public void ShowAlert(string key)
	{
		Show(LocalizationService.GetString(key), null, null, false);
	}

	public void Show(MissingPopupType type, Action onOk, Action onCancel)
	{
		Show(LocalizationService.GetString(type.ToString()), onOk, onCancel, true);
	}

	private void Show(string message, Action ok, Action cancel, bool withCancel)
	{
		onOk = ok;
		onCancel = cancel;
		messageLabel.text = message;
		cancelButton.SetActive(withCancel);
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OkCallback()
	{
		Action callback = onOk;
		Hide();
		if (callback != null)
			callback();
	}

	public void CancelCallback()
	{
		Action callback = onCancel;
		Hide();
		if (callback != null)
			callback();
	}
}
