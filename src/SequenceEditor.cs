/*
 * Drives a picture-sequence editor: it lays out eight picture slots in two rows, lets the user
 * fill them with gallery pictures or typed numbers, keeps them packed left when one is removed,
 * and writes the filled slots out as an XML tile. Awake builds the slots, Update and the
 * slot-changing methods keep the edit button and arrows in step with slot states, and SaveSequence
 * stores the file path that PlayCreatedGame later hands to the player scene. The sequencesSlots
 * array order is the sequence order, and each slot's name, depth and index are rewritten from it
 * after any reorder.
 */
using System;
using System.Collections;
using System.IO;

using ArabicSupport;

using UnityEngine;

/// <summary>
/// SequenceEditor -  script for DorriBex mode: EDITOR 
/// </summary>
public class SequenceEditor : MonoBehaviour
{

	/// <summary>
	/// The edit button is enabled once this many slots hold a picture or number.
	/// </summary>
	public int minimumSlots = 4; //minimum pictures requried

	public GameObject pictureSlotPrefab;
	
	public PictureSlot[] sequencesSlots;

	public Vector2[] slotsPositions;
	/// <summary>
	/// Shifts the top row left and the bottom row right by this amount, so the two rows are
	/// staggered.
	/// </summary>
	private float positionHOffset = 0.1f;

	public UISprite arrowHead;

	private string _sequenceTitle;
	/// <summary>
	/// Read lazily from the chosen-title widget on first access; setting it also rewrites the
	/// end-of-sequence label by replacing the $$GAMETITLE$$ placeholder.
	/// </summary>
	public string sequenceTitle
	{
		get
		{
			// The getter assigns through the setter, so the first read also updates the label.
			if(_sequenceTitle == null)
			{
				sequenceTitle = SequenceUIManager.instance.chosenTitle.value;
			}
			return _sequenceTitle;
		}
		set
		{
			if(Registry.applicationLanguage==SystemLanguage.Arabic)
			{
				// Arabic titles are passed through ArabicFixer.Fix before they are stored and
				// displayed.
				_sequenceTitle = ArabicFixer.Fix (value);
			}
			else
			{
				_sequenceTitle= value;
			}
			SequenceUIManager.instance.endSequenceNameLbl.text = LocalizationService.GetString("MBScreationNewTileAlert", false).Replace("$$GAMETITLE$$", _sequenceTitle);
		}
	}

	/// <summary>
	/// Stays null until the first save, then is reused so later saves from this editor overwrite
	/// the same file.
	/// </summary>
	private string sequenceXmlFilename;

	private float positionVOffset;

	public float hpos1;
	public float hpos2;
	
	/// <summary>
	/// False until the first element is added; while false, new slots start at zero scale and grow
	/// in, and touches bounce slot 0.
	/// </summary>
	private bool atLeastOne;

	/// <summary>
	/// Set while a scene load is pending so repeated button presses do not start a second load.
	/// </summary>
	private bool loadingNext;

	void Awake()
	{
		DorriBexCameraModule.prefix = "PIC_MB_S_";
		DorriBexCameraModule.picWidth = 312;
		DorriBexCameraModule.picHeight = 234;


		sequencesSlots = new PictureSlot[8];

		hpos1 = 0.45f;
		// positionVOffset is left at its default 0 by this class, so the bottom row sits at y = 0.
		hpos2 = positionVOffset;


		float hmove = 0.3f;


		// With hmove 0.3 and offset 0.1 the top row x values are -1.0, -0.4, 0.2, 0.8 at y 0.45,
		// and the bottom row x values are -0.8, -0.2, 0.4, 1.0.
		slotsPositions = new Vector2[8] { 
		  new Vector2((-3 * hmove) - positionHOffset , hpos1), 
		  new Vector2(-hmove - positionHOffset, hpos1),
		  new Vector2(hmove - positionHOffset, hpos1), 
		  new Vector2((3 * hmove) - positionHOffset, hpos1),
		  new Vector2((-3 * hmove) + positionHOffset , hpos2), 
		  new Vector2(-hmove + positionHOffset, hpos2),
		  new Vector2(hmove + positionHOffset, hpos2), 
		  new Vector2((3 * hmove) + positionHOffset, hpos2)
			
		};


		for (int i = 0; i < 8; i++)
		{
			CreateASlot(i);
		}
		
		// Only the first slot starts in the Add state; IncreaseElements opens the next blank slot
		// later.
		sequencesSlots[0].slotState = PictureSlot.SlotState.Add;

		UpdateSlotsNames();

	}

