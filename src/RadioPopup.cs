/*
 * Lets the user pick one editor to create, then loads it through the Loading component held in
 * loadingComp. The confirm button is enabled in each frame only while some toggle is on. Its click
 * list is rebuilt: ResetConfirm makes it call Setup, and Setup replaces the list with Hide plus
 * the launcher that matches the selected toggle's object name.
 */
using UnityEngine;

public class RadioPopup : MonoBehaviour {

	public UIToggle[] toggles;
	public UIButton   cancelButton;
	public UIButton   confirmButton;
	public UILabel    popupHeader;

	public Loading loadingComp;
	
	void Start () {
	
		// The inspector array is replaced by every UIToggle below this object, each switched off
		// with none-selected allowed.
		toggles = GetComponentsInChildren<UIToggle>();
		foreach (UIToggle toggle in toggles)
		{
			toggle.optionCanBeNone = true;	
			toggle.value = false;
			toggle.startsActive = false;
		}	
	}

	void Update()
	{
		bool enableConf = false;
		foreach (UIToggle toggle in toggles)
		{
			if (toggle.value) { enableConf = true; }
		}
		
		confirmButton.isEnabled = enableConf;
	}
	
	public void ResetConfirm()
	{
		confirmButton.onClick.Clear();
		EventDelegate.Add(confirmButton.onClick, Setup);
	}
	
	public void Setup()
	{
		confirmButton.onClick.Clear();
		EventDelegate.Add(confirmButton.onClick, Hide);
		UIToggle currSelected = null;
		
		// If several toggles are on, the last one in child order wins; an unlisted name leaves
		// only Hide on the button.
		foreach (UIToggle toggle in toggles)
		{
			if (toggle.value)
			{
				currSelected = toggle;
			}
		}
		
		if (currSelected != null)
		{
			switch (currSelected.transform.name)
			{
				case "0-NewStory":
						EventDelegate.Add(confirmButton.onClick, LaunchNewStory);
					break;
				
				case "1-NewGuidedStory":
						EventDelegate.Add(confirmButton.onClick, LaunchNewGuidedStory);
					break;
				
				case "0-Flashcards":
						EventDelegate.Add(confirmButton.onClick, LaunchFlashcards);
					break;

				case "1-Bucket":
						EventDelegate.Add(confirmButton.onClick, LaunchBucket);
					break;

				case "2-Hotspot":
						EventDelegate.Add(confirmButton.onClick, LaunchHotspotEditor);
					break;

				case "3-Sequence":
						EventDelegate.Add(confirmButton.onClick, LaunchSequenceEditor);
					break;
			}
		}
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	
	void LaunchNewStory()
	{
		LoadStoryCreator(false, false);
	}
	
	void LaunchNewGuidedStory()
	{
		LoadStoryCreator(false, true);
	}

	void LaunchStoryPlayer()
	{
		LoadStoryCreator(true, false);
	}
	
	void LoadStoryCreator(bool isPlayer, bool isGuidedStory)
	{
		// Both story flags are set before loading, and nothing loads when loadingComp is unset.
		SCRegistry.playerMode = isPlayer;
		SCRegistry.guidedWizard = isGuidedStory;
		
		if (loadingComp != null)
		{
			loadingComp.StartGame("StoryEditor");
		}
	}

	void LaunchGame(string gameName)
	{		
		if (loadingComp != null)
		{
			loadingComp.StartGame(gameName);
		}
	}
	
	void LaunchFlashcards()
	{
		LaunchGame("FlashcardsEditor");
	}
	
	void LaunchSequenceEditor()
	{
		LaunchGame("SequenceEditor");
	}
	
	void LaunchBucket()
	{
		LaunchGame("BucketEditor");
	}
	
	void LaunchHotspotEditor()
	{
		LaunchGame("DorriBexHotspotEditor");
	}

}
