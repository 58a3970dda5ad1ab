using UnityEngine;
using System;
using System.IO;

/// <summary>
/// The in-app camera: its preview shows the device camera; the snap button saves the picture in the camera roll as
/// prefix + timestamp + ".jpg", picWidth x picHeight, raises OnPicTaken with it and closes; the cancel button raises
/// OnCancel and closes. instance is set while one is open.
/// </summary>
public class DorriBexCameraModule : MonoBehaviour
{
	public static DorriBexCameraModule instance;
	public static string prefix;
	public static int picWidth;
	public static int picHeight;

	public event Action<Texture2D, string> OnPicTaken = delegate {};
	public event Action OnCancel = delegate {};

	public UITexture preview;

	private WebCamTexture webcam;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		webcam = new WebCamTexture(picWidth, picHeight);
		if (preview != null)
			preview.mainTexture = webcam;
		webcam.Play();
	}

	void OnDestroy()
	{
		if (webcam != null)
			webcam.Stop();
		instance = null;
	}

	public void TakePicture()
	{
		Texture2D picture = new Texture2D(webcam.width, webcam.height);
		picture.SetPixels(webcam.GetPixels());
		picture.Apply();
		OnPicTaken(picture, SaveToCameraRoll(picture));
		Destroy(gameObject);
	}

	/// <summary>
	/// Saves a picture in the camera roll as prefix + timestamp + ".jpg", resized to picWidth x picHeight when the
	/// device gave another size; returns its path.
	/// </summary>
	public static string SaveToCameraRoll(Texture2D picture)
	{
		if (picture.width != picWidth || picture.height != picHeight)
			TextureScale.Bilinear(picture, picWidth, picHeight);

		string path = Registry.cameraRollPath + prefix + Registry.GetTimestamp() + ".jpg";
		File.WriteAllBytes(path, picture.EncodeToJPG());
		return path;
	}

	public void Cancel()
	{
		OnCancel();
		Destroy(gameObject);
	}
}
