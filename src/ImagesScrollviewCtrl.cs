/*
 * Controls the sliding image toolbar through a static instance. ShowGrid activates the one
 * ImagesView whose tag matches and collapses the rest to zero scale. For the "numbers" grid, it
 * tells the sequence editor to insert alphanumeric content instead of loading pictures. The
 * TweenPosition tp decides open or closed by comparing its value with its to or from ends. The
 * camera module is created on demand; the main UICamera stays disabled until a picture is taken or
 * the camera is cancelled, and new pictures go to the CustomPhotos view.
 */
using System;
using UnityEngine;

public class ImagesScrollviewCtrl : MonoBehaviour
{
	public DorriBexCameraModule camModulePrefab;

	public ImagesView[] imagesViews;

	public MBToolToggle[] imagesBarToggles;

	public TweenAlpha togglesOverlayTA;

	public SequenceEditor sequenceEditor;

	public UILabel loadingLabel;

	private TweenPosition tp;

	private AudioSource aS;

	private DorriBexCameraModule camModuleInstance;

	public static ImagesScrollviewCtrl instance = null;

	private void Awake()
	{
		instance = this;
		if (tp == null)
		{
			tp = GetComponent<TweenPosition>();
		}
		// Replaces any inspector-assigned array with the ImagesView components found among the
		// children.
		imagesViews = GetComponentsInChildren<ImagesView>();
		aS = GetComponent<AudioSource>();
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public void ShowGrid(string gridTag)
	{
		foreach (ImagesView imagesView in imagesViews)
		{
			// Case-insensitive match. A null gridTag throws here.
			if (imagesView.tag.ToLower() == gridTag.ToLower())
			{
				imagesView.picturesGrid.gameObject.SetActive(true);
				if (gridTag.ToLower() != "numbers")
				{
					imagesView.LoadPictures();
				}
				else
				{
					sequenceEditor.BroadcastMessage("InsertPicture", "alphanumeric", SendMessageOptions.DontRequireReceiver);
				}
				imagesView.transform.parent.localScale = Vector3.one;
			}
			else
			{
				imagesView.transform.parent.localScale = Vector3.zero;
				imagesView.picturesGrid.gameObject.SetActive(false);
			}
		}
		// Opens the toolbar, with sound, only when it is not already fully at its to position.
		if (tp.value != tp.to)
		{
			PlaySound();
			ShowToolbar();
			ScrollviewTriangle.instance.Show();
		}
	}

	public void ToggleToolbar()
	{
		PlaySound();
		if (tp.value != tp.to)
		{
			ShowToolbar();
			ScrollviewTriangle.instance.Show();
		}
		else
		{
			HideToolbar();
			ScrollviewTriangle.instance.Hide();
		}
	}

	public void ShowToolbar()
	{
		tp.PlayForward();
	}

	public void HideToolbar()
	{
		tp.PlayReverse();
	}

	public void PlaySound()
	{
		aS.Play();
	}

	public void EnableToggles()
	{
		foreach (MBToolToggle toggle in imagesBarToggles)
		{
			toggle.GetComponent<BoxCollider>().enabled = true;
		}
		togglesOverlayTA.gameObject.SetActive(true);
		// Needs at least one toggle; the first one is selected after the colliders are enabled.
		imagesBarToggles[0].ToggleState();
	}

	public void ToggleTogglesOverlay()
	{
		// The overlay fades back whenever the toolbar is away from its closed from position, and
		// plays forward only when closed.
		if (tp.value != tp.from)
		{
			togglesOverlayTA.PlayReverse();
		}
		else
		{
			togglesOverlayTA.PlayForward();
		}
	}

	public void ShowCameraUI()
	{
		// Creates at most one camera module. Disabling UICamera blocks UI input until one of the
		// two handlers re-enables it.
		if (DorriBexCameraModule.instance == null)
		{
			camModuleInstance = UnityEngine.Object.Instantiate(camModulePrefab, Vector3.zero, Quaternion.identity) as DorriBexCameraModule;
			camModuleInstance.OnPicTaken += HandlePicTaken;
			camModuleInstance.OnCancel += HandleCameraCancel;
			Camera.main.GetComponent<UICamera>().enabled = false;
		}
	}

	private void HandlePicTaken(Texture2D picture, string path)
	{
		Camera.main.GetComponent<UICamera>().enabled = true;
		foreach (ImagesView imagesView in imagesViews)
		{
			// A case-sensitive comparison, unlike ShowGrid.
			if (imagesView.tag == "CustomPhotos")
			{
				imagesView.AddCustomPicture(picture, path);
			}
		}
	}

	private void HandleCameraCancel()
	{
		Camera.main.GetComponent<UICamera>().enabled = true;
	}
}
