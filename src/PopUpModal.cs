using UnityEngine;
using System;

/// <summary>
/// A modal message with buttons. Its buttons are child ClickListeners: the one whose identity is
/// "Cancel" only closes the popup; any other raises OnConfirm with its argument (1 for a plain
/// confirm) and then closes it. The message is a WrapTextMesh child that callers fill.
/// </summary>
public class PopUp : MonoBehaviour
{
	public event Action<int> OnConfirm = delegate {};

	void Start()
	{
		foreach (ClickListener button in GetComponentsInChildren<ClickListener>())
			button.OnElementClicked += HandleClick;
	}

	void HandleClick(ClickListener sender)
	{
		// Cancel raises nothing: ExitGame, for one, leaves the scene on any OnConfirm.
		if (sender.identity != "Cancel")
			OnConfirm(sender.argument);
		Destroy(gameObject);
	}
}
