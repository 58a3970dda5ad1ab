/*
 * Controls the story editor's page popups: popups[0] to popups[3] are page tools, B2C, removal and
 * share. Each Show method hides the others first, except ShowRemoval, which opens on top. Toggle
 * buttons call SetupConfirmAction, which rebuilds the confirm button's actions from the first
 * character of the pressed button's name.
 */
using UnityEngine;

public class TogglePopup : MonoBehaviour {
	
	private UILabel popupLabel;
	
	public StoryEditor editor;
	public UIButton confirmButton;
	public UIButton cancelButton;
	public UIToggle[] toggles;
	
	public GameObject[] popups;
	
	private AudioSource addPageSound;
	
	/// <summary>
	/// Reads and writes the first UILabel found among the children during Start; before Start, the
	/// label is unset.
	/// </summary>
	public string text
	{
		get
		{
			return popupLabel.text;
		}
		
		set
		{
			popupLabel.text = value;
		}
	}
	
	void Start () 
	{
		addPageSound = GetComponent<AudioSource>();
		foreach (UIToggle toggle in toggles)
		{
			toggle.optionCanBeNone = true;	
			toggle.value = false;
			toggle.startsActive = false;
		}
		
		HideAll();
		popupLabel = GetComponentInChildren<UILabel>();
		EventDelegate.Add(cancelButton.onClick, Hide);
	}
	
	public void Show()
	{
	}
	
	public void Hide()
	{
		HideAll();
		foreach (UIToggle toggle in toggles)
		{
			toggle.value = false;
			toggle.startsActive = false;
		}
	}
	
	public void HideAll()
	{
		foreach (GameObject popup in popups)
		{
			popup.SetActive(false);	
		}
	}
	
	public void ShowPageTools()
	{
		confirmButton.isEnabled = false;
		HideAll();
		popups[0].SetActive(true);
	}
	
	public void ShowB2C()
	{
		HideAll();
		popups[1].SetActive(true);
	}
	
	public void ShowRemoval()
	{
		popups[2].SetActive(true);
	}
	public void ShowShare()
	{
		HideAll();
		popups[3].SetActive(true);
	}
	
	public void SetupConfirmAction()
	{
		// Confirm is enabled only while the pressed button's toggle reads off at the moment of
		// this call.
		confirmButton.isEnabled = !((UIButton.current).GetComponent<UIToggle>().value);
		confirmButton.onClick.Clear();
		EventDelegate.Add(confirmButton.onClick, Hide);
		
		// Names starting with "1" to "4" add, after Hide, the add-page, duplicate, removal or
		// end-story action; any other first character leaves only Hide.
		switch (((UIButton.current).name).Substring (0,1))
		{
			case "1":
					EventDelegate.Add(confirmButton.onClick, AddPage);
				break;
			
			case "2":
					EventDelegate.Add(confirmButton.onClick, DuplicatePage);
				break;
			
			case "3":
					EventDelegate.Add(confirmButton.onClick, ShowRemoval);
				break;
			
			case "4":
					EventDelegate.Add(confirmButton.onClick, EndStory);
				break;
		}
	}
	
	public void AddPage()
	{
		editor.AddPage();
		addPageSound.Play();
	}
	
	public void DuplicatePage()
	{
		editor.DuplicatePage();
		addPageSound.Play();
	}
	
	public void RemovePageConfirmation()
	{
		ShowRemoval();
	}
	
	public void EndStory()
	{
		editor.EndStory();
	}
	
	private void ConfirmCallback()
	{
		Hide();
	}
	
}