	void Update()
	{

		// Until the first element exists, any touch nudges the user toward slot 0.
		if(!atLeastOne && Input.touchCount>0)
		{
			sequencesSlots[0].StartCoroutine("BounceAnimation");
		}

		// Runs every frame so the edit button follows slot changes made elsewhere.
		CheckMinimumElements();

	}

	/// <summary>
	/// Creates a slot at the given index.
	/// </summary>
	/// <param name="slotIndex">Slot index.</param>
	private void CreateASlot(int slotIndex)
	{
		GameObject newSlot = Instantiate(pictureSlotPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		
		newSlot.transform.parent = transform;
		// Before the first element, slots start invisible and GrowUp scales them in, staggered by
		// 0.2 s per index, so slot 7 starts after 1.4 s.
		newSlot.transform.localScale = (!atLeastOne)? Vector3.zero : Vector3.one;

		newSlot.transform.position = slotsPositions[slotIndex];

		sequencesSlots[slotIndex] = newSlot.GetComponent<PictureSlot>();

		if(!atLeastOne)
		{
			sequencesSlots[slotIndex].StartCoroutine("GrowUp", slotIndex*0.2f);
		}
	}
	
	/// <summary>
	/// Increases the elements by looking for the first blank slot.
	/// </summary>
	private void IncreaseElements()
	{
		// Stops at the first Add or Blank slot, so at most one slot is in the Add state at a time.
		foreach (PictureSlot slot in sequencesSlots)
		{
			if(slot.slotState == PictureSlot.SlotState.Add)
			{	
				break;
			}
			else if(slot.slotState == PictureSlot.SlotState.Blank)
			{			
				slot.slotState = PictureSlot.SlotState.Add;
				break;
			}
		}
		if(!atLeastOne)
		{
			atLeastOne = true;

			ImagesScrollviewCtrl.instance.EnableToggles();
			ImagesScrollviewCtrl.instance.imagesBarToggles[0].SwitchToggle(true);
		}

		CheckMinimumElements();

	}
	
	/// <summary>
	/// Inserts the picture.
	/// </summary>
	/// <param name="selectedPicture">Selected picture.</param>
	public void InsertPicture(object selectedPicture)
	{
		// Only the first slot whose toggle is on receives the picture; the loop breaks after it.
		for (int i = 0; i < sequencesSlots.Length; i++)
		{
			UIToggle containToggle = sequencesSlots[i].GetComponentInChildren<UIToggle>();

			if(containToggle!=null && containToggle.value==true)
			{
				// A slot waiting for an image becomes a Picture slot once something is chosen for
				// it.
				if(sequencesSlots[i].slotState == PictureSlot.SlotState.Insert)
				{
					sequencesSlots[i].slotState = PictureSlot.SlotState.Picture;
				}
				if(sequencesSlots[i].slotState == PictureSlot.SlotState.Picture)
				{

					if(selectedPicture.GetType() == typeof(GalleryPicture))
					{
						GalleryPicture galleryPicture = selectedPicture as GalleryPicture; //GalleryPicture

						sequencesSlots[i].galleryPicture = galleryPicture;
						
						UITexture sprite = sequencesSlots[i].GetComponentInChildren<UITexture>();
						sprite.mainTexture = galleryPicture.picture_UITexture.mainTexture;
						sprite.alpha = 1;
						
						sequencesSlots[i].GetComponentInChildren<UIInput>().value = string.Empty;//shuold be empty
						
						// The slot takes the tag of the button that triggered this call, which
						// SaveSequenceXml later writes as the picture type.
						sequencesSlots[i].tag = UIButton.current.tag; //same as set toggle
						
					}
					else 
					{
						UIInput picText = sequencesSlots[i].GetComponentInChildren<UIInput> ();

						// For non-gallery input the slot's text field is focused so the user can
						// type a number.
						picText.isSelected = true;
					}

					//RE  ARROW
					if(i>0) //prev
					{
						// The arrow belongs to the left slot of a pair, so filling slot i may show
						// slot i-1's arrow when i-1 already holds a texture or number.
						PictureSlot previousSlot = sequencesSlots[i-1];
						
						if(previousSlot.slotState == PictureSlot.SlotState.Picture)
						{
							
							//prev 
							if(previousSlot.GetComponentInChildren<UITexture>().mainTexture!=null || 
							   !string.IsNullOrEmpty(previousSlot.number))
							{
								if(!previousSlot.IsArrowVisible())
								{
									previousSlot.StartCoroutine("ShowArrow");
								}
							}
						}
					}
					
					if(i<sequencesSlots.Length-1) //next
					{
						PictureSlot nextSlot = sequencesSlots[i+1];
						if(nextSlot.slotState == PictureSlot.SlotState.Picture)
						{
							if(nextSlot.GetComponentInChildren<UITexture>().mainTexture!=null || !string.IsNullOrEmpty(nextSlot.number))
							{
								// Slot i's own arrow shows only when the slot after it already
								// holds content.
								if(!sequencesSlots[i].IsArrowVisible())
								{
									sequencesSlots[i].StartCoroutine("ShowArrow");
								}
							}
							
						}
					}
					//END ARROW
				}

				sequencesSlots[i].BroadcastMessage("SetToggle", true, SendMessageOptions.DontRequireReceiver);

				break;

				//For now only one insert per pic
			}
		}
	}


	/// <summary>
	/// Shows the arrows inbetween images 
	/// </summary>
	public void ShowArrows()
	{
		for (int i = 0; i < sequencesSlots.Length; i++)
		{
			if(i>0) //prev
			{
				if(sequencesSlots[i].slotState == PictureSlot.SlotState.Picture)
				{
					PictureSlot previousSlot = sequencesSlots[i-1];
					
					if(previousSlot.slotState == PictureSlot.SlotState.Picture)
					{
						
						//prev 
						if(previousSlot.GetComponentInChildren<UITexture>().mainTexture!=null || 
						   !string.IsNullOrEmpty(previousSlot.number))
						{

							// Arrows are shown after a 0.25 s delay, giving the slots time to
							// settle after the move animation in RemovePicture.
							previousSlot.StartCoroutine("WaitAndShowArrow", 0.25f);


						}
					}
				}
			}
			
			if(i<sequencesSlots.Length-1) //next
			{
				PictureSlot nextSlot = sequencesSlots[i+1];
				if(nextSlot.slotState == PictureSlot.SlotState.Picture)
				{
					if(nextSlot.GetComponentInChildren<UITexture>().mainTexture!=null || 
					   !string.IsNullOrEmpty(nextSlot.number))
					{
						sequencesSlots[i].StartCoroutine("WaitAndShowArrow", 0.25f);
						
					}
					
				}
			}
		}
	}

	/// <summary>
	/// Removes the picture.
	/// </summary>
	/// <param name="slotToRemove">Slot to remove.</param>
	public void RemovePicture(PictureSlot slotToRemove)
	{

		// All toggles are cleared and arrows reset first, because slots shift and the selection is
		// rebuilt afterwards.
		BroadcastMessage("SetToggle", false, SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("ResetArrowSize", SendMessageOptions.DontRequireReceiver);

		
		slotToRemove.slotState = PictureSlot.SlotState.Blank;
		
		// slotToRemove must be in sequencesSlots; otherwise no index is found and newSlot stays
		// null.
		int deteleIndex = -1;
		PictureSlot newSlot = null;
		
		for (int i = 0; i < sequencesSlots.Length; i++)
		{
			// The slot is rebuilt in place, then every later slot shifts one index left and is
			// animated to its new position; e.g. removing index 2 moves slots 3–7 to 2–6, and the
			// fresh slot glides to position 7.
			if(deteleIndex == -1 && sequencesSlots[i].gameObject.GetInstanceID() == slotToRemove.gameObject.GetInstanceID())
			{
				deteleIndex = i;
				
				DestroyImmediate(slotToRemove.gameObject);
				
				CreateASlot(deteleIndex);
				
				newSlot = sequencesSlots[deteleIndex];
				
				newSlot.SetBehind();
				
				iTween.MoveTo(sequencesSlots[deteleIndex].gameObject, slotsPositions[slotsPositions.Length-1], 1f);
				
			}
			else if(deteleIndex>-1)
			{	
				sequencesSlots[i-1] = sequencesSlots[i];

				iTween.MoveTo(sequencesSlots[i].gameObject, slotsPositions[i-1], 1f);
				
			}
		}
		
		// Places the fresh slot above the others during the move; UpdateSlotsNames then resets
		// depths by index.
		newSlot.GetComponent<UIPanel>().depth = sequencesSlots.Length-1 + 10;
		
		sequencesSlots[sequencesSlots.Length-1] = newSlot;
		
		IncreaseElements();
		
		UpdateSlotsNames();

		bool inserted = false;

		//BACKWARDS
		for (int i = deteleIndex; i >=0; i--) 
		{
			if(sequencesSlots[i].slotState == PictureSlot.SlotState.Insert)
			{
				sequencesSlots[i].insert.GetComponent<UIToggle>().value = inserted = true; 
				break;
			}
			else if(sequencesSlots[i].slotState == PictureSlot.SlotState.Picture)
			{
				sequencesSlots[i].picture.GetComponent<UIToggle>().value = inserted = true; 
				break;
			}
		}

		if(!inserted)
		{
			for (int i = sequencesSlots.Length-1; i>deteleIndex; i--) 
			{
				if(sequencesSlots[i].slotState == PictureSlot.SlotState.Insert)
				{
					sequencesSlots[i].insert.GetComponent<UIToggle>().value = inserted = true; 
					break;
				}
				else if(sequencesSlots[i].slotState == PictureSlot.SlotState.Picture)
				{
					sequencesSlots[i].picture.GetComponent<UIToggle>().value = inserted = true; 
					break;
				}
			}
		}

		ShowArrows();

	}

	/// <summary>
	/// Checks the number of pictures or numbers
	/// </summary>
	private void CheckMinimumElements()
	{
		int sequenceposibleEntries = 0;
		
		foreach (PictureSlot s in sequencesSlots) 
		{
			if(s.slotState == PictureSlot.SlotState.Picture)
			{
				if(s.picTexture!=null || 
				   !string.IsNullOrEmpty(s.number))
				{
					sequenceposibleEntries++;
				}
			}
		}
		
		// For example, three filled slots against the minimum of four keep the button disabled.
		bool showButton = sequenceposibleEntries>=minimumSlots ? true: false;

		SequenceUIManager.instance.EnableEditButton(showButton);

	}

	/// <summary>
	/// Checks the missing images ( empty images missing to be filled).
	/// </summary>
	public void CheckMissingImages()
	{
		bool missingImages = false;
		
		foreach (PictureSlot s in sequencesSlots) 
		{
			// Any slot still in the Insert state counts as missing, which blocks the edit popup
			// and makes slots bounce instead.
			if(s.slotState == PictureSlot.SlotState.Insert)
			{
				missingImages = true;				
			}
		}
		
		if(missingImages)
		{
			BroadcastMessage("Bounce", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			MBPopupMgr.instance.ShowEdit();
		}
	}

	/// <summary>
	/// Updates the slots names to accomondate depth
	/// </summary>
	public void UpdateSlotsNames()
	{
		for (int i = 0; i < sequencesSlots.Length; i++)
		{
			sequencesSlots[i].name = "Picture_Slot_" + i;
			// Depth rises with index, from 10 for slot 0 to 17 for slot 7, so later slots draw
			// above earlier ones.
			sequencesSlots[i].GetComponent<UIPanel>().depth = i + 10;

			sequencesSlots[i].UpdateIndex(i);
		}
	}

	public void SaveSequence()
	{
		SaveSequenceXml();
	}

	/// <summary>
	/// Saves the sequence to an xml file
	/// </summary>
	private void SaveSequenceXml()
	{
		string sequenceXml = "<?xml version='1.0'?>\n<tile>\n";

		// Seconds since 1970; the value is used as the timestamp and also to
		// build the file name.
		TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
        // The same value fills the timestamp element and, on first save, the file name.
        int intTime = (int)t.TotalSeconds;

		//HEADER
		sequenceXml += "\t<tile_data>\n" +
			"\t\t<game>DorriBex</game>\n"+
			"\t\t<type>Content</type>\n"+
			"\t\t<label>" + ContainerRegistry.EncodeXml(sequenceTitle) + "</label>\n"+
			"\t\t<image_id>sequence</image_id>\n" +
				"\t\t<timestamp>" + intTime +
				"</timestamp>\n" +
				"\t\t<startscounter>1</startscounter>\n"+
				"\t\t<event>SequencePlayer</event>\n"+
				"\t</tile_data>\n";
		
		/*
		 *<picture type='picture'>002</picture>
      	 *<picture type='number'>33</picture>
		 */
		sequenceXml += "\t<game_data>\n\t\t<sequence>\n";
		//START ITEM
		
		foreach(PictureSlot slot in sequencesSlots)
		{
			if(slot.slotState == PictureSlot.SlotState.Picture)
			{
				// Number slots write their typed number; other slots write their texture name, so
				// a Picture slot without a texture fails here unless tagged "Numbers".
				string imageId =  slot.tag=="Numbers" ? slot.number : slot.picTexture.name.Trim();
				// The type attribute is the lowercased tag, e.g. tag "Numbers" with number 33
				// gives <picture type='numbers'>33</picture>.
				sequenceXml += "\t\t\t<picture type='" + slot.tag.ToLower() + "'>" + imageId +"</picture>\n";
			}	
		}
		
		sequenceXml += "\t\t</sequence>\n\t</game_data>\n</tile>";
		//END item
		
		if(sequenceXmlFilename==null)
		{
			// For example, a time of 123 seconds gives "MBS_0000123.xml".
			sequenceXmlFilename = "MBS_0000" + intTime +".xml";
		}

		string xmlPath = Registry.gamesXMLDir + sequenceXmlFilename;

		System.IO.File.WriteAllText(xmlPath, sequenceXml);
		
		// PlayCreatedGame reads this path, so SaveSequence must run before it.
		MBSequenceRegistry.sequenceToPlayXmlPath = xmlPath;
	}

	public void PlayCreatedGame()
	{
		SequenceUIManager.instance.HideOutButtonsOnClick();

		if(!loadingNext)
		{
			Registry.currGameXMLPath = MBSequenceRegistry.sequenceToPlayXmlPath;
			StartCoroutine(LoadLevel ("SequencePlayer"));

		}


	}

	public void RestartEditor()
	{
		SequenceUIManager.instance.HideOutButtonsOnClick();

		if(!loadingNext)
		{
			StartCoroutine(LoadLevel ("SequenceEditor"));

		}


	}

	private IEnumerator LoadLevel (string levelName )
	{
		loadingNext = true;

		AsyncOperation levelLoad;
		
		levelLoad = Application.LoadLevelAsync(levelName); 
		// Activation is held back, so progress stops at 0.9 until it is allowed again; the loop
		// waits for that point.
		levelLoad.allowSceneActivation = false;
		
		while(levelLoad.progress<0.9f)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// A short pause after loading before the new scene is activated.
		yield return new WaitForSeconds(0.65f);
		
		loadingNext = false;

		levelLoad.allowSceneActivation = true;
		levelLoad = null;
	}

	public void LoadMain()
	{
		// When the bridge reports the "sequences" mini game, leaving the editor closes the
		// application instead of opening the dashboard.
		if (MKBridge.instance.miniGame == "sequences") {
			Quit ();
		} else {
			Application.LoadLevel("ContainerDashboard");
		}
	}

	public void Quit()
	{
		Application.Quit();
	}

}
