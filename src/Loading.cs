/*
 * Loads a level asynchronously behind a progress bar. StartGame starts the LoadGame coroutine only
 * when no load is running. LoadGame flags the Dashboard, picks an icon and sprites, then holds
 * scene activation while the fill tracks progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Loading : MonoBehaviour {
    public GameObject scIcon, mbIcon, tgIcon;

    private string iconType;
    private GameObject loadIcon;
    private UISprite fill, back, overlay;
    private AsyncOperation load;
    private bool loading;

	void Awake () {
	    load = null;
	}

    void Update() {
    }

    public void StartGame(string levelName) {
        if (!loading) StartCoroutine("LoadGame", levelName);
    }

    IEnumerator LoadGame(string levelName) {
        // Needs an object tagged "Dashboard" with a Dashboard component in the scene.
        GameObject.FindGameObjectWithTag("Dashboard").GetComponent<Dashboard>().gameIsLoading = true;
        loading = true;
        // Must run before the loop, because the loop writes to the fill sprite it finds.
        SetupAnimation();

        load = Application.LoadLevelAsync(levelName);
        load.allowSceneActivation = false;

        // While activation is held back, Unity stops progress at 0.9, so the loop ends there, and
        // the bar never shows more than 0.9.
        while (load.progress < 0.9f) {
            fill.fillAmount = load.progress;
            yield return new WaitForEndOfFrame();
        }

        load.allowSceneActivation = true;
        load = null;
        loading = false;
    }

    void SetupAnimation() {
        // Only the storycreator and dorribex parent tags pick an icon; any other tag leaves
        // loadIcon unset.
        iconType = transform.parent.tag.ToLower();
        switch(iconType) { 
            case "storycreator":
                scIcon.SetActive(true);
                loadIcon = scIcon;
                break;
            case "dorribex":
                mbIcon.SetActive(true);
                loadIcon = mbIcon;
                break;
        }

				// Each child sprite is matched by object name and made fully opaque.
				foreach (UISprite obj in GetComponentsInChildren<UISprite>()) {
						switch (obj.transform.name) {
						case "Fill":
								fill = obj;
								break;
						case "Background":
								back = obj;
								break;
						case "Overlay":
								overlay = obj;
								break;
						}
						obj.alpha = 1;
				}

    }
}
