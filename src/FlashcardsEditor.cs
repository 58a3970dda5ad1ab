/*
 * Lets the user build a flashcard game from a grid of card slots. It creates maxCards slots across
 * two rows, tracks which slot is selected, adds and removes cards, checks the set against
 * minCards, and writes the set cards to an XML tile file. The order of cardSlots decides slot
 * names, draw depth and which slot comes next, so adding, removing and UpdateCards all edit that
 * list in place. The saved path goes into FlashcardsRegistry and then into
 * Registry.currGameXMLPath, which the player scene reads. The removing and loadingNext flags stop
 * repeated taps from starting a second removal or scene load.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class FlashcardsEditor : MonoBehaviour 
{	
	#region VARIABLES
		public GameObject cardSlotPrefab;

		public List<FlashcardSlot> cardSlots;
	
	    public UIGrid gridRowOne;
    	public UIGrid gridRowTwo;

    	public UIButton saveBtn;

		FlashcardSlot _currentCard;
	
		string _flashcardsTitle = string.Empty;

		/// <summary>
		/// When the cached title is empty, the getter fills it through the setter from the
		/// chosen-title input, so the Arabic fix and the end-sequence label update also run on that
		/// first read. While the input is also empty, the lookup repeats on each read.
		/// </summary>
		public string flashcardsTitle 
		{
			get
			{
				if( string.IsNullOrEmpty(_flashcardsTitle) )
				{
					flashcardsTitle = BucketUIManager.instance.chosenTitle.value;
				}
				
				return _flashcardsTitle;
			}
			set
			{
				if (Registry.applicationLanguage == SystemLanguage.Arabic) _flashcardsTitle = ArabicSupport.ArabicFixer.Fix(value);
				else _flashcardsTitle = value;

				// The localized alert string carries a $$GAMETITLE$$ placeholder, which is swapped
				// for the stored title.
				BucketUIManager.instance.endSequenceNameLbl.text = LocalizationService.GetString("MBScreationNewTileAlert", false).Replace("$$GAMETITLE$$", _flashcardsTitle);
			}
		}

		/// <summary>
		/// The getter rebuilds its result on each read: the first slot whose toggle is on, else the
		/// first slot in Add state, else null. A slot passed to the setter is returned later only
		/// if it also passes one of these tests.
		/// </summary>
		public FlashcardSlot selectedCard
		{
			get
			{
				_currentCard = null;

				foreach( FlashcardSlot slot in cardSlots )
				{
					if( slot.cardToggle != null && slot.cardToggle.value )
					{
						_currentCard = slot;
						break;
					}
				}
				
				if( _currentCard == null )
				{
					foreach( FlashcardSlot slot in cardSlots )
					{
						if( slot.flashcardState == FlashcardSlot.FlashcardSlotState.Add )
						{
							_currentCard = slot;
							break;
						}
					}
				}

				return _currentCard;
			}

			set
			{
				_currentCard = value;

				// The value must not be null, because its IsDescription result is read here. The
				// button at index 4 of the images bar is turned off while the current card is a
				// description.
				UIButton numbersBtn = MBFImagesScrollviewCtrl.instance.imagesBarToggles[4].GetComponent<UIButton>();
				numbersBtn.isEnabled = !_currentCard.IsDescription();

				// Making all boxcolliders disabled
				foreach( FlashcardSlot slot in cardSlots )
				{
					slot.cardUII.GetComponent<BoxCollider>().enabled = false;
				}
			}
		}
	
	    public static FlashcardsEditor instance = null;

    	/// <summary>
    	/// minCards is the smallest number of cards CheckGameValidity accepts; maxCards is how many
    	/// slots SetFlashcardsRows creates.
    	/// </summary>
    	public int minCards = 5;
    	public int maxCards = 10;

    	/// <summary>
    	/// Null until the first save; after that, each save in this scene reuses the name and
    	/// overwrites the earlier file.
    	/// </summary>
    	string flashcardXmlFilename;

    	/// <summary>
    	/// Makes the toggle setup at the end of AddFlashcard run only on the first add.
    	/// </summary>
    	bool atLeastOne;

    	public bool removing;

    	public bool loadingNext;
	
    #endregion

	#region UNITY_METHODS
    	void Awake()
		{
			instance = this;
			DorriBexCameraModule.prefix = "PIC_MB_F_";
			DorriBexCameraModule.picWidth = 312;
			DorriBexCameraModule.picHeight = 234;
	
			gridRowOne.repositionNow = true;
			gridRowTwo.repositionNow = true;
	
			SetFlashcardsRows();
		}
	
		void OnDestroy()
		{
			instance = null;
		}
	#endregion

	#region METHODS		
    	/// <summary>
    	/// Slots with an index below maxCards/2 go to row one and the rest to row two: with 10
    	/// slots that is 0–4 and 5–9; with 9, integer division gives 4 and 5. Only slot 0 starts in
    	/// Add state.
    	/// </summary>
    	void SetFlashcardsRows()
    	{
    		for( int i = 0; i < maxCards; i++ )
    		{
				GameObject cardSlot = Instantiate( cardSlotPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
				cardSlot.name = i + "_Flashcard";

				if( i < maxCards/2 ) cardSlot.transform.parent = gridRowOne.transform;
				else cardSlot.transform.parent = gridRowTwo.transform;

                // Each slot starts at zero scale. GrowUp gets 0.25 × (index + 1), so 0.25 for the
                // first slot up to 2.5 for the tenth.
                cardSlot.transform.localScale = Vector3.zero;
                cardSlot.transform.localPosition = Vector3.zero;

                FlashcardSlot fcSlot = cardSlot.GetComponent<FlashcardSlot>();
                cardSlots.Add( fcSlot );
    			if( i == 0 ) fcSlot.ChangeState( FlashcardSlot.FlashcardSlotState.Add );

    			fcSlot.StartCoroutine( "GrowUp", 0.25f*(i + 1) );

    			// Depth is 100 + index; UpdateCards reapplies the same rule after the list is
    			// reordered.
    			fcSlot.SetDepth( 100 + i );
    		}

			gridRowOne.Reposition();
			gridRowTwo.Reposition();
    	}

    	/// <summary>
    	/// Walks the slots in list order. Every visited toggle is cleared, with optionCanBeNone
    	/// raised first so a toggle may go to off. The Add slot becomes an Image slot and the
    	/// current one, and the next Blank slot becomes the new Add slot, which ends the walk. When
    	/// no Blank slot remains, no Add slot is left.
    	/// </summary>
    	void AddFlashcard()
    	{
    		foreach( FlashcardSlot card in cardSlots )
    		{
    			card.cardToggle.optionCanBeNone = true;
    			card.cardToggle.value = false;

    			if( card.flashcardState == FlashcardSlot.FlashcardSlotState.Add )
    			{
    				card.ChangeState( FlashcardSlot.FlashcardSlotState.Image );
    				card.SetAsCurrent();
    			}

    			else if( card.flashcardState == FlashcardSlot.FlashcardSlotState.Blank )
    			{
    				card.ChangeState( FlashcardSlot.FlashcardSlotState.Add );
    				break;
    			}
    		}

    		// Slots after the break keep their toggles; this pass restores optionCanBeNone on all
    		// of them.
    		foreach( FlashcardSlot card in cardSlots )
    		{
    			card.cardToggle.optionCanBeNone = false;
    		}

    		if( !atLeastOne )
    		{
    			atLeastOne = true;
    			MBFImagesScrollviewCtrl.instance.EnableToggles();
    			MBFImagesScrollviewCtrl.instance.imagesBarToggles[0].SwitchToggle( true );
    		}
    	}


    	public void RemoveFlashcard( FlashcardSlot fcToRemove )
    	{
    		// Allows only one removal at a time; this method sets the flag and never clears it.
    		if( !removing )
    		{
    			removing = true;
    			fcToRemove.StartCoroutine( fcToRemove.DieAndReborn( cardSlots[cardSlots.Count - 1].transform.position ) );

    			float moveTime = 0.25f;

    			// This index belongs to selectedCard, found by instance ID in FindCurrCard, not to
    			// fcToRemove.
    			int currCardIndex = cardSlots.FindIndex( FindCurrCard );

    			// Each later slot slides, over 0.25 s, to the position of the slot before it.
    			// Example: removing B from [A, B, C, D] moves C to B's place and D to C's place,
    			// and the list becomes [A, C, D, B].
    			for( int i = currCardIndex + 1; i < cardSlots.Count; i++ )
    			{
    				if( i > 0 ) cardSlots[i].StartCoroutine( cardSlots[i].MoveLeft( moveTime, cardSlots[i-1].transform.position ) );
    			}

    			fcToRemove.Reset();

    			// Moving the entry to the end keeps the list count unchanged and leaves the reset
    			// slot last. UpdateCards then renames the slots and fixes the Add state, and the
    			// slot now at the freed index becomes current.
    			cardSlots.Add( cardSlots[currCardIndex] );
    			cardSlots.RemoveAt( currCardIndex );

    			UpdateCards();

    			cardSlots[currCardIndex].SetAsCurrent();
    		}
    	}

    	/// <summary>
    	/// Renames each slot to its new index and reapplies depth. The first Blank slot seen before
    	/// any Add slot, in list order, is switched to Add, and no slot after it.
    	/// </summary>
    	void UpdateCards()
    	{
    		bool addAlreadyPresent = false;

    		for( int i = 0; i < cardSlots.Count; i++ )
    		{
    			cardSlots[i].name = i + "_Flashcard";

    			if( cardSlots[i].flashcardState == FlashcardSlot.FlashcardSlotState.Add ) 
    			{
    				addAlreadyPresent = true;
    			}
    			
    			if( !addAlreadyPresent && cardSlots[i].flashcardState == FlashcardSlot.FlashcardSlotState.Blank )
    			{
    				cardSlots[i].ChangeState( FlashcardSlot.FlashcardSlotState.Add );
    				addAlreadyPresent = true;
    			}

    			cardSlots[i].SetDepth( 100 + i );
    		}
    	}

    	/// <summary>
    	/// Matches by instance ID against selectedCard; used as the predicate for FindIndex.
    	/// </summary>
    	bool FindCurrCard( FlashcardSlot fcSlotInList )
    	{
    		if( fcSlotInList.GetInstanceID() == selectedCard.GetInstanceID() ) return true;
    		return false;
    	}

    	/// <summary>
    	/// Counts the slots that are no longer plain slots and, among those, the ones that have
    	/// been set. The game passes only with at least minCards such cards, all of them set. With
    	/// minCards 5, six cards with five set (or four cards all set) show the rules popup; five
    	/// cards all set show the edit popup.
    	/// </summary>
    	public void CheckGameValidity()
    	{
    		int cardsCounter = 0;
    		int validCardsCounter = 0;

    		foreach( FlashcardSlot card in cardSlots )
    		{
    			if( !card.IsStillASlot() )
    			{
    				cardsCounter++;

    				if( card.HasBeenSet() ) validCardsCounter++;
    			}
    		}

    		if( cardsCounter >= minCards && cardsCounter == validCardsCounter ) MBFPopupMgr.instance.ShowEdit();
    		else MBFPopupMgr.instance.ShowEditorRules();
    	}

    	public void SaveFlashcards()
    	{
        	SaveFlashcardsXml();
    	}

    	void SaveFlashcardsXml()
		{
			// The XML is built by joining strings; the title, image names and descriptions go
			// through EncodeXml so their text cannot break the markup.
			string fcXmlContent = "<?xml version='1.0'?>\n" + "<tile>\n";

			// Saving tile data

			var span = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
			// Seconds since 1970, truncated to int; used for the tile timestamp
			// and the default file name.
			int timestamp = (int)span.TotalSeconds;
	
			fcXmlContent += 
			"\t<tile_data>" + "\n" +
			"\t\t" + "<game>DorriBex</game>" + "\n" +
			"\t\t" + "<type>Content</type>" + "\n" +
			"\t\t" + "<label>" + ContainerRegistry.EncodeXml(flashcardsTitle) + "</label>" + "\n" +
			"\t\t" + "<image_id>flashcards</image_id>\n" +
			"\t\t" + "<timestamp>" + timestamp + "</timestamp>\n" +
			"\t\t<startscounter>1</startscounter>\n" +
			"\t\t" + "<event>FlashcardsPlayer</event>" + "\n" +
			"\t</tile_data>" + "\n";

			// Saving game data

			fcXmlContent += "\t" + "<game_data>" + "\n" + "\t\t" +"<flashcards>" + "\n";

			foreach( FlashcardSlot card in cardSlots )
			{
				// Only set cards are written, in list order.
				if( card.HasBeenSet() )
				{
					// The card's tag, lower-cased, becomes the type attribute, which the player
					// uses as a gallery sub-folder or as the customphotos marker.
					fcXmlContent += "\t\t\t" + "<card type='" + card.tag.ToLower() + "'>" + "\n";

					string picName = string.Empty;

					// With no texture, the card's UI value is wrapped in $$$ markers; the player
					// strips these and shows the text in place of an image.
					if (card.cardUITex.mainTexture != null)
						picName = card.cardUITex.mainTexture.name;
					else
						picName = "$$$" + card.cardUII.value + "$$$";
	
					fcXmlContent += 

					"\t\t\t\t" + "<imagename>" + ContainerRegistry.EncodeXml(picName) + "</imagename>" + "\n" +
					"\t\t\t\t" + "<description>" + ContainerRegistry.EncodeXml(card.cardDescription) + "</description>" + "\n" +
					"\t\t\t" + "</card>" + "\n";
				}
			}

			fcXmlContent += "\t\t" + "</flashcards>" + "\n" + "\t" + "</game_data>" + "\n" + "</tile>";
	
			// Saving the file
			string flashcardPath = string.Empty;
			// A timestamp of 1500000000, for example, gives MBF_00001500000000.xml.
			if( flashcardXmlFilename == null ) flashcardXmlFilename = "MBF_0000" + timestamp + ".xml";

			flashcardPath = Registry.gamesXMLDir + flashcardXmlFilename;
	
			// WriteAllText replaces any file already at this path.
			System.IO.File.WriteAllText( flashcardPath, fcXmlContent );
			// PlayCreatedGame copies this path into Registry.currGameXMLPath for the player scene.
			FlashcardsRegistry.flashcardsToPlayXmlPath = flashcardPath;
		}
		
		public void HideInput()
		{
		}
		
		public void PlayCreatedGame()
		{
			BucketUIManager.instance.HideOutButtonsOnClick();

			if( !loadingNext )
			{
				Registry.currGameXMLPath = FlashcardsRegistry.flashcardsToPlayXmlPath;
				StartCoroutine( LoadLevel("FlashcardsPlayer") );
			}
		}

		public void RestartEditor()
		{
			BucketUIManager.instance.HideOutButtonsOnClick();

			if( !loadingNext ) StartCoroutine( LoadLevel("FlashcardsEditor") );
		}
		
		/// <summary>
		/// With allowSceneActivation off, Unity holds the load at progress 0.9 until activation is
		/// allowed. The loop waits for that point and then 0.65 s more before switching scenes.
		/// loadingNext stays true through the wait, so PlayCreatedGame and RestartEditor start no
		/// second load.
		/// </summary>
		IEnumerator LoadLevel( string levelName )
		{
			loadingNext = true;
			AsyncOperation levelLoad= Application.LoadLevelAsync( levelName );
			levelLoad.allowSceneActivation = false;
			while( levelLoad.progress < 0.9f ) //This is how asynchronous operations give progress updates
			{
				yield return new WaitForEndOfFrame();
			}
				
			yield return new WaitForSeconds(0.65f);
			loadingNext = false;
			levelLoad.allowSceneActivation = true;
			levelLoad = null;
		}

		public void BackToMain()
		{
			// Quits the application when the mini-game is "flashcards"; otherwise returns to the
			// dashboard scene.
			if (MKBridge.instance.miniGame == "flashcards") Quit();
			
			else Application.LoadLevel("ContainerDashboard");
		}

		public void Quit()
		{
			Application.Quit();
		}

	#endregion
}
