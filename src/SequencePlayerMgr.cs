using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SequencePlayerMgr : MonoBehaviour {

	public string sequenceTitle;
	public UILabel sequenceTitleLabel;

	public GameObject cardHintPrefab;
	public GameObject cardSlotPrefab;
	public GameObject cardToPlacePrefab;

	public UIGrid cardsHintGrid;
	public UIGrid cardsSlotsGrid;
	public UIGrid cardsToPlaceGrid;

	public UIButton sequenceConfirmBtn;
	public UILabel attempsLabel;

	public UISprite longArrow;

	string sequenceXmlToPlay;

	public int nToAdd = 2;
	private int cellPadding = 150;

	public static bool victory = false;

	public object[] sequenceCards; //All the cards used for this instance of the game
	private object[] cardsToPlace; //Only the bacth of cards from the original sequence that will be used in the game
	public int hintN; //The number of cards that are shown in the hint portion of the screen

	List<PlayedPicture> cardsToSet;

	float arrowLenght;

	bool loadingNext = false;
	int nPicInLoading = 0;
		
	void Awake () {
		sequenceXmlToPlay = Registry.currGameXMLPath;

		GetSequenceData(); //Gets data from xml
	
		// For a length of 7, nToAdd is 3 and hintN is 4, so the hint part always has at least as
		// many cards as the part to place.
		nToAdd = sequenceCards.Length % 2 == 0 ? (sequenceCards.Length/2) : (sequenceCards.Length-1)/2;
		hintN = sequenceCards.Length - nToAdd;

		// Sized before the photo coroutines finish; filled later by ShuffleCardsToPlace from the
		// back of sequenceCards.
		cardsToPlace = new object[nToAdd];

		// Must come after GetSequenceData so the photo loads it starts have already raised
		// nPicInLoading before SetCards checks it.
		StartCoroutine(SetCards());
		MBSequenceRegistry.wrongAttemps = 0;
	}


	//----------------
	// Card Setup
	//----------------

	IEnumerator SetCards () {
		// Waits until every custom photo has been written into sequenceCards, otherwise the
		// shuffle would copy empty entries.
		while(nPicInLoading > 0){
			yield return new WaitForEndOfFrame();
		}

		ShuffleCardsToPlace(); //Shuffles cards to place at random

		PlaceCards();
	}

	IEnumerator LoadCustomPhoto(string picName, int i){
		// Counted whether or not the camera roll folder exists, so SetCards never places the
		// reserved slot empty; a missing folder goes to main as a failed load does.
		nPicInLoading++;
		if (Directory.Exists(Registry.cameraRollPath)) {
			string picPath = Registry.cameraRollPath + picName;
			WWW fileAccess = new WWW ("file://" + picPath);
			yield return fileAccess;
					
			// The texture is read once: each read of WWW.texture makes a new one.
			Texture2D cardTex = null;
			if (!(string.IsNullOrEmpty (fileAccess.error)) || !fileAccess.isDone || (cardTex = fileAccess.texture) == null) {
				//error loading pic (most likely it's been deleted), go to main
				KeychainWrapper.Log (fileAccess.error);
				fileAccess.Dispose ();
				// A failed load leaves nPicInLoading raised, so SetCards keeps waiting while the
				// main scene loads.
				LoadMain ();
				yield break;
			} else {
				//pic found: add it to registry
				fileAccess.Dispose ();
				cardTex.name = picName;
				// Written by index i, which was reserved before the coroutine started, so the
				// sequence order holds however loads finish.
				sequenceCards[i] = cardTex;
				nPicInLoading--;
			}
		} else {
			LoadMain ();
		}
	}


	//-------------------------
	// Get Sequence Data
	//-------------------------
	void GetSequenceData(){
		if (File.Exists(sequenceXmlToPlay)) 
		{		
			// Load the file
			string savedData = File.ReadAllText(sequenceXmlToPlay);
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(savedData);

			//Check if the sequence is one of the default sequence included in the app
			bool isGameDefault = xml.SelectSingleNode("/tile/tile_data/event").InnerText.ToLower().Contains("_default");
			string defPreloadKey = "MBS_DEF_";

			//Sets up the title of the game
			string title = xml.SelectSingleNode("/tile/tile_data/label").InnerText;
			if(isGameDefault) //If the sequence is one of the default sequence included in the app, uses the preload file according to its title
			{
				// Spaces become dashes to form the key, e.g. "My Title" looks up
				// "MBS_DEF_My-Title".
				title = LocalizationService.GetString(defPreloadKey + title.Replace(" ", "-"));
			}
			sequenceTitle = sequenceTitleLabel.text = ContainerRegistry.DecodeXml(title);

			//Extracts the data about the cards composing the sequence
			XmlNodeList cardNodes = xml.SelectSingleNode("/tile/game_data/sequence").ChildNodes;
			// A node with no "type" attribute leaves its slot null, and i is not advanced for it.
			sequenceCards = new object[cardNodes.Count]; //Initializes the array to be as long as the un-shuffled array of cards
			if(cardNodes.Count > 0)
			{
				int i = 0;
				foreach(XmlNode node in cardNodes)
				{
					try {
						foreach(XmlAttribute attr in node.Attributes){
							if(attr.Name == "type"){
								string value = attr.Value.ToLower();
								string content = node.InnerText.Trim();
								if(value == "customphotos") { //item is a picture from the custom folder
									StartCoroutine(LoadCustomPhoto(content, i));
									// The index is taken up now, before the photo arrives, so
									// later cards keep their positions.
									i++;
								} else if(value == "numbers") { //item is a number, it may be a preloaded sequence
									if(isGameDefault) {
										content = LocalizationService.GetString(defPreloadKey + content.Replace(" ", "-"));
										content = ContainerRegistry.DecodeXml(content);
									}
									// The empty-string concatenation keeps the entry a string even
									// when content is null.
									sequenceCards[i++] = string.Empty + content;
								}
								else { //item is a preloaded resource
									string resPath = "images/gallery/" + value + "/" + content;
									sequenceCards[i++] = Resources.Load(resPath) as Texture2D;
								}
							}
						}
					}  
					catch (UnityException){}
				}
			}
		}
	}
	
	//Takes the first part of the array: those cards will be shown as hints while playing.
	//Takes the second part of the array, shuffles the array.
	//Takes the cards that need to be placed correctly from this second part of the array
	void ShuffleCardsToPlace(){
		//Gets the cards
		for(int i = 0; i < cardsToPlace.Length; i++){
			// Cards to place are the last nToAdd entries; with 7 cards they are indexes 4, 5 and
			// 6.
			cardsToPlace[i] = sequenceCards[hintN + i];
		}

		//Shuffle cards
		Utils.RandomSortArray(ref cardsToPlace);
	}

	void PlaceCards () {
		//Creates cards
		SetupGrids();
		Transform arrowStartTransform = null;
		Transform arrowEndTransform = null;
		float innerDelay = 0.15f;

		for(int i = 0; i < sequenceCards.Length; i++)
		{
			//Create card to show the hint on how to place the cards
			if(i < hintN)
			{
				
				GameObject card = Instantiate(
					cardHintPrefab,
					Vector2.zero,
					Quaternion.identity) as GameObject;
				card.transform.parent = cardsHintGrid.transform;		
				card.transform.localScale = Vector3.zero;
				card.transform.localPosition = Vector3.zero;
				Destroy(card.GetComponentInChildren<UIDragDropItem>());

				if(sequenceCards[i] is Texture2D){ //Card is a picture
					card.GetComponent<PlayedPicture>().cardType = PlayedPicture.CardType.Picture;
					UITexture tex = card.GetComponentInChildren<UITexture>();
					tex.mainTexture = sequenceCards[i] as Texture2D;
					card.name = i + "-Card_Hint-" + tex.mainTexture.name;
				} else { //Card is a number
					card.GetComponent<PlayedPicture>().cardType = PlayedPicture.CardType.Number;
					UILabel label = card.GetComponentInChildren<UILabel>();
					label.text = sequenceCards[i].ToString();
					card.name = i + "-Card_Hint-" + "Number" + label.text;
				}

				//Adds a UIPanel so that all objects that have "AlwaysOnTop" check-box checked will be restricted to be just above this current panel
				card.gameObject.AddComponent<UIPanel>().depth = 20 + i;

				// Delays grow with the index, so cards appear left to right 0.15 s apart.
				card.BroadcastMessage("ShowUp", innerDelay * i, SendMessageOptions.DontRequireReceiver);
				// Arrow animations start only after all cards have appeared, one step past the
				// last card's delay.
				card.BroadcastMessage("ShowArrowAnim", innerDelay * (i + sequenceCards.Length + 1), SendMessageOptions.DontRequireReceiver);
				// With exactly 4 cards no long arrow is drawn, so its anchors are not needed.
				if(sequenceCards.Length != 4 && i == hintN - 1)
				{
					arrowStartTransform = card.GetComponentInChildren<UISprite>().transform;
				}
			}
			//Create the slot and the card to place in the slots
			else{
				GameObject slot = Instantiate(
					cardSlotPrefab,
					Vector2.zero,
					Quaternion.identity) as GameObject;
				slot.transform.parent = cardsSlotsGrid.transform;
				slot.transform.localScale = Vector3.zero;
				slot.transform.localPosition = Vector3.zero;
				slot.name = i + "-Card_Slot";
				//Adds a UIPanel so that all objects that have "AlwaysOnTop" check-box checked will be restricted to be just above this current panel
				slot.gameObject.AddComponent<UIPanel>().depth = 20 + i;
				cardsSlotsGrid.Reposition();
				slot.BroadcastMessage("ShowUp", innerDelay * i, SendMessageOptions.DontRequireReceiver);
				slot.BroadcastMessage("ShowArrowAnim", innerDelay * (i + sequenceCards.Length + 1), SendMessageOptions.DontRequireReceiver);
				// The first slot (index hintN) is where the long arrow ends.
				if(sequenceCards.Length != 4 && i == hintN)
				{
					arrowEndTransform = slot.GetComponentInChildren<UISprite>().transform;
				}

				//Create the card to place in the slot
				GameObject card = Instantiate(
					cardToPlacePrefab,
					Vector2.zero,
					Quaternion.identity) as GameObject;
				card.transform.parent = cardsToPlaceGrid.transform;		
				card.transform.localScale = Vector3.zero;
				card.transform.localPosition = Vector3.zero;
				// Slot i takes shuffled card i - hintN, so the placed cards and slots line up by
				// position.
				if(cardsToPlace[i - hintN] is Texture2D){ //Card is a picture
					card.GetComponent<PlayedPicture>().cardType = PlayedPicture.CardType.Picture;
					UITexture tex = card.GetComponentInChildren<UITexture>();
					tex.mainTexture = cardsToPlace[i - hintN] as Texture2D;
					card.name = i + "-Card_ToPlace-" + tex.mainTexture.name;
				} else { //Card is a number
					card.GetComponent<PlayedPicture>().cardType = PlayedPicture.CardType.Number;
					UILabel label = card.GetComponentInChildren<UILabel>();
					label.text = cardsToPlace[i - hintN].ToString();
					card.name = i + "-Card_Hint-" + "Number" + label.text;
				}
				//Adds a UIPanel so that all objects that have "AlwaysOnTop" check-box checked will be restricted to be just above this current panel
				card.gameObject.AddComponent<UIPanel>().depth = 20 + i;
				card.GetComponent<UIDragDropItem>().bottomContainer = cardsToPlaceGrid.gameObject;
				// Shuffle-in waits for twice the reveal span, then brings cards in 0.25 s apart.
				card.BroadcastMessage("ShuffleIn", innerDelay * 2 * sequenceCards.Length + 0.25f * (i - hintN + 1), SendMessageOptions.DontRequireReceiver);
			}
		}
	
		cardsToPlaceGrid.Reposition();
		cardsHintGrid.BroadcastMessage("SetArrows", arrowLenght, SendMessageOptions.DontRequireReceiver);
		cardsSlotsGrid.BroadcastMessage("SetArrows", arrowLenght, SendMessageOptions.DontRequireReceiver);

		if(sequenceCards.Length > 4){
			// Only runs above 4 cards; the anchors found above are null otherwise, and 4 cards are
			// excluded both places.
			StartCoroutine(AnimateLongArrow(arrowStartTransform, arrowEndTransform, innerDelay * (hintN - 1 + sequenceCards.Length + 1)));
		}
	}

	void SetupGrids(){
		cardsHintGrid.maxPerLine = sequenceCards.Length - nToAdd;
		cardsToPlaceGrid.maxPerLine = cardsSlotsGrid.maxPerLine = nToAdd;

		int slotW = 360;
		int min_h = 280;
		int min_w = slotW + 50;

		int scrW = Screen.width;

		// The hint area is three fifths of the screen width.
		int hintArea = Screen.width - Screen.width*2/5;
		int w_minus_pad = hintArea - slotW * nToAdd;
		// Negative when the slots are wider than the area, which narrows tmpComplexW before
		// clamping.
		int new_pad = w_minus_pad / nToAdd;
		int tmpComplexW = hintArea / nToAdd + new_pad;

		int tmpComplexH = 0;

		if(sequenceCards.Length < 5) {
			// 4 cards max in 4:3 landscape
			cardsHintGrid.cellWidth = cardsSlotsGrid.cellWidth = Mathf.Clamp(scrW/4, min_w, scrW);
			float anchor_off = cardsHintGrid.cellWidth;
			cardsHintGrid.GetComponent<UIAnchor>().pixelOffset = new Vector2(-anchor_off, 0);
			cardsSlotsGrid.GetComponent<UIAnchor>().pixelOffset = new Vector2(anchor_off, 0);
			tmpComplexH = Screen.height;
		}
		else {
			cardsHintGrid.cellWidth = cardsSlotsGrid.cellWidth = Mathf.Clamp(scrW/hintN, min_w, scrW);
			tmpComplexH = Screen.height/2;
		}

		// The arrow fills the gap between neighbouring cells, less 20 pixels of margin.
		arrowLenght = cardsHintGrid.cellWidth - slotW - 20;

		cardsToPlaceGrid.cellWidth = Mathf.Clamp(tmpComplexW, min_w, hintArea);

		cardsHintGrid.cellHeight = cardsSlotsGrid.cellHeight = Mathf.Clamp(tmpComplexH, min_h, Screen.height);
		int h1 = Screen.height / 2;
		cardsToPlaceGrid.cellHeight = Mathf.Clamp(h1, min_h, Screen.height);
	}

	void UpdateGrids(){
		cardsHintGrid.Reposition();
		cardsSlotsGrid.Reposition();
		cardsToPlaceGrid.Reposition();
	}


	//----------------------
	// Check sequence
	//----------------------
	public void CheckSequenceValidity(){
		bool sequenceCorrect = true;
		UITexture[] cardsOnSlots = cardsSlotsGrid.GetComponentsInChildren<UITexture>();
		for(int i = 0; i < cardsOnSlots.Length; i++){
			// The card component sits two levels above its texture.
			object cardContent = cardsOnSlots[i].transform.parent.parent.GetComponent<PlayedPicture>().cardContent;
			// Slot i is checked against the sequence position hintN + i, so slot order must follow
			// child order in the grid.
			if(cardContent.GetType() != sequenceCards[hintN + i].GetType()){
				sequenceCorrect = false;
				break;
			} else{
				if(cardContent is Texture2D){
					//check textures
					Texture2D cardTex = (Texture2D) cardContent;
					Texture2D toCompare = (Texture2D) sequenceCards[hintN + i];
					int cardID1 = cardTex.GetInstanceID();
					int cardID2 = toCompare.GetInstanceID();
					// A picture matches by same object or same name, so a reloaded copy of the
					// same photo still counts.
					if(cardID1 != cardID2 && cardTex.name != toCompare.name){
						sequenceCorrect = false;
						break;
					}
				} else{
					//check numbers
					string cardText = cardContent.ToString().ToLower();
					string toCompare = sequenceCards[hintN + i].ToString().ToLower();
					if(cardText != toCompare){
						sequenceCorrect = false;
						break;
					}
				}
			}
		}

		//If the result is correct...
		if(sequenceCorrect){
			victory = true;
			sequenceConfirmBtn.isEnabled = false;		
			StartCoroutine(StartVictoryAnimation());
		} else { //If the result is wrong, bring back all cards to their original places
			BucketSoundMgr.instance.PlayError();
			MBSequenceRegistry.wrongAttemps++;
			for(int i = 0; i < cardsOnSlots.Length; i++){
				cardsOnSlots[i].SendMessageUpwards("BackToBottom", cardsToPlaceGrid.transform, SendMessageOptions.DontRequireReceiver);
			}
			BoxCollider[] slots = cardsSlotsGrid.GetComponentsInChildren<BoxCollider>();
			foreach(BoxCollider b in slots){
				// Slot colliders are enabled again so the returned cards can be dropped in once
				// more.
				b.enabled = true;
			}
			CheckPlacedCardsNumber();
		}
	}


	//If enough cards have been placed, confirm button shows up
	void CheckPlacedCardsNumber(){
		UITexture[] cardsOnSlots = cardsSlotsGrid.GetComponentsInChildren<UITexture>();
		// The button is enabled only when every slot holds a card.
		sequenceConfirmBtn.isEnabled = cardsOnSlots.Length == nToAdd ? true : false;
	}

	IEnumerator AnimateLongArrow(Transform trAnchor, Transform blAnchor, float delay){
		yield return new WaitForSeconds(delay);

		int longArrowHorizontalInset = 145;

		float x = 0f;
		// Starting at the inset width keeps the arrow from collapsing before the anchors take
		// over.
		longArrow.width = longArrowHorizontalInset;
		Vector3 pos = new Vector3(x, longArrow.transform.localPosition.y, 0);
		longArrow.transform.localPosition = pos;
		UIRect.AnchorPoint a1 = new UIRect.AnchorPoint();
		a1.target = trAnchor;
		a1.SetToNearest(1f, 1f, 0f);
		a1.absolute = longArrowHorizontalInset;
		longArrow.rightAnchor = a1;
		UIRect.AnchorPoint a2 = new UIRect.AnchorPoint();
		a2.target = blAnchor;
		a2.SetToNearest(0f, 1f, 1f);
		a2.absolute = -longArrowHorizontalInset;
		longArrow.leftAnchor = a2;
		longArrow.ResetAnchors();

		float speed = 2f;
		// Both fill and alpha go from their start to 1 in about half a second at speed 2.
		while(longArrow.fillAmount < 1 || longArrow.alpha < 1){
			yield return new WaitForEndOfFrame();
			longArrow.fillAmount += Time.deltaTime * speed;
			longArrow.alpha += Time.deltaTime * speed;
		}
		longArrow.ResetAnchors();
	}


	IEnumerator StartVictoryAnimation(){
		//Victory animation
		GetComponentInChildren<ParticleSystem>().Play();
		BucketSoundMgr.instance.PlayWin();
		cardsHintGrid.BroadcastMessage("Exult", SendMessageOptions.DontRequireReceiver);
		cardsSlotsGrid.BroadcastMessage("Exult", SendMessageOptions.DontRequireReceiver);

		//Attemps report
		int attemps = MBSequenceRegistry.wrongAttemps;
		if(attemps > 0){
			attempsLabel.text = LocalizationService.GetString("MBSErrorInfo").Replace("{N}", attemps.ToString());
		} else {
			attempsLabel.text = LocalizationService.GetString("MBSNoError");
		}

		// Keeps the celebration and attempt count on screen before the final screen.
		yield return new WaitForSeconds(3);

		//To win screen
		ScreenMgr.instance.ShowPlayerFinalScreen();
	}


	//--------------
	// Scenes
	//--------------
	public void RestartGame() {
		SequenceUIManager.instance.HideOutButtonsOnClick();
		
		if (!loadingNext) {
			Registry.currGameXMLPath = sequenceXmlToPlay;
			// The path is set again so the reloaded scene plays the same file.
			StartCoroutine ("LoadSequence", "SequencePlayer");
		}
	}

	public void LoadEditor(){
		SequenceUIManager.instance.HideOutButtonsOnClick();

		if (!loadingNext) {
			StartCoroutine ("LoadSequence", "SequenceEditor");
		}
	}

	IEnumerator LoadSequence(string levelName) {
		loadingNext = true;		
		
		AsyncOperation levelLoad = Application.LoadLevelAsync (levelName);
		// Scene activation is held back so the button hide animation can end before the switch.
		levelLoad.allowSceneActivation = false;
		
		// Unity stops load progress at 0.9 while activation is held back.
		while (levelLoad.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(0.65f);
		// Cleared before activation so the buttons accept input again if the scene stays.
		loadingNext = false;
		levelLoad.allowSceneActivation = true;
		levelLoad = null;
	}

	public void LoadMain() {
		Application.LoadLevel ("ContainerDashboard");
	}

	public void Quit() {
		Application.Quit ();
	}
}
