// Stand-in for the device's photo album, which PromptGalleryPicture reaches through a Java class: the album is a folder
// (the player's --album setting), and the picture the user picks is its first one by name, handed back by path to the
// named object's method as UnitySendMessage does; with no folder or no picture, the picker is closed and nothing comes back.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class PhotoAlbum
{
	static readonly string[] pictures = { ".jpg", ".jpeg", ".png" };
	readonly string folder;

	PhotoAlbum(string folder) { this.folder = folder; }

	/// <summary>Answers for the Java class with the album in that folder (none when empty).</summary>
	public static void Setup(string javaClass, string folder)
	{
		AndroidJavaClass.handlers[javaClass] = new PhotoAlbum(folder);
	}

	public void PickPicture(string callbackObject, string callbackMethod)
	{
		string picked = folder == "" || !Directory.Exists(folder) ? null : Directory.GetFiles(folder)
			.Where(f => pictures.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
		GameObject target = GameObject.Find(callbackObject);
		if (picked != null && target != null) target.SendMessage(callbackMethod, Path.GetFullPath(picked), SendMessageOptions.DontRequireReceiver);
	}
}
