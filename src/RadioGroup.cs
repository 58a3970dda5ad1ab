/*
 * Keeps one selected element among the RadioElements and enlarges it to 1.2 times its starting
 * scale. Each change raises OnSelectionChanged with the new index. Elements reach
 * Select(RadioElement) through SendMessage, and Select(int) and SelectImmediate(int) reach the
 * same logic by index.
 */
using UnityEngine;
using System;

public class RadioGroup : MonoBehaviour {

	public RadioElement[] elements;
	public event Action<int> OnSelectionChanged = delegate {};

	private int _selection = 0;
	public int selection { get{ return this._selection; } }

	private Vector3[] initialScales = new Vector3[0];

	/// <summary>
	/// With no elements assigned, the group collects its child RadioElements. Scales are recorded
	/// before element 0 is enlarged, so that element matches the initial _selection of 0.
	/// </summary>
	void Awake(){
		if(this.elements.Length == 0)
			this.elements = this.GetComponentsInChildren<RadioElement>();

		this.initialScales = new Vector3[this.elements.Length];
		for(int i = 0; i < this.elements.Length; i++){
			this.initialScales[i] = this.elements[i].transform.localScale;
		}

		if(this.elements.Length > 0)
			this.elements[0].transform.localScale = this.initialScales[0] * 1.2f;
	}

	void Select(RadioElement element){
		Select(element, false);
	}

	void Select(RadioElement element, bool immediate){
		int curr = this._selection;
		this._selection = System.Array.IndexOf(this.elements, element);

		// Choosing the already selected element only shakes it: no event fires and no scales
		// change.
		if(curr == this.selection){
			iTween.ShakeScale(element.gameObject, iTween.Hash("time", 0.5f, "x", 0.1f, "y", -0.075f));
			return;
		}
		
		this.OnSelectionChanged(this._selection);

		// Immediate mode sets the scales directly. Otherwise both elements tween over 0.5 s with
		// an elastic ease, and the old element returns to its recorded scale.
		if(immediate){
			elements[curr].transform.localScale = initialScales[curr];
			element.transform.localScale = initialScales[System.Array.IndexOf(this.elements, element)] * 1.2f;
		}
		else{
			iTween.ScaleTo(this.elements[curr].gameObject, iTween.Hash("time", 0.5f, "scale", initialScales[curr], "easetype", iTween.EaseType.easeOutElastic));
			iTween.ScaleTo(element.gameObject, iTween.Hash("time", 0.5f, "scale", initialScales[System.Array.IndexOf(this.elements, element)] * 1.2f, "easetype", iTween.EaseType.easeOutElastic));
		}
	}

	/// <summary>
	/// An out-of-range index does nothing.
	/// </summary>
	void Select(int element){
		if(element >= 0 && element < this.elements.Length)
			this.Select(this.elements[element]);
	}

	void SelectImmediate(int element){
		if(element >= 0 && element < this.elements.Length)
			this.Select(this.elements[element], true);
	}

}
