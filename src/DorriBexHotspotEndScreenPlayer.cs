/*
 * Shows the result screen after a game is played. Setup reads the game file, keeps its label,
 * writes the error count into the summary and starts Initialize. Initialize slides the summary in
 * and lifts each visible button by 4 units relative to where it sits, then subscribes
 * HandleClicks. A click can replay the game, open the editor, or delete a file and return to the
 * dashboard. Each of these goes through LoadNext, which moves the buttons back down and activates
 * the scene once it has loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;


public class DorriBexHotspotEndScreenPlayer : MonoBehaviour {
	
	public ClickListener[] buttons;
	public TextMesh txtSummary;
	
	private AsyncOperation load;
	
	private string loadedGame;
		
	private string _title = string.Empty;
	private int _errors;
	
	public void Setup(string loadedGame, int errors) {
		this.loadedGame = loadedGame;
		
		// Reads the whole file synchronously, so a missing path throws out of Setup.
		string gameXML = File.ReadAllText(loadedGame);
		
		// The pattern is greedy, so if there are several label elements it captures everything
		// from the first opening tag to the last closing tag.
		_title = Regex.Match(gameXML, @"\<label\>([\w\W]+)\<\/label\>").Groups[1].Value;
		_errors = errors;

		// The $$NUMBER$$ placeholder in the localized template becomes the error count.
		string sumLocalized = LocalizationService.GetString("hsPlayGameCompleted", false).Replace("$$NUMBER$$", _errors.ToString());
		
		foreach(TextMesh t in txtSummary.GetComponentsInChildren<TextMesh>()) {
			// Unlike a child search, GetComponent here expects the WrapTextMesh on the same object
			// as each TextMesh.
			t.GetComponent<WrapTextMesh>().UpdateText(sumLocalized);
		}
		
		StartCoroutine(Initialize());
	}
	
	private IEnumerator Initialize() {
	
		iTween.MoveTo(txtSummary.gameObject, iTween.Hash("time", 0.5f, "x", 0f, "easetype", iTween.EaseType.easeOutSine));
		
		yield return new WaitForSeconds(0.15f);

		for(int i = 0; i < buttons.Length; i++) {
			
			if(buttons[i].tag == "ShareButton") {
				buttons[i].gameObject.SetActive(false);
				buttons[i] = null;
			}
			
			if(buttons[i] != null) {
				// MoveBy is relative, so the slide-in and the -4 slide-out in LoadNext cancel out
				// and the buttons end where they started.
				iTween.MoveBy(buttons[i].gameObject, iTween.Hash("time", 0.5f, "delay", i * 0.15f, "y", 4f, "easetype", iTween.EaseType.easeOutSine));
			}
		}	
		
		// Clicks are wired only after all staggered animations can finish, for example 0.5 * 4 +
		// 0.15 = 2.15 s with four buttons.
		yield return new WaitForSeconds(buttons.Length * 0.5f + 0.15f);
		
		for(int i = 0; i < buttons.Length; i++) {
			
			if(buttons[i] != null) {
				buttons[i].OnElementClicked += HandleClicks;
			}
		}	
	}
	
	private void HandleClicks(ClickListener button) {
	
		if (Application.isLoadingLevel)
        	return;
		
		switch(button.identity.ToLower()) {
			case "play":
				Registry.currGameXMLPath = loadedGame;
				StartCoroutine(LoadNext("DorriBexHotspotPlayer"));
				break;
			case "new":
				StartCoroutine(LoadNext("DorriBexHotspotEditor"));
				break;
			case "share":
				
				break;
			case "delete":
				// Any exception from the delete is swallowed, so navigation to the dashboard goes
				// ahead even if the file could not be removed.
				try {
				File.Delete(DorriBexHotspotPlayerControls.lastLoadedPath);
				} catch { }
				StartCoroutine(LoadNext("ContainerDashboard"));
				break;
		}
	}
	
	private IEnumerator LoadNext(string levelName) {
		
		// Activation waits on both the exit animation and load progress reaching 0.9.
		load = Application.LoadLevelAsync(levelName);
		load.priority = 1;
		load.allowSceneActivation = false;
		
		iTween.MoveTo(txtSummary.gameObject, iTween.Hash("time", 0.5f, "x", 10f, "easetype", iTween.EaseType.easeInSine));
		yield return new WaitForSeconds(0.15f);

		for(int i = 0; i < buttons.Length; i++) {
			if(buttons[i] != null) {
				iTween.MoveBy(buttons[i].gameObject, iTween.Hash("time", 0.5f, "delay", i * 0.15f, "y", -4f, "easetype", iTween.EaseType.easeInSine));
			}
		}	
		
		yield return new WaitForSeconds(buttons.Length * 0.5f + 0.15f);

		while(load.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}
		
		load.allowSceneActivation = true;
	}
}
