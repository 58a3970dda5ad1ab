/*
 * Forwards a completed tap to its parent's Select method. A release is ignored if its press was
 * not on this element or if all touches ended first.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class RadioElement : MonoBehaviour {

	private bool downState = false;

	void Update(){
		if(Input.touches.Length == 0)
			this.downState = false;
	}

	void MouseDown(){
		this.downState = true;
	}

	void MouseUp(){
		if(!this.downState)
			return;

		this.downState = false;
		this.transform.parent.SendMessage("Select", this);
	}

}
