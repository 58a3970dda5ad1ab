/*
 * Plays a saved flashcard tile. It loads the XML named by Registry.currGameXMLPath and places one
 * image card per card node in a grid picked by the card count. An intro follows in which the
 * player taps the cards; once the taps reach the card count, StartTipMode flips the cards back,
 * fades the screen and builds a shuffled stack of description cards. Each later tap goes through
 * CheckCardValidity: a match removes the top description card, a miss raises the wrong-attempt
 * count in FlashcardsRegistry, and emptying the stack starts the victory sequence. gameReady,
 * introTipsMode and removingCard decide whether a tap counts at all.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

public class FlashcardsPlayerCtrl : MonoBehaviour 
{
	#region VARIABLES
		public static FlashcardsPlayerCtrl instance;

		/// <summary>
		/// Static, so it outlives this scene; set true when the last description card is removed
		/// and not reset in this class.
		/// </summary>
		public static bool victory = false;
	
		public string fcTitle;

		public UILabel fcTitleLabel;
		public UILabel fcTipLabel;
		public UILabel attempsLabel;

		public GameObject flashcardPrefab;
		public List<FlashcardCard> cardsList;

		public GameObject[] grids;

		public GameObject descriptionCardsArea;

		public TweenAlpha whiteFadeTA;

		public TweenPosition blueArrowTA;

		public ParticleSystem coriandoli;

		public UILabel dCardsCounterLbl;

		FlashcardCard _currDescriptionCard;

		List<FlashcardCard> dCardsList;

		int dCardsN;

		string fcXmlToPlay;

		bool introTipsMode = true;

		bool loadingNext;

		/// <summary>
		/// This class only ever sets it to false; it is public.
		/// </summary>
		public bool gameReady;

		/// <summary>
		/// Set on each removal, it blocks every later tap in CheckCardValidity; this class never
		/// clears it.
		/// </summary>
		public bool removingCard;

		/// <summary>
		/// Counts taps during the intro, not distinct cards.
		/// </summary>
		int chosenCardsN;
	#endregion

	#region UNITY_METHODS
		void Awake()
		{
			instance = this;
			fcXmlToPlay = Registry.currGameXMLPath;
			LoadFlashcardsDataFromXml();

			FlashcardsRegistry.wrongAttemps = 0;
		}

		void Update()
		{
			// Shows matched cards over the total: with 8 description cards and 3 left, "5/8".
			if( dCardsN != 0 ) dCardsCounterLbl.text = (dCardsN - dCardsList.Count) + "/" + dCardsN;
			dCardsCounterLbl.gameObject.SetActive( dCardsCounterLbl.text.Contains("n") ? false : true );
		}
		
		void OnDestroy()
		{
			instance = null;
		}
	#endregion

	#region METHODS
		
		IEnumerator LoadCustomPhoto(string picName, FlashcardCard fcard)
        {
			if (System.IO.Directory.Exists(Registry.cameraRollPath))
			{
				string picPath = Registry.cameraRollPath + picName;

				WWW fileAccess = new WWW ("file://" + picPath);

				yield return fileAccess;

				if (string.IsNullOrEmpty(fileAccess.error) && fileAccess.isDone && fileAccess.texture != null)
				{
					fcard.SetImage( fileAccess.texture );
				}

				else
				{
					KeychainWrapper.Log(fileAccess.error);

					LoadMain();
				}
			}
		}

		void LoadFlashcardsDataFromXml()
		{
			// Does nothing when the file is missing, so no cards are created and tip mode never
			// starts.
			if (System.IO.File.Exists(fcXmlToPlay))
			{
			string fileText = System.IO.File.ReadAllText(fcXmlToPlay);

			XmlDocument mkXmlDoc = new XmlDocument();
			mkXmlDoc.LoadXml( fileText );

			// A tile whose event contains "_default" stores localization keys in place of text.
			// The key is MBF_DEF_ plus the text with spaces turned to hyphens, so a label "Farm
			// Animals" is looked up as MBF_DEF_Farm-Animals.
			bool isDefault = mkXmlDoc.SelectSingleNode("/tile/tile_data/event").InnerText.ToLower().Contains("_default");
			string locTagPrefix = "MBF_DEF_";

			string xmlDefTitle = mkXmlDoc.SelectSingleNode("/tile/tile_data/label").InnerText;
			if (isDefault) { xmlDefTitle = LocalizationService.GetString(locTagPrefix + xmlDefTitle.Replace(" ", "-"), false); }

			fcTitle = ( fcTitleLabel.text = ContainerRegistry.DecodeXml(xmlDefTitle) );

			XmlNodeList cardsXmlNodes = mkXmlDoc.SelectSingleNode("/tile/game_data/flashcards").ChildNodes;

			int i = 0;
			
			foreach( XmlNode cNode in cardsXmlNodes )
			{
				GameObject flashcardCardGO = Instantiate( flashcardPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
				// The grid is chosen by the total card count. The card goes into the first child
				// slot of that grid that is still empty, and stays unparented if none is.
				Transform goGrid = GetGrid( cardsXmlNodes.Count );

				foreach( Transform slot in goGrid )
				{
					if( slot.childCount == 0 )
					{
						flashcardCardGO.transform.parent = slot;
						break;
					}
				}

				goGrid.gameObject.SetActive( true );


				flashcardCardGO.transform.localScale = Vector3.zero;
                flashcardCardGO.transform.localPosition = Vector3.zero;

                FlashcardCard fcCard = flashcardCardGO.GetComponent<FlashcardCard>();

                // The type attribute names the gallery sub-folder under Resources; the value
                // customphotos sends the image to the camera-roll loader instead.
                string fcType = cNode.Attributes["type"].Value;

                try
                {
                	XmlNodeList cardNodes = cNode.ChildNodes;

                	foreach( XmlNode fNode in cardNodes )
                	{
              			switch( fNode.Name.ToLower() ) 
              			{
              				case "imagename":

								Texture fcTex = null;

								string imageName = ContainerRegistry.DecodeXml(fNode.InnerText.Trim());
							
								if( cNode.Attributes["type"].Value.ToLower() == "customphotos" )
								{
									// This path loads asynchronously, so the texture arrives after
									// the card has been added and has started growing.
									StartCoroutine( LoadCustomPhoto(imageName, fcCard) );
								}

								else if (imageName.ToLower().Contains("$$$")) {
									fcCard.SetImageText(imageName.Replace("$$$", string.Empty));
								}
								
								else
								{
									string imgPath = "images/gallery/" + fcType + "/" + imageName;

	              					fcTex = Resources.Load( imgPath ) as Texture;

									fcCard.SetImage( fcTex );
								}

              					break;

              					case "description":
									// Default tiles look up the description as a key, the same way
									// as the title; other descriptions are trimmed and used as
									// stored.
									string descrString = isDefault ? LocalizationService.GetString(locTagPrefix + fNode.InnerText.Replace(" ", "-"), false) : fNode.InnerText.Trim();
              						fcCard.SetDescription( ContainerRegistry.DecodeXml(descrString) );
              					break;

              					default:
              					break;
              				}
                		}
                	}

                	catch ( UnityException )
                    {
                            // A UnityException while reading a card skips it. The object already
                            // created stays in the grid but is not added to cardsList, grown or
                            // counted.
                            continue;
                    }

                fcCard.ChangeState( FlashcardCard.FlashcardState.Image );
                cardsList.Add( fcCard );

                fcCard.StartCoroutine( fcCard.GrowUp( 0.5f ) );

                i++;
			}
			
			StartCoroutine( StartTipMode() );
			}
		}

		/// <summary>
		/// Polls once per frame until the intro taps reach the card count. ResetCards then runs
		/// alongside WhiteFade, the description stack is built once the fade ends, and the arrow
		/// shows 2 s after that.
		/// </summary>
		IEnumerator StartTipMode()
		{
			fcTipLabel.text = LocalizationService.GetString("MBFTutorialTip", false);

			while( true )
			{
				if( chosenCardsN >= cardsList.Count ) break;

				yield return new WaitForEndOfFrame();
			}

			introTipsMode = false;
			gameReady = false;

			StartCoroutine( ResetCards() );

			yield return StartCoroutine( WhiteFade() );

			SetDescriptionCardList();

			yield return new WaitForSeconds(2f);
			blueArrowTA.gameObject.SetActive( true );
		}

		/// <summary>
		/// Flips all cards back after 2 s and hides the tip; 2 s later it sets the intro tip and
		/// shakes it.
		/// </summary>
		IEnumerator ResetCards()
		{
			yield return new WaitForSeconds(2f);

			foreach( FlashcardCard card in cardsList ) card.FlipCardTip();

			fcTipLabel.enabled = false;
			yield return new WaitForSeconds(2f);

			fcTipLabel.text = LocalizationService.GetString("MBFIntroTip", false);
			fcTipLabel.GetComponent<MBTipMessage>().ShakeTipMessage();
		}


		/// <summary>
		/// Builds one description card per image card, copying its description and tag but no
		/// image.
		/// </summary>
		void SetDescriptionCardList()
		{
			dCardsList = new List<FlashcardCard>();

			for( int i = 0; i < cardsList.Count; i++ )
			{
				GameObject descriptionCard = Instantiate( flashcardPrefab, Vector3.zero, Quaternion.identity ) as GameObject;

                FlashcardCard fcCard = descriptionCard.GetComponent<FlashcardCard>();

                fcCard.Set( null, cardsList[i].cardDescription, cardsList[i].tag );
				
				fcCard.ChangeState( FlashcardCard.FlashcardState.Description );

				dCardsList.Add( fcCard );
			}

			// The comparer returns a random -1, 0 or 1, which shuffles the order of the stack.
			dCardsList.Sort( delegate( FlashcardCard a, FlashcardCard b )
			{
				return Random.Range(-1, 2);
			});
			
			for( int i = 0; i < dCardsList.Count; i++ )
			{
				dCardsList[i].transform.parent = descriptionCardsArea.transform;
		
				dCardsList[i].transform.localScale = Vector3.zero;
				dCardsList[i].transform.localPosition = Vector3.zero;

				// Later cards get higher depth; the last element becomes the current card.
				dCardsList[i].SetDepth( 100 + i );

				dCardsList[i].StartCoroutine( dCardsList[i].GrowUp( 2f ) );
			}

			_currDescriptionCard = dCardsList[ dCardsList.Count - 1 ];
			// The total stays fixed so the counter in Update can show progress as the list
			// shrinks.
			dCardsN = dCardsList.Count;
		}

		/// <summary>
		/// Grids are indexed by card count minus five: 5 cards use grids[0] and 7 use grids[2]. A
		/// count below 5 or beyond the array's range throws.
		/// </summary>
		public Transform GetGrid( int cardNumber ) { return grids[ cardNumber - 5 ].transform; }

		public void RemoveDescriptionCard()
		{
			_currDescriptionCard.StartCoroutine( _currDescriptionCard.RemoveAway( 1.0f ) );

			removingCard = true;

			dCardsList.Remove( _currDescriptionCard );

			// The next current card is the new last element, which has the highest depth.
			if( dCardsList.Count > 0 ) _currDescriptionCard = dCardsList[ dCardsList.Count - 1 ];

			else
            {
                victory = true;
                
                StopCoroutine(StartVictoryAnimation());
                StartCoroutine(StartVictoryAnimation());
            }
		}


		/// <summary>
		/// Taps count only during the intro or once gameReady is set, and never while removingCard
		/// is set.
		/// </summary>
		public void CheckCardValidity( FlashcardCard chosenCard )
		{
			if( gameReady || introTipsMode )
			{
				// Secures the game against quick tapping
				if( !removingCard )
				{
					// Lets the user tap all cards
					if( introTipsMode )
					{
						chosenCardsN++;
						chosenCard.FlipCardTip();
					}
					
					else if( _currDescriptionCard.descriptionLabel.text == chosenCard.descriptionLabel.text )
					{
						chosenCard.StartCoroutine( chosenCard.ShowPositiveFeedback() );
						// The matched card's picture or text is copied onto the description card
						// before it animates away.
						if( chosenCard.cardTex != null ) _currDescriptionCard.SetImage( chosenCard.cardTex );
                        if(chosenCard.cardText != null) _currDescriptionCard.SetImageText(chosenCard.cardText);
						RemoveDescriptionCard();
					}
					
					else
					{
						FlashcardsRegistry.wrongAttemps++;
						chosenCard.StartCoroutine( chosenCard.ShowNegativeFeedback() );
						_currDescriptionCard.StartCoroutine( _currDescriptionCard.ShowNegativeFeedback() );
					}
				}
			}
		}

		/// <summary>
		/// Hides the arrow and blocks taps. After 2.5 s it plays confetti and the win sound and
		/// shows the error count: 3 wrong taps put "3" in place of {N}, while none gives the
		/// no-error text. The final screen shows 3 s later.
		/// </summary>
		IEnumerator StartVictoryAnimation()
		{
			blueArrowTA.gameObject.SetActive( false );
			gameReady = false;
			yield return new WaitForSeconds(2.5f);
			coriandoli.Play();
			BucketSoundMgr.instance.PlayWin();

			int wrongAttemps = FlashcardsRegistry.wrongAttemps;
			if (wrongAttemps > 0) attempsLabel.text = LocalizationService.GetString("MBBErrorInfo", false).Replace("{N}", wrongAttemps.ToString());
			else attempsLabel.text = LocalizationService.GetString("MBBNoError", false);

			foreach( FlashcardCard card in cardsList ) card.StartCoroutine( card.Exult() );

			yield return new WaitForSeconds( 3f );

			ScreenMgr.instance.ShowPlayerFinalScreen();

			foreach( FlashcardCard card in cardsList ) card.isExulting = false;
		}

		public void RestartGame()
		{
			BucketUIManager.instance.HideOutButtonsOnClick();

			if( !loadingNext )
			{
                // Reloads the player scene with the same file.
                Registry.currGameXMLPath = fcXmlToPlay;
				StartCoroutine( "LoadFlashcards", "FlashcardsPlayer" );
			}
		}
		
		public void LoadEditor()
		{
			BucketUIManager.instance.HideOutButtonsOnClick();

			if( !loadingNext ) StartCoroutine( "LoadFlashcards", "FlashcardsEditor" );
		}
		
		/// <summary>
		/// Uses the same wait as the editor's scene load: progress holds at 0.9 while activation is
		/// off, then 0.65 s passes before the switch.
		/// </summary>
		IEnumerator LoadFlashcards( string levelName )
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
		
		public void LoadMain()
		{
			Application.LoadLevel("ContainerDashboard");
		}

		public void Quit()
		{
			Application.Quit();
		}

		/// <summary>
		/// Holds the fade forward for twice its duration, then reverses it. With a 0.5 s tween, the
		/// coroutine lasts 1 + 1 + 0.51 = 2.51 s.
		/// </summary>
		IEnumerator WhiteFade()
		{
			yield return new WaitForSeconds(1f);

			whiteFadeTA.PlayForward();

			yield return new WaitForSeconds( whiteFadeTA.duration*2 );
			
			whiteFadeTA.PlayReverse();

			yield return new WaitForSeconds( whiteFadeTA.duration + 0.01f );
		}
	#endregion
}
