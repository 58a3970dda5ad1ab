using UnityEngine;

/// <summary>
/// Asks the device for a picture from its photo album. Declared only for now: it asks nothing.
/// </summary>
public class PromptGalleryPicture : MonoBehaviour
{
	public static PromptGalleryPicture instance;

	void Awake()
	{
		instance = this;
	}

	public void PromptForPicture()
	{
	}
}
