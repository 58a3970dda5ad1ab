/*
 * Opens the touch-screen keyboard prefilled with a box's text, keeps it in keyboard, and starts
 * that box's UpdateText coroutine.
 */
using UnityEngine;

public static class TextInputManager
{
	static TouchScreenKeyboard _keyboard = null;
	
	public static TouchScreenKeyboard keyboard
	{
		get { return _keyboard; }
	}

	public static void GetInput(TextInputBox box)
	{
		_keyboard = TouchScreenKeyboard.Open(box.text, TouchScreenKeyboardType.Default, false, false, false, false);
		box.StartCoroutine(box.UpdateText());
	}
}
