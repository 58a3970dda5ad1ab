/*
 * Shows the end screen after a game is saved: Setup fills the summary text with the game title and
 * starts Initialize. Initialize slides the summary and buttons in, then subscribes HandleClicks. A
 * click starts LoadNext, which loads the chosen scene in the background and slides everything out.
 * The scene is activated only once both the exit animation and the load are done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DorriBexHotspotEndScreen : MonoBehaviour {

	public ClickListener[] buttons;
	public TextMesh txtSummary;
	
	private AsyncOperation load;
	
	private string saveFile;

	private string _title = string.Empty;
	
	public void Setup(string saveFile, string title) {
		
		this.saveFile = saveFile;
		
		// For Arabic, the title is run through ArabicFixer before it goes into the localized text.
		if(Registry.applicationLanguage == SystemLanguage.Arabic) {
			_title = ArabicSupport.ArabicFixer.Fix(title);
		} else {
			_title = title;
		}
		
		// The localized template holds a $$GAMETITLE$$ placeholder, which is replaced with the
		// title.
		string sumLocalized = LocalizationService.GetString("hsEditGameCreated", false).Replace("$$GAMETITLE$$", _title);
		 
		// Every TextMesh under txtSummary, itself included, gets the same text through its child
		// WrapTextMesh.
		foreach(TextMesh t in txtSummary.GetComponentsInChildren<TextMesh>()) {
			t.GetComponentInChildren<WrapTextMesh>().UpdateText(sumLocalized);
		}

		StartCoroutine(Initialize());
	}
	
	private IEnumerator Initialize() {
	
		iTween.MoveTo(txtSummary.gameObject, iTween.Hash("time", 0.5f, "x", 0f, "easetype", iTween.EaseType.easeOutSine));
		
		yield return new WaitForSeconds(0.15f);

		// Buttons tagged ShareButton are hidden and nulled, so later loops skip them. The others
		// drop in one after another, each starting 0.15 s after the one before.
		for(int i = 0; i < buttons.Length; i++) {
			
			if(buttons[i].tag == "ShareButton") {
				buttons[i].gameObject.SetActive(false);
				buttons[i] = null;
			}
			
			if(buttons[i] != null) {
				iTween.MoveTo(buttons[i].gameObject, iTween.Hash("time", 0.5f, "delay", i * 0.15f, "y", -0.6f, "easetype", iTween.EaseType.easeOutSine));
			}
		}	
		
		// With 3 buttons this waits 3 * 0.5 + 0.15 = 1.65 s. Clicks are only hooked up after the
		// slide-in.
		yield return new WaitForSeconds(buttons.Length * 0.5f + 0.15f);
		
		for(int i = 0; i < buttons.Length; i++) {
			
			if(buttons[i] != null) {
				buttons[i].OnElementClicked += HandleClicks;
			}
		}	
	}
	
	private void HandleClicks(ClickListener button) {
	
		// Blocks a second scene load while one is already running.
		if (Application.isLoadingLevel)
        	return;
		
		switch(button.identity.ToLower()) {
			case "play":
				Registry.currGameXMLPath = saveFile;
				StartCoroutine(LoadNext("DorriBexHotspotPlayer"));
				break;
			case "new":
				StartCoroutine(LoadNext("DorriBexHotspotEditor"));
				break;
			case "share":
				
				break;
		}
	}
	
	private IEnumerator LoadNext(string levelName) {
		
		load = Application.LoadLevelAsync(levelName);
		load.priority = 1;
		// Holding activation lets the exit animation play before the new scene replaces this one.
		load.allowSceneActivation = false;
		
		iTween.MoveTo(txtSummary.gameObject, iTween.Hash("time", 0.5f, "x", 10f, "easetype", iTween.EaseType.easeOutSine));
		yield return new WaitForSeconds(0.15f);

		for(int i = 0; i < buttons.Length; i++) {
			if(buttons[i] != null) {
				iTween.MoveTo(buttons[i].gameObject, iTween.Hash("time", 0.5f, "delay", i * 0.15f, "y", -5f, "easetype", iTween.EaseType.easeInSine));
			}
		}	
		
		yield return new WaitForSeconds(buttons.Length * 0.5f + 0.15f);

		// While activation is held back, Unity's load progress stops at 0.9, so reaching 0.9 means
		// the scene is ready to activate.
		while(load.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}
		
		load.allowSceneActivation = true;
	}
}
