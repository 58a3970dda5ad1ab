/*
 * Shrinks the overlay almost to nothing so it stays hidden until the application is paused in a
 * matching scene with no victory or end screen active. At that point it freezes game time, shows
 * the overlay at full size and sets the shared paused flag. Resuming hides it again and restores
 * time and the flag.
 */
using System;
using System.Collections;
using UnityEngine;

public class PauseOverlay : MonoBehaviour {
	private void Start() {
		transform.localScale = Vector3.one * 0.00001f;
	}

	private void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			// Scene names are compared in lower case: any name containing "player" matches, and so
			// does one containing "traininggarage" but not "pick".
			if (Application.loadedLevelName.ToLower().Contains("player") || (Application.loadedLevelName.ToLower().Contains("traininggarage") && !Application.loadedLevelName.ToLower().Contains("pick"))) {
				if ((BucketPlayerCtrl.instance == null || !BucketPlayerCtrl.instance.victory) && !FlashcardsPlayerCtrl.victory && !SequencePlayerMgr.victory && UnityEngine.Object.FindObjectOfType<DorriBexHotspotEndScreenPlayer>() == null) {
					Time.timeScale = 0f;
					transform.localScale = Vector3.one;
					TrainingGarageRegistry.gameIsPaused = true;
				}
			}
		}
	}
	
	public void ResumeGameFromPause() {
		transform.localScale = Vector3.one * 0.00001f;
		StartCoroutine(WaitAndRestoreTimescale());
	}
	IEnumerator WaitAndRestoreTimescale() {
		// Time and the flag are restored only after the current frame ends, so that frame still
		// runs frozen.
		yield return new WaitForEndOfFrame();
		Time.timeScale = 1f;
		TrainingGarageRegistry.gameIsPaused = false;
	}
}
