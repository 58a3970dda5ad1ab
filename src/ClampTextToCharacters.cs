/*
 * Cuts a TextMesh's text to maxLength characters, optionally followed by "...", either on Start or
 * when Crop is called.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class ClampTextToCharacters : MonoBehaviour
{
	public bool addDots;
	public int maxLength		= -1;
	public bool cropOnStart		= true;

	void Start()
	{
		if(cropOnStart) {
			Crop();
		}
	}

	public void Crop()
	{
		// A maxLength below 1 turns cropping off. For example, 5 on "Hello world" gives "Hello".
		if(maxLength < 1) {
			return;
		}

		TextMesh tm = GetComponent<TextMesh>();
		if(tm.text.Length <= maxLength) {
			return;
		}

		tm.text = tm.text.Substring(0, maxLength);
		if(addDots) {
			tm.text += "...";
		}
	}
}
