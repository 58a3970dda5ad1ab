using UnityEngine;
using System;

/// <summary>
/// The popup that tells the user to install or sign in to the master app, or shows an alert.
/// Declared only for now: it shows nothing and calls no callback.
/// </summary>
public class InstallLoginPopup : MonoBehaviour
{
	public void ShowAlert(string key)
	{
	}

	public void Show(MissingPopupType type, Action onOk, Action onCancel)
	{
	}

	public void Hide()
	{
	}
}
