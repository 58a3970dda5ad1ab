using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The pictures through the player, in the hotspot editor: the bundled pictures, the camera-roll photos, the in-app
/// camera, the album and deleting a photo.
/// </summary>
public class PicturesTests
{
	static string[] Photos() { return Directory.GetFiles(Registry.cameraRollPath, "PIC_MBH_*.jpg"); }

	[Fact]
	public void TheBundledPicturesAreShownAndOneIsChosen()
	{
		Player player = HotspotTests.Editor();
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
		player.Do("tap CancelButton");
		Assert.Empty(Photos());
		player.Do("tap TakePictureButton");
		player.Do("tap SnapButton");
		player.Run(0.5f);
		string photo = Photos().Single();
		Texture2D picture = new Texture2D(2, 2);
		picture.LoadImage(File.ReadAllBytes(photo));
		Assert.Equal(312, picture.width);
		Assert.Equal(234, picture.height);
		player.Do("tap " + Path.GetFileNameWithoutExtension(photo));
		Assert.Equal(Path.GetFileNameWithoutExtension(photo), DorriBexHotspotControls.instance.imageID);
	}

	[Fact]
	public void TheAlbumsPictureIsCopiedIntoTheCameraRoll()
	{
		string album = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(album);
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
		File.WriteAllBytes(Path.Combine(data, "brain", "CameraRoll", "PIC_MBH_1700000000000.jpg"), new Texture2D(312, 234).EncodeToJPG());
		Player player = HotspotTests.Editor("--data", data);
		player.Do("tap CameraTool");
		player.Do("tap PIC_MBH_1700000000000");
		Assert.Equal("PIC_MBH_1700000000000", DorriBexHotspotControls.instance.imageID);
		player.Do("tap CameraTool");
		player.Do("tap PIC_MBH_1700000000000/DeletePhoto");
		Assert.Empty(Photos());
		Assert.Null(DorriBexHotspotControls.instance.chosenImageRenderer.sprite);
	}
}
