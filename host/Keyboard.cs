// The player's typing: text goes to the selected NGUI input, else to the open on-screen keyboard.
using System.Linq;
using UnityEngine;

public static class Keyboard
{
	public static bool Type(string text)
	{
		UIInput input = Object.FindObjectsOfType<UIInput>().FirstOrDefault(i => i.isSelected);
		if (input != null)
		{
			input.Type(text);
			return true;
		}
		TouchScreenKeyboard keyboard = TouchScreenKeyboard.current;
		if (keyboard == null || !keyboard.active || keyboard.done) return false;
		keyboard.text = text;
		// The typed text shows for a frame before Done is tapped, as a person's typing takes frames.
		Engine.Frame();
		keyboard.done = true;
		return true;
	}
}
