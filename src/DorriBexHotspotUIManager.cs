/*
 * Drives a three-tool bar (gallery, camera, hotspot) from a single state value. Setting uiState
 * raises OnHotspotToolSelectionChanged when entering or leaving Spot, stores the value, then calls
 * OnUIStateChange. OnUIStateChange toggles outlines, icon tints and thumbnail sliders, and uses
 * iTween to slide the bar vertically and the pointer horizontally. WaitForInput and
 * StopWaitingForInput turn the three buttons' colliders off or on around a state change. Awake
 * must run first, because it caches the game object and the active icon color that OnUIStateChange
 * reuses.
 */
using System;
using UnityEngine;

public class DorriBexHotspotUIManager : MonoBehaviour
{
	public enum UIState
	{
		Hidden = -2,
		None = -1,
		Gallery = 0,
		Photo = 1,
		Spot = 2
	}

	/// <summary>
	/// Bar heights for Hidden, None/Spot and Gallery/Photo, which OnUIStateChange slides the bar to.
	/// </summary>
	private const float H_Y = -4.465f;

	private const float NS_Y = -3.65f;

	private const float GP_Y = -2.55f;

	/// <summary>
	/// Pointer x targets: HN_X for Hidden and None, then G_X, P_X and S_X for Gallery, Photo and
	/// Spot. The pointer tween uses islocal, so these are local x values.
	/// </summary>
	private const float HN_X = -5f;

	private const float G_X = -1f;

	private const float P_X = 0f;

	private const float S_X = 1f;

	public GameObject gallerySlider;

	public GameObject photoSlider;

	public SpriteRenderer galleryOutline;

	public SpriteRenderer cameraOutline;

	public SpriteRenderer hotspotOutline;

	public SpriteRenderer galleryIcon;

	public SpriteRenderer cameraIcon;

	public SpriteRenderer hotspotIcon;

	public GameObject toolPointer;

	/// <summary>
	/// Starts as None, but no visuals are applied until uiState is first assigned.
	/// </summary>
	private UIState _uiState = UIState.None;

	private GameObject g;

	private Color iconActiveColor = Color.white;

	/// <summary>
	/// Tint for the tools not chosen in Gallery or Photo; Spot, Hidden and None give every icon
	/// iconActiveColor.
	/// </summary>
	private Color iconInactiveColor = new Color(0.79f, 0.95f, 0.97f, 1f);

	public UIState uiState
	{
		get
		{
			return _uiState;
		}
		set
		{
			// The event fires before _uiState changes, so handlers still read the old state. For
			// example, Gallery to Spot raises true and Spot to None raises false. Spot to Spot
			// raises nothing, but OnUIStateChange still reruns.
			if (_uiState == UIState.Spot && value != UIState.Spot)
			{
				this.OnHotspotToolSelectionChanged(false);
			}
			else if (_uiState != UIState.Spot && value == UIState.Spot)
			{
				this.OnHotspotToolSelectionChanged(true);
			}
			_uiState = value;
			OnUIStateChange();
		}
	}

	/// <summary>
	/// The empty delegate lets the setter invoke the event with no null check when nothing has
	/// subscribed.
	/// </summary>
	public event Action<bool> OnHotspotToolSelectionChanged = delegate
	{
	};

	private void Awake()
	{
		g = base.gameObject;
		// Takes the color of the first assigned icon as the active tint. If no icon is assigned,
		// it stays white.
		if (galleryIcon != null || cameraIcon != null || hotspotIcon != null)
		{
			iconActiveColor = (galleryIcon ?? cameraIcon ?? hotspotIcon).color;
		}
	}

	public void HideThumbnails()
	{
		if (gallerySlider != null)
		{
			gallerySlider.SetActive(false);
		}
		if (photoSlider != null)
		{
			photoSlider.SetActive(false);
		}
	}

	public void WaitForInput()
	{
		// All three icons must be assigned, unlike the sliders, which are null-checked. The None
		// branch of OnUIStateChange then enables the colliders on the outlines' parent objects.
		galleryIcon.transform.parent.collider2D.enabled = false;
		cameraIcon.transform.parent.collider2D.enabled = false;
		hotspotIcon.transform.parent.collider2D.enabled = false;
		uiState = UIState.None;
	}

