using UnityEngine;
using System.Collections;

/// <summary>
/// Asks the device's photo album for a picture. The album answers OnPicturePicked with the picked file's path; the
/// picture is copied into the camera roll as the camera saves its pictures (DorriBexCameraModule's prefix, size and
/// naming) and handed to the receiver with "AddTexture", as the camera's pictures are.
/// </summary>
public class PromptGalleryPicture : MonoBehaviour
{
	private const string ALBUM_JAVA_PATH = "com.unity3d.plugin.PhotoAlbum";

	public static PromptGalleryPicture instance;

	public GameObject receiver;

	void Awake()
	{
		instance = this;
	}

	public void PromptForPicture()
	{
		new AndroidJavaClass(ALBUM_JAVA_PATH).CallStatic("PickPicture", gameObject.name, "OnPicturePicked");
	}

	private void OnPicturePicked(string path)
	{
		StartCoroutine(CopyPicture(path));
	}

	private IEnumerator CopyPicture(string path)
	{
		WWW fileAccess = new WWW("file://" + path);
		yield return fileAccess;

		if (!string.IsNullOrEmpty(fileAccess.error) || fileAccess.texture == null)
		{
			KeychainWrapper.Log(fileAccess.error);
			yield break;
		}

		Texture2D picture = fileAccess.texture;
		string picturePath = DorriBexCameraModule.SaveToCameraRoll(picture);

		if (receiver != null)
			receiver.SendMessage("AddTexture", new object[] { picture, picturePath }, SendMessageOptions.DontRequireReceiver);
	}
}
