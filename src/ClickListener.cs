/*
 * Turns the MouseDown and MouseUp messages sent to this object into Down, Up and Clicked events.
 * Up and Clicked fire only when the press began on this object and its touch is still being
 * tracked.
 */
using UnityEngine;
using System.Linq;
using System;

public class ClickListener : MonoBehaviour {

	public string identity;
	public int argument;
	private bool downState = false;

	/// <summary>
	/// Each event starts with an empty delegate, so it can be invoked without a null check.
	/// </summary>
	public event Action<ClickListener> OnElementClicked = delegate {};
	public event Action<ClickListener> OnElementDown = delegate {};
	public event Action<ClickListener> OnElementUp = delegate {};

	void Update(){

		// A pending press is dropped once no touch remains or the first touch ends or is
		// cancelled, so a later MouseUp raises nothing. While a "traininggarage" scene is paused,
		// the press is kept.
		if (!this.downState || (UnityEngine.Application.loadedLevelName.ToLower().Contains("traininggarage") && TrainingGarageRegistry.gameIsPaused))
			return;
	
		if(Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
			this.downState = false;
	}

	void MouseDown(){
		this.OnElementDown(this);
		this.downState = true;
	}

	void MouseUp(){
		if(!this.downState)
			return;

		this.downState = false;
		this.OnElementUp(this);
		this.OnElementClicked(this);
	}

}