	public void StopWaitingForInput()
	{
		galleryIcon.transform.parent.collider2D.enabled = true;
		cameraIcon.transform.parent.collider2D.enabled = true;
		hotspotIcon.transform.parent.collider2D.enabled = true;
		uiState = UIState.Spot;
	}

	/// <summary>
	/// Applies visuals for _uiState only. Each case moves the bar in world y over 0.25 s and the
	/// pointer in local x over 0.2 s.
	/// </summary>
	private void OnUIStateChange()
	{
		switch (_uiState)
		{
		case UIState.Gallery:
			galleryOutline.enabled = true;
			cameraOutline.enabled = false;
			hotspotOutline.enabled = false;
			galleryIcon.color = iconActiveColor;
			cameraIcon.color = (hotspotIcon.color = iconInactiveColor);
			if (gallerySlider != null)
			{
				gallerySlider.SetActive(true);
			}
			if (photoSlider != null)
			{
				photoSlider.SetActive(false);
			}
			// Gallery and Photo share bar height GP_Y and differ only in which slider is shown and
			// where the pointer goes.
			iTween.MoveTo(g, iTween.Hash("time", 0.25f, "y", GP_Y, "easetype", iTween.EaseType.easeOutSine));
			iTween.MoveTo(toolPointer, iTween.Hash("time", 0.2f, "x", G_X, "easetype", iTween.EaseType.easeOutSine, "islocal", true));
			break;
		case UIState.Photo:
			cameraOutline.enabled = true;
			galleryOutline.enabled = false;
			hotspotOutline.enabled = false;
			cameraIcon.color = iconActiveColor;
			galleryIcon.color = (hotspotIcon.color = iconInactiveColor);
			if (gallerySlider != null)
			{
				gallerySlider.SetActive(false);
			}
			if (photoSlider != null)
			{
				photoSlider.SetActive(true);
			}
			iTween.MoveTo(g, iTween.Hash("time", 0.25f, "y", GP_Y, "easetype", iTween.EaseType.easeOutSine));
			iTween.MoveTo(toolPointer, iTween.Hash("time", 0.2f, "x", P_X, "easetype", iTween.EaseType.easeOutSine, "islocal", true));
			break;
		case UIState.Spot:
			hotspotOutline.enabled = true;
			cameraOutline.enabled = false;
			galleryOutline.enabled = false;
			hotspotIcon.color = (cameraIcon.color = (galleryIcon.color = iconActiveColor));
			if (gallerySlider != null)
			{
				gallerySlider.SetActive(false);
			}
			if (photoSlider != null)
			{
				photoSlider.SetActive(false);
			}
			iTween.MoveTo(g, iTween.Hash("time", 0.25f, "y", NS_Y, "easetype", iTween.EaseType.easeOutSine));
			iTween.MoveTo(toolPointer, iTween.Hash("time", 0.2f, "x", S_X, "easetype", iTween.EaseType.easeOutSine, "islocal", true));
			break;
		// Hidden leaves the sliders as they were and drops the bar to H_Y.
		case UIState.Hidden:
			hotspotOutline.enabled = false;
			cameraOutline.enabled = false;
			galleryOutline.enabled = false;
			hotspotIcon.color = (cameraIcon.color = (galleryIcon.color = iconActiveColor));
			iTween.MoveTo(g, iTween.Hash("time", 0.25f, "y", H_Y, "easetype", iTween.EaseType.easeOutSine));
			iTween.MoveTo(toolPointer, iTween.Hash("time", 0.2f, "x", HN_X, "easetype", iTween.EaseType.easeOutSine, "islocal", true));
			break;
		// None shares Spot's bar height but parks the pointer at HN_X with no outline lit.
		case UIState.None:
			galleryOutline.enabled = false;
			cameraOutline.enabled = false;
			hotspotOutline.enabled = false;
			galleryOutline.transform.parent.collider2D.enabled = true;
			cameraOutline.transform.parent.collider2D.enabled = true;
			hotspotOutline.transform.parent.collider2D.enabled = true;
			hotspotIcon.color = (cameraIcon.color = (galleryIcon.color = iconActiveColor));
			iTween.MoveTo(g, iTween.Hash("time", 0.25f, "y", NS_Y, "easetype", iTween.EaseType.easeOutSine));
			iTween.MoveTo(toolPointer, iTween.Hash("time", 0.2f, "x", HN_X, "easetype", iTween.EaseType.easeOutSine, "islocal", true));
			break;
		}
	}
}
