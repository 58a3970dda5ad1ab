// The picture prefabs the DorriBex editors share: the in-app camera (DorriBexCameraModule on its own NGUI root and
// camera, above every scene's, with the preview of the device camera, the snap and cancel buttons), and the picture
// grid of the NGUI editors (an ImagesView for one tag in its scroll view, with the GalleryPicture template, and for
// custom photos the camera button).
using UnityEngine;

public static class PicturePrefabs
{
	/// <summary>The camera module's own layer and camera depth, above the scenes' roots and the shared UI root (10).</summary>
	public const int CameraLayer = 13;
	const float CameraDepth = 20f;

	/// <summary>The camera module as the editors instantiate it.</summary>
	public static DorriBexCameraModule CameraModule()
	{
		GameObject root = Make.UIRoot("CameraModule", CameraLayer, 1 << CameraLayer, CameraDepth);
		DorriBexCameraModule module = Make.Add<DorriBexCameraModule>(root);
		GameObject panel = Make.Go("Panel", root.transform, 0f, 0f, typeof(UIPanel));
		panel.GetComponent<UIPanel>().depth = 100;
		// The preview covers the screen and takes the touches that miss the buttons.
		module.preview = Make.Widget<UITexture>("Preview", panel.transform, 0f, 0f, 1024, 768, 0);
		Make.Add<BoxCollider>(module.preview.gameObject, b => b.size = new Vector3(1024f, 768f, 1f));
		Make.Button("SnapButton", panel.transform, module, "TakePicture", 0f, 250f, 160, 160);
		Make.Button("CancelButton", panel.transform, module, "Cancel", 400f, 250f, 120, 120);
		Engine.MakePrefab(root);
		return module;
	}

	/// <summary>A picture grid for one tag ("CustomPhotos", "Numbers", "Bucket" or a gallery folder's name) at x, y under
	/// the parent: its scroll view (which ShowGrid scales), the ImagesView with the GalleryPicture template and the
	/// anchored UIGrid; a custom-photos grid also gets the camera button, wired to the scroll-view controller's
	/// ShowCameraUI. The editor sets the bucket and flashcard templates it needs.</summary>
	public static ImagesView Grid(Transform parent, string tag, MonoBehaviour controller, float x, float y)
	{
		GameObject scroll = Make.Go("Scroll-" + tag, parent, x, y, typeof(UIPanel), typeof(UIScrollView));
		scroll.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Horizontal;
		GameObject view = Make.Go("Images-" + tag, scroll.transform);
		view.tag = tag;
		GameObject grid = Make.Go("Grid", view.transform);
		Make.Add<UIGrid>(grid, g => { g.arrangement = UIGrid.Arrangement.Horizontal; g.cellWidth = 170f; });
		Make.Add<UIAnchor>(grid, a => { a.side = UIAnchor.Side.Left; a.enabled = false; });
		ImagesView images = Make.Add<ImagesView>(view);
		images.picturesGrid = grid.GetComponent<UIGrid>();
		images.picPrefab = Picture(view.layer);
		if (tag == "CustomPhotos")
			images.cameraButton = Make.Button("CameraButton", scroll.transform, controller, "ShowCameraUI", -430f, 0f, 120, 120);
		return images;
	}

	/// <summary>A grid picture: its texture, a tap puts it into the game (SelectPicture), and its delete button
	/// (DeletePicture), which shows only for a photo in a grid.</summary>
	static GalleryPicture Picture(int layer)
	{
		UITexture texture = Make.Widget<UITexture>("Picture", null, 0f, 0f, 150, 112, 3);
		GameObject go = texture.gameObject;
		go.layer = layer;
		Make.Add<BoxCollider>(go, b => b.size = new Vector3(150f, 112f, 1f));
		Make.Add<UIDragScrollView>(go);
		GalleryPicture picture = Make.Add<GalleryPicture>(go);
		Make.Add<UIButton>(go).onClick.Add(new EventDelegate(picture, "SelectPicture"));
		picture.picture_UITexture = texture;
		picture.deleteButton = Make.Button("DeleteButton", go.transform, picture, "DeletePicture", 60f, 40f, 40, 40);
		picture.deleteButton.GetComponent<UISprite>().depth = 6;
		Engine.MakePrefab(go);
		return picture;
	}
}
