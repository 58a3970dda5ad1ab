/*
 * Drives one dashboard tile: it shows the tile's image, icon and localized label, launches the
 * tile's game or editor on click, and lets user content be selected for deletion. Setup must run
 * after gameTile is assigned; it sizes the tile, decides whether it gets a selection toggle and
 * registers LaunchEvent. Holding a content tile starts the dashboard's delete mode unless the
 * finger moves or the scroll view drags. OnPress and Update share lastInPos and delta for this
 * check.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class GameTileInstance : MonoBehaviour
{
	/// <summary>
	/// Empty scales the tile to zero, small keeps its built size, and big multiplies it by 2.13.
	/// </summary>
	public enum Size
	{
		empty,
		small,
		big
	}

	public GameTile gameTile;
	public UITexture textureComp;
	public UILabel tileLabel;

	public Size size = Size.small;

	public GameObject removeFrame;
	public GameObject[] gameIcons;	
	public GameObject[] loadingIcons;
	
	
	private UIButton buttonComp;
	private Dashboard dashboard;
	private UIToggle tileToggle;
	
	private float delta = 0;
	private UIScrollView sv;
	
	
	public string xmlPath = string.Empty;
	Vector2 lastInPos = Vector2.zero;
	Vector2 currInPos = Vector2.zero;
	private float maxDelta = 25;
	
	// Setup long press
	float longPressTime = 1f;
	
	void Start()
	{
		// The integer division happens before the float conversion, so a 1080-pixel-wide screen
		// allows 67 pixels of movement, not 67.5.
		maxDelta = Screen.width/16;
	}
	
	void Update()
	{
		
		// This runs only while a long press is pending. Touch 0 is measured between frames, and
		// the press is cancelled once one frame's movement exceeds maxDelta.
		if (IsInvoking("ToggleDeleteMode"))
		{
			if (lastInPos == Vector2.zero) {lastInPos = Input.touches[0].position;}					
			currInPos = Input.touches[0].position;
			delta = Vector2.Distance(currInPos, lastInPos);
			
			// cancel invoke
			if (delta > maxDelta)
			{
				CancelInvoke("ToggleDeleteMode");
				dashboard._deleteMode = false;
			}
			
			// save last pos
			lastInPos = currInPos;
		}
		
		// Picks up an image that finished loading after Setup; the texture is assigned only while
		// it is still empty.
		if (gameTile != null && textureComp.mainTexture == null && gameTile.image != null)
		{
			textureComp.mainTexture = gameTile.image;
		}

	}

	public void Setup()
	{
		dashboard = Dashboard.instance;
		// The tag is the game's enum name, which must exist as a tag in the project or Unity
		// rejects the assignment.
		tag = gameTile.game.ToString();
		buttonComp = GetComponent<UIButton>();

        // Only user-made content gets a selection toggle. Editor tiles and the built-in default
        // content lose the toggle and the remove frame, so they cannot be marked for deletion.
        if (gameTile.type == GameTile.Type.Content &&
            gameTile.eventToLaunch != "StoryCreatorContent_Default" &&
			gameTile.eventToLaunch != "DorriBexContent_Default" &&
			gameTile.eventToLaunch != "DorriBexHotspotPlayer_Default" &&
			gameTile.eventToLaunch != "SequencePlayer_Default" &&
			gameTile.eventToLaunch != "BucketPlayer_Default" &&
			gameTile.eventToLaunch != "FlashcardsPlayer_Default")
        {
			tileToggle = GetComponent<UIToggle>();
		}
		else
		{
			Destroy(GetComponent<UIToggle>());
			Destroy(removeFrame);
		}

        EventDelegate.Add(buttonComp.onClick, LaunchEvent);

		if (gameTile.image != null)
		{
			textureComp.mainTexture = gameTile.image;
		}

		GameObject gameIcon = null;
		switch (gameTile.game)
		{
			case GameTile.Game.DorriBex:
				gameIcon = gameIcons[0];
				break;
			case GameTile.Game.StoryCreator:
				gameIcon = gameIcons[1];
				break;
            case GameTile.Game.TrainingGarage:
                gameIcon = gameIcons[2];
                break;
		}
		// Example: a big tile 200 pixels high becomes 426 pixels high, and its icon and loading
		// icons are scaled by 2.13 as well; an empty tile collapses to scale 0.
		float finalScale = 0;
		int   fontSz     = 0;
		switch (size)
		{
			case Size.empty:
					finalScale = 0;
					transform.localScale = Vector3.zero;
				break;
			
			case Size.small:
					finalScale = 1f;
					fontSz = 30;
				break;
			
			case Size.big:
					finalScale = 2.13f;
					fontSz = 50;
				break;
		}
		textureComp.height = (int)((float)textureComp.height * finalScale);
		gameIcon.transform.parent.localScale = Vector3.one * finalScale;		
		foreach (GameObject go in loadingIcons)
		{
			go.transform.localScale = Vector3.one * finalScale;
		}
		

		// hide game icon if in filtered dashboard, keep the shadow though
		if (transform.parent.parent.name.ToLower().Contains("filter"))
		{
			// The filter test looks at the tile's grandparent name, so the tile must sit two
			// levels below that object.
			gameIcon.SetActive(false);
			gameIcon.transform.parent.gameObject.SetActive(false);
		}
		else // otherwise
		{
			gameIcon.SetActive(true);
		}


		// Tile name check	
        if (gameTile.type == GameTile.Type.Content) 
        {
			if (gameTile.eventToLaunch == "StoryCreatorContent_Default")
			{
				// Default storie
				string storiesLabel = string.Empty;
				// The first of the three words found in the label, in this order, picks the story
				// key.
				if (gameTile.label.ToLower().Contains("scherzo"))  storiesLabel = "FRG_GAM_STC__7_0";
				else if (gameTile.label.ToLower().Contains("amico"))  storiesLabel = "FRG_GAM_STC__8_0";
				else if (gameTile.label.ToLower().Contains("quest"))  storiesLabel = "FRG_GAM_STC__9_0";
				tileLabel.text = LocalizationService.GetString(storiesLabel);
			}
			else if (gameTile.eventToLaunch.ToLower().Contains("_default")
					)
			{
				// Default dorriBexs
				string mbLabel = string.Empty;
				// Each test overwrites the previous one, so the last matching word wins. The key
				// is the prefix plus the label with spaces turned into hyphens: a hotspot tile
				// labelled "Big Zoo" gives "MBH_DEF_Big-Zoo". The localized text then passes
				// through DecodeXml.
				if (gameTile.eventToLaunch.ToLower().Contains("hotspot"))  mbLabel = "MBH_DEF_";
				if (gameTile.eventToLaunch.ToLower().Contains("sequence"))  mbLabel = "MBS_DEF_";
				if (gameTile.eventToLaunch.ToLower().Contains("flashcard"))  mbLabel = "MBF_DEF_";
				if (gameTile.eventToLaunch.ToLower().Contains("bucket"))  mbLabel = "MBB_DEF_";
				tileLabel.text = ContainerRegistry.DecodeXml(LocalizationService.GetString(mbLabel + gameTile.label.Replace(" ", "-")));
			}
			else
			{
				// set label
				tileLabel.text = gameTile.label;
			}
		}
		else  // Editor tile
		{
			string editorLabel = (gameTile.game == GameTile.Game.StoryCreator) ? "MainSCEditorTileName" : "MainMBEditorTileName";
			tileLabel.text = LocalizationService.GetString (editorLabel);
		}
		tileLabel.fontSize = fontSz;
		// The width is multiplied by finalScale cast to int, so a big tile's label width doubles
		// rather than growing 2.13 times, and an empty tile's width drops to 0.
		tileLabel.SetDimensions(tileLabel.width * (int)finalScale, tileLabel.height);
		
		
		BoxCollider bCollider = GetComponent<BoxCollider>();
		// Adds 300 on x and on y to whatever size the collider already has, widening the touch
		// area.
		bCollider.size = bCollider.size + new Vector3(300,300,0);

		// Tiles start with the toggle off and disabled until ToggleToggleAbility(true) is called.
		ToggleToggleAbility(false);		
	}

	void OnPress (bool pressed)		
	{
        // This list leaves out "DorriBexContent_Default", which Setup does exclude; such a tile
        // has no toggle but can still start the long press.
        if (gameTile.type == GameTile.Type.Content && 
			gameTile.eventToLaunch != "StoryCreatorContent_Default" &&
			gameTile.eventToLaunch != "SequencePlayer_Default" &&
			gameTile.eventToLaunch != "DorriBexHotspotPlayer_Default" &&
			gameTile.eventToLaunch != "BucketPlayer_Default" &&
			gameTile.eventToLaunch != "FlashcardsPlayer_Default")
		{
			// A press outside delete mode schedules ToggleDeleteMode after longPressTime, one
			// second; Update cancels it if the finger moves too far.
			if (pressed)
			{
				if (!dashboard._deleteMode)
				{
					delta = 0;
					lastInPos = Input.touches[0].position;
					Invoke("ToggleDeleteMode", longPressTime);
				}
			}
			else
			{
				// Releasing cancels a pending long press and, 0.01 seconds later, leaves delete
				// mode if no tile is selected.
				CancelInvoke("ToggleDeleteMode");
				StartCoroutine(WaitAndCheckSelected());
			}
		}
		
	}
	
	
	public void ToggleDeleteMode()
	{
		if (sv == null) { sv = GetComponentInParent<UIScrollView>(); }
	    // Delete mode is entered only when a parent scroll view exists and is not being dragged.
	    if (sv != null && !sv.isDragging)
	    {
	        dashboard._deleteMode = true;
	    }
	    else
	    {
		}
	}

	IEnumerator WaitAndCheckSelected()
	{
		yield return new WaitForSeconds(0.01f);
		if (dashboard.nSelectedTiles < 1)
		{
			dashboard._deleteMode = false;
		}
	}
	
	public void ToggleToggleAbility(bool enabled)
	{
		if (tileToggle != null)
		{
			if (!enabled)
			{
				tileToggle.value = false;
			}
			
			tileToggle.enabled = enabled;
		}
	}
	
	public void UpdateTileToRemoveCount()
	{
		if (tileToggle != null)
		if (tileToggle.enabled)
		{
			// Sends -1 when the toggle currently reads on and +1 when it reads off.
			int i = (tileToggle.value) ? -1 : 1;
			dashboard.UpdateTileToDeleteLabel(i);
		}
	}


public void DeleteTile()
{
	if (tileToggle != null)
	if (tileToggle.value)
    {
		// nInDeletion is raised around the synchronous file removal, and a missing file is
		// skipped.
		dashboard.nInDeletion++;
		if (File.Exists(xmlPath)) { File.Delete(xmlPath); }
		dashboard.nInDeletion--;
	}
}

	public void LaunchEvent()
	{
		// Clicks do nothing in delete mode or while a game is loading, and an eventToLaunch not
		// listed below does nothing either.
		if ( ! dashboard._deleteMode && !dashboard.gameIsLoading )
		{
    		switch (gameTile.eventToLaunch)
			{
				case "StoryCreatorEditor":
						SCRegistry.playerMode = false;
						SCRegistry.isEditable = true;
						
						PopupMngr pm = GameObject.Find("_Popup-Mngr").GetComponent<PopupMngr>();
						pm.ShowRadioPopup(string.Empty);
						
						// Hands this tile's Loading component to the popup, which uses it to start
						// the editor the user picks.
						pm.SetPopup(pm.radioPopup, this.gameObject);
					break;

				case "StoryCreatorContent_Default":
						SCRegistry.playerMode = true;
						SCRegistry.isEditable = false;
						Registry.currGameXMLPath = gameTile.tileXDName;
						GetComponentInChildren<Loading>().StartGame("StoryEditor");
					break;

				case "StoryCreatorContent":
						SCRegistry.playerMode = true;
						SCRegistry.isEditable = true;
                        string separator = "/";
                        // Keeps the text after the last "/": "covers/pic.png" gives "pic.png", and
                        // a name without "/" is kept whole because -1 + 1 is 0.
                        string coverFile = gameTile.imageName.Substring(gameTile.imageName.LastIndexOf(separator) + 1);
                        KeychainWrapper.Log("[Launch] -------------> Image name = " + gameTile.imageName + ", filename = " + coverFile);
							SCRegistry.coverName = coverFile;
						Registry.currGameXMLPath = gameTile.tileXDName;
						GetComponentInChildren<Loading>().StartGame("StoryEditor");
					break;
				
				case "DorriBexEditor":
						pm = GameObject.Find("_Popup-Mngr").GetComponent<PopupMngr>();
						pm.ShowMBRadioPopup(string.Empty);
						
						pm.SetPopup(pm.mbRadioPopup, this.gameObject);
					break;

				case "SequencePlayer":
						Registry.currGameXMLPath = gameTile.tileXDName;
						GetComponentInChildren<Loading>().StartGame(gameTile.eventToLaunch);
					break;

				case "DorriBexHotspotPlayer":
						// Hotspot games store only the file name: "games/zoo.xml" gives "zoo.xml"
						// where the separator is "/". The other players store the full path.
						int start = gameTile.tileXDName.LastIndexOf(Path.DirectorySeparatorChar)+1;
						Registry.currGameXMLPath = gameTile.tileXDName.Substring(start);
                        KeychainWrapper.Log("Registry.currGameXMLPath=" + Registry.currGameXMLPath + "\ngameTile.eventToLaunch=" + gameTile.eventToLaunch);
						GetComponentInChildren<Loading>().StartGame(gameTile.eventToLaunch);
					break;

				case "BucketPlayer":
						Registry.currGameXMLPath = gameTile.tileXDName;
                        KeychainWrapper.Log("Registry.currGameXMLPath=" + Registry.currGameXMLPath + "\ngameTile.eventToLaunch=" + gameTile.eventToLaunch);
						GetComponentInChildren<Loading>().StartGame(gameTile.eventToLaunch);
					break;

				case "FlashcardsPlayer":
						Registry.currGameXMLPath = gameTile.tileXDName;
						GetComponentInChildren<Loading>().StartGame(gameTile.eventToLaunch);
					break;

				case "SequencePlayer_Default":
						Registry.currGameXMLPath = gameTile.tileXDName;
						GetComponentInChildren<Loading>().StartGame("SequencePlayer");
					break;
				
				case "DorriBexHotspotPlayer_Default":
						start = gameTile.tileXDName.LastIndexOf(Path.DirectorySeparatorChar)+1;
						Registry.currGameXMLPath = gameTile.tileXDName.Substring(start);
                        KeychainWrapper.Log("Registry.currGameXMLPath=" + Registry.currGameXMLPath + "\ngameTile.eventToLaunch=DorriBexHotspotPlayer");
						GetComponentInChildren<Loading>().StartGame("DorriBexHotspotPlayer");
					break;				

				case "BucketPlayer_Default":
						Registry.currGameXMLPath = gameTile.tileXDName;
						GetComponentInChildren<Loading>().StartGame("BucketPlayer");
					break;

				case "FlashcardsPlayer_Default":
						Registry.currGameXMLPath = gameTile.tileXDName;
						GetComponentInChildren<Loading>().StartGame("FlashcardsPlayer");
					break;

			}
		}
	}
	
	private void ShowRemoveButton()
	{
	}
	
}
