/*
 * A gallery thumbnail. When selected, it hands itself to the sequence editor. When deleted, it
 * clears itself from scene-specific holders, then asks its ancestors to delete its stored file by
 * path.
 */
using UnityEngine;

public class GalleryPicture : MonoBehaviour
{
	public UITexture picture_UITexture;

	public string path = string.Empty;

	public UIButton deleteButton;

	private UIWidget _widget;

	public UIWidget widget
	{
		get
		{
			if (_widget == null)
			{
				_widget = GetComponent<UIWidget>();
			}
			return _widget;
		}
	}

	private void Awake()
	{
		if (picture_UITexture == null)
		{
			picture_UITexture = GetComponent<UITexture>();
		}
	}

	private void Start()
	{
		// The delete button is hidden unless path is set and the parent's name contains "GRID", in
		// any case. This needs a parent transform.
		if (deleteButton != null && (string.IsNullOrEmpty(path) || !transform.parent.name.ToUpper().Contains("GRID")))
		{
			deleteButton.gameObject.SetActive(false);
		}
	}

	public void SelectPicture()
	{
		GameObject editor = GameObject.FindGameObjectWithTag("SequenceEditor");
		try
		{
			// If broadcasting the component throws, the catch sends this object's UILabel text
			// instead.
			editor.BroadcastMessage("InsertPicture", this, SendMessageOptions.DontRequireReceiver);
		}
		catch
		{
			editor.BroadcastMessage("InsertPicture", GetComponent<UILabel>().text, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void DeletePicture()
	{
		// The scene name picks the cleanup. In a sequence scene, every PictureSlot whose picture
		// path matches drops its element.
		if (Application.loadedLevelName.ToUpper().Contains("SEQUENCE"))
		{
			PictureSlot[] slots = Object.FindObjectsOfType<PictureSlot>();
			for (int i = 0; i < slots.Length; i++)
			{
				slots[i].RemoveCustomElement(this);
			}
		}
		else if (Application.loadedLevelName.ToUpper().Contains("FLASHCARD"))
		{
			SendMessage("ForgetMe", SendMessageOptions.DontRequireReceiver);
		}
		else if (Application.loadedLevelName.ToUpper().Contains("BUCKET"))
		{
			SendMessage("ForgetMe", SendMessageOptions.DontRequireReceiver);
		}
		// Runs in every scene after the cleanup above, passing path to the first ancestor that
		// handles the message.
		SendMessageUpwards("DeletePictureFromStorage", path, SendMessageOptions.DontRequireReceiver);
	}
}
