/*
 * Controls the picture toolbar and its image views. Each view is tied to a toggle by tag. ShowGrid
 * shows the matching view and shrinks the rest. The TweenPosition on this object slides the
 * toolbar, and comparing its value with its ends tells whether it is open. The camera module feeds
 * new photos to the CustomPhotos view, and ReleaseContents re-enables or removes pictures by
 * texture ID.
 */
using UnityEngine;

public class MBBImagesScrollviewCtrl : MonoBehaviour {

	public static MBBImagesScrollviewCtrl instance = null;

	public DorriBexCameraModule camModulePrefab;
	private DorriBexCameraModule camModuleInstance;

	public ImagesView[] imagesViews;
	public MB_BToolToggle[] imagesBarToggles;
	public string currToggleTag
	{
		get
		{
			// Returns the tag of the last toggle that is on, or an empty string if none is on.
			string s = string.Empty;
			foreach(MB_BToolToggle tgl in imagesBarToggles)
			{
				if(tgl.toggleComp.value) s = tgl.tag;
			}
			return s;
		}
	}
	public TweenAlpha togglesOverlayTA;
	
	public UILabel loadingLabel;
	public UILabel noContentLabel;
	
	private TweenPosition tp;
	
	private AudioSource aS;
	
	void Awake()
	{
		instance = this;
		
		if(tp == null)
		{
			tp = GetComponent<TweenPosition>();
		}
		
		// Replaces any inspector list with the views found under this object at Awake.
		imagesViews = GetComponentsInChildren<ImagesView>();
		
		aS = GetComponent<AudioSource>();
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	public void ShowGrid(string gridTag)
	{
		foreach(ImagesView iv in imagesViews)
		{
			// Tags match without regard to case. The chosen view reloads its pictures every time
			// it is shown. The others shrink almost to nothing and their grids are switched off.
			if(iv.tag.ToLower() == gridTag.ToLower())
			{
				iv.picturesGrid.gameObject.SetActive(true);
				iv.transform.parent.localScale = Vector3.one;
				
				iv.LoadPictures();
			}
			else
			{
				iv.transform.parent.localScale = Vector3.one *0.00001f;
				iv.picturesGrid.gameObject.SetActive(false);
			}
		}
		
		// The toolbar counts as open only when the tween sits exactly at its 'to' value. Otherwise
		// it is opened with a sound, and if it is already open nothing plays.
		if(tp.value != tp.to)
		{
			PlaySound();
			ShowToolbar();
			ScrollviewTriangle.instance.Show();
		}
	}
	
	public void ChangeToggle(string gridTag)
	{
		foreach(MB_BToolToggle tgl in imagesBarToggles)
		{
			if(tgl.tag.ToLower() == gridTag.ToLower())
			{
				// Only turns matching toggles on. The shared UIToggle group set by MB_BToolToggle
				// turns the others off.
				tgl.SwitchToggle(true);
			}
		}
	}
	
	public void ToggleToolbar()
	{
		PlaySound();
		
		if(tp.value != tp.to)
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
		foreach(MB_BToolToggle tgl in imagesBarToggles)
		{
			tgl.GetComponent<BoxCollider>().enabled = true;
		}
		
		togglesOverlayTA.gameObject.SetActive(true);
		
		// Shows the first toggle's grid if that toggle is already on.
		imagesBarToggles[0].ToggleState();
	}
	
	public void ToggleTogglesOverlay()
	{
		// Plays the overlay fade backward unless the toolbar tween is exactly at its 'from' value.
		if(tp.value != tp.from)
		{
			togglesOverlayTA.PlayReverse();
		}
		else
		{
			togglesOverlayTA.PlayForward();
		}
	}
	
	public void ReleaseContents(int[] contentsIds)
	{
		foreach(int id in contentsIds)
		{
			foreach(ImagesView iv in imagesViews)
			{
				bool pgActive = iv.picturesGrid.gameObject.activeSelf;
				// GetComponentsInChildren skips inactive objects by default, so the grid is
				// switched on for the search and then put back as it was.
				iv.picturesGrid.gameObject.SetActive(true);
				BucketContent[] contents = iv.GetComponentsInChildren<BucketContent>();
				for(int i = 0; i < contents.Length; i++)
				{
					if(contents[i].uiTex.mainTexture.GetInstanceID() == id)
					{
						// A matching picture is removed from the view tagged bucket, and only
						// re-enabled in every other view.
						if(iv.tag.ToLower() == "bucket")
							contents[i].RemoveContent();
						else contents[i].EnableButton();
					}
				}
				iv.picturesGrid.gameObject.SetActive(pgActive);
			}
		}
	}
	
	public void ShowCameraUI()
	{
		// At most one camera module exists at a time. UI input stays off until the module reports
		// a picture or a cancel.
		if(DorriBexCameraModule.instance == null)
		{
			camModuleInstance = Instantiate(camModulePrefab, Vector3.zero, Quaternion.identity) as DorriBexCameraModule;
			camModuleInstance.OnPicTaken += HandlePicTaken;
			camModuleInstance.OnCancel += HandleCameraCancel;
			
			Camera.main.GetComponent<UICamera>().enabled = false;
		}
	}
	
	void HandlePicTaken (Texture2D picture, string path)
	{
		Camera.main.GetComponent<UICamera>().enabled = true;
		foreach(ImagesView iv in imagesViews)
		{
			// This tag match is exact and case-sensitive, unlike the matches in ShowGrid.
			if(iv.tag == "CustomPhotos") 
			{
				iv.AddCustomPicture(picture, path);
			}
		}
	}
	
	void HandleCameraCancel ()
	{
		Camera.main.GetComponent<UICamera>().enabled = true;
	}
}
