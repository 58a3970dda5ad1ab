/*
 * Switches tabs one at a time. TabSelected starts a coroutine that flips the grip visuals, plays
 * the old page's hide animation and then the new page's show animation. A flag drops any further
 * selection until both animations finish.
 */
using UnityEngine;
using System.Collections;
using System;

public class TabGroup : MonoBehaviour {

	public TabGrip[] grips;
	public bool initializeOnStart = false;

	private int currentGrip = -1;
	private bool tabSelectionInAct = false;

	void Start(){
		if(this.initializeOnStart)
			this.Initialize();
	}

	void Initialize(){
		if(this.grips.Length > 0)
			this.TabSelected(this.grips[0]);
	}

	void TabSelected(TabGrip tab){
		if(this.tabSelectionInAct)
			return;

		int grip = Array.IndexOf(this.grips, tab);
		if(grip < 0 || grip == this.currentGrip)
			return;

		// currentGrip starts at -1, so the first selection has no previous tab to pass.
		this.StartCoroutine(SwitchTabs((this.currentGrip > -1 && this.currentGrip < this.grips.Length ? this.grips[this.currentGrip] : null), tab, grip));
	}

	IEnumerator SwitchTabs(TabGrip current, TabGrip next, int nextIndex){
		this.tabSelectionInAct = true;

		if(current != null)
			current.SetSelected(false);

		next.SetSelected(true);

		// Yielding null just waits one frame when there is no page to animate.
		yield return (current != null && current.relatedPage != null ? this.StartCoroutine(current.relatedPage.PageAnimation(false)) : null);

		yield return (next.relatedPage != null ? this.StartCoroutine(next.relatedPage.PageAnimation(true)) : null);

		// The index is committed only after both animations, and until then the in-progress flag
		// blocks new selections.
		this.currentGrip = nextIndex;
		this.tabSelectionInAct = false;
	}

}
