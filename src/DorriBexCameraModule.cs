using UnityEngine;
using System;

/// <summary>
/// Takes a photo with the device camera and saves it as prefix + timestamp, picWidth x picHeight.
/// Declared only for now: no instance is ever open and no picture is taken.
/// </summary>
public class DorriBexCameraModule : MonoBehaviour
{
	public static DorriBexCameraModule instance;
	public static string prefix;
	public static int picWidth;
	public static int picHeight;

	public event Action<Texture2D, string> OnPicTaken = delegate {};
	public event Action OnCancel = delegate {};
}
