/*
 * Plays the picture sources of the hotspot editor, opened by HotspotTests.Editor, and the photo
 * grid of the sequence editor. Some tests first write files into a new temp data or album folder
 * and pass it with "--data" or "--album", so the player starts with those photos. Results are
 * checked on the files in Registry.cameraRollPath and on the scene objects named after them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The pictures through the player, in the hotspot editor: the bundled pictures, the camera-roll photos, the in-app
/// camera, the album and deleting a photo; and the sequence editor's photo grid, which loads its photos a page at a time.
/// </summary>
public class PicturesTests
{
	/// <summary>
	/// Only PIC_MBH_*.jpg files count, so photos with other name patterns in the same folder are
	/// ignored.
	/// </summary>
	static string[] Photos() { return Directory.GetFiles(Registry.cameraRollPath, "PIC_MBH_*.jpg"); }

	[Fact]
	public void TheBundledPicturesAreShownAndOneIsChosen()
	{
		Player player = HotspotTests.Editor();
		// The bundled pictures come in this order, named after their sprites.
		Assert.Equal(new[] { "beach", "kitchen", "park" }, Player.Find("GallerySlider/Sliding Part").GetComponentsInChildren<SpriteRenderer>().Select(s => s.name));
		player.Do("tap kitchen");
		Assert.Equal("kitchen", DorriBexHotspotControls.instance.imageID);
	}

	[Fact]
	public void TheCameraSavesAPhotoThatTheSliderShowsAndCancelSavesNothing()
	{
		Player player = HotspotTests.Editor();
		player.Do("tap CameraTool");
		player.Do("tap TakePictureButton");
		Assert.NotNull(DorriBexCameraModule.instance);
		// Cancelling the camera writes no file.
		player.Do("tap CancelButton");
		Assert.Empty(Photos());
		player.Do("tap TakePictureButton");
		player.Do("tap SnapButton");
		player.Run(0.5f);
		string photo = Photos().Single();
		Texture2D picture = new Texture2D(2, 2);
		// The 2×2 size is replaced by LoadImage, which takes the decoded size; the saved photo is
		// 312×234.
		picture.LoadImage(File.ReadAllBytes(photo));
		Assert.Equal(312, picture.width);
		Assert.Equal(234, picture.height);
		// The photo's slider entry is named after the file without its extension.
		player.Do("tap " + Path.GetFileNameWithoutExtension(photo));
		Assert.Equal(Path.GetFileNameWithoutExtension(photo), DorriBexHotspotControls.instance.imageID);
	}

	[Fact]
	public void TheAlbumsPictureIsCopiedIntoTheCameraRoll()
	{
		string album = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(album);
		// An 8×6 PNG in the album is enough. Picking it writes exactly one PIC_MBH jpg into the
		// camera roll, and that jpg shows in the photo slider.
		File.WriteAllBytes(Path.Combine(album, "holiday.png"), new Texture2D(8, 6).EncodeToPNG());
		Player player = HotspotTests.Editor("--album", album);
		player.Do("tap CameraTool");
		player.Do("tap AlbumButton");
		player.Run(0.5f);
		string photo = Photos().Single();
		Assert.NotNull(Player.Find("PhotoSlider/Sliding Part/" + Path.GetFileNameWithoutExtension(photo)));
	}

	[Fact]
	public void ADeletedPhotoLeavesTheCameraRollAndThePicture()
	{
		string data = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(data, "brain", "CameraRoll"));
		// The photo is written before the player starts, so the editor finds it already in the
		// roll.
		File.WriteAllBytes(Path.Combine(data, "brain", "CameraRoll", "PIC_MBH_1700000000000.jpg"), new Texture2D(312, 234).EncodeToJPG());
		Player player = HotspotTests.Editor("--data", data);
		player.Do("tap CameraTool");
		player.Do("tap PIC_MBH_1700000000000");
		Assert.Equal("PIC_MBH_1700000000000", DorriBexHotspotControls.instance.imageID);
		player.Do("tap CameraTool");
		player.Do("tap PIC_MBH_1700000000000/DeletePhoto");
		Assert.Empty(Photos());
		// Deleting the chosen photo also clears the chosen picture's sprite.
		Assert.Null(DorriBexHotspotControls.instance.chosenImageRenderer.sprite);
	}

	[Fact]
	public void TheSequenceGridPagesInEachPhotoOnceAndSkipsOnlyAPhotoGoneFromTheDevice()
	{
		string data = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		string roll = Path.Combine(data, "brain", "CameraRoll");
		Directory.CreateDirectory(roll);
		byte[] jpg = new Texture2D(312, 234).EncodeToJPG();
		// Forty photos, i from 10 to 49, named PIC_MB_S_1700000000010 to PIC_MB_S_1700000000049.
		for (int i = 10; i < 50; i++) File.WriteAllBytes(Path.Combine(roll, "PIC_MB_S_17000000000" + i + ".jpg"), jpg);
		Player player = StartTests.Start("brain", "--data", data);
		foreach (string line in new[] { "tap 000000_0BIG-Tile", "tap 3-Sequence", "tap MBRadioPopup/ConfirmButton", "wait 3", "tap Picture_Slot_0/Add", "tap CustomPhotosToggle", "wait 2" })
			Assert.True(player.Do(line), line);
		Transform grid = Player.Find("Images-CustomPhotos/Grid").transform;
		// A photo removed from the device meanwhile fails to load as the page after a deleted photo comes in.
		File.Delete(Path.Combine(roll, "PIC_MB_S_1700000000038.jpg"));
		foreach (string line in new[] { "drag 960,0 to 0,0", "tap 1700000000041/DeleteButton", "wait 2" })
			Assert.True(player.Do(line), line);
		// Grid children are named by the number, so Substring(11) gives the last two digits, e.g.
		// "1700000000039" → "39". The nine names run down from 39 to 30 without 38, the photo gone
		// from the device.
		Assert.Equal(new[] { "39", "37", "36", "35", "34", "33", "32", "31", "30" }, grid.Cast<Transform>().Select(t => t.name.Substring(11)));
		// Two deletes in a row: the second page-load starts while the first still loads.
		foreach (string line in new[] { "tap 1700000000030/DeleteButton", "tap 1700000000031/DeleteButton", "wait 2" })
			Assert.True(player.Do(line), line);
		string[] shown = grid.Cast<Transform>().Select(t => t.name).ToArray();
		// After two quick deletes, no photo is shown twice and the grid still holds nine.
		Assert.Equal(shown.Distinct(), shown);
		Assert.Equal(9, shown.Length);
	}
}
