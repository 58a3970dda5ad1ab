/*
 * A tab button that sends a completed tap upwards as TabSelected and switches its child sprites
 * between their on and off looks.
 */
using UnityEngine;

public class TabGrip : MonoBehaviour {

	public TabPage relatedPage;

	private bool downState = false;

	void Update(){
		if(Input.touches.Length == 0)
			this.downState = false;
	}

	public void SetSelected(bool selected){
		iTween.ShakeScale(this.gameObject, iTween.Hash("time", 0.25f, "amount", Vector3.one * 0.1f));
		foreach(SpriteRenderer sr in this.GetComponentsInChildren<SpriteRenderer>()){
			// Selecting shows the sprites without "_OFF" in their name and hides those with it;
			// deselecting does the reverse through the XOR.
			sr.enabled = (selected ^ (sr.name.IndexOf("_OFF") > -1));
		}
	}

	void MouseDown(){
		this.downState = true;
	}

	void MouseUp(){
		if(!this.downState)
			return;

		this.downState = false;
		this.SendMessageUpwards("TabSelected", this, SendMessageOptions.DontRequireReceiver);
	}

}
