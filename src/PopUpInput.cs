using UnityEngine;
using System;

/// <summary>
/// A popup that asks for a line of text in its child TextInputBox. A child ClickListener whose
/// identity is "Cancel" closes it; any other confirms: OnConfirm gets the trimmed text (empty text
/// is not accepted) and the popup closes.
/// </summary>
public class PopUpInput : MonoBehaviour
{
	public event Action<string> OnConfirm = delegate {};

	private TextInputBox input;

	void Start()
	{
		input = GetComponentInChildren<TextInputBox>();
		foreach (ClickListener button in GetComponentsInChildren<ClickListener>())
			button.OnElementClicked += HandleClick;
	}

	void HandleClick(ClickListener sender)
	{
		if (sender.identity != "Cancel")
		{
			string text = input != null ? input.text.Trim() : string.Empty;
			if (text.Length == 0)
				return;
			OnConfirm(text);
		}
		Destroy(gameObject);
	}
}
