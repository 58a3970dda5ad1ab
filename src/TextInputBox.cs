/*
 * Edits a TextMesh through the on-screen keyboard held by TextInputManager. A tap calls Select,
 * which ends editing on any other active box and requests input. UpdateText then copies the
 * keyboard text into _text each frame, strips regex matches and limits the length until the
 * keyboard closes or finishes, and then raises OnTextInputCompleted. While editing, Update draws a
 * blinking caret, and LateUpdate shrinks the text to fit maxWidth.
 */
using UnityEngine;
using System.Collections;
using System;

public class TextInputBox : MonoBehaviour {

	public TextMesh textField;
	public float maxWidth = 0;

	public int maxLenght = -1;

	public string stripOnRegexMatch = string.Empty;

	/// <summary>
	/// Static, so only the most recently selected box across all instances counts as active.
	/// </summary>
	private static TextInputBox activeInputBox = null;
	/// <summary>
	/// Setting editing to false raises OnTextInputCompleted with the trimmed text.
	/// </summary>
	public bool editing{ get{ return this._editing; } set{
			this._editing = value;
			if(!this._editing)
				OnTextInputCompleted(this._text.Trim());
		}
	}

	public event Action<string> OnTextInputCompleted = delegate {};

	public string text { get{ return this._text; } }

	private bool downState = false;
	private bool _editing = false;
	private string _text = string.Empty;

	private Transform cacheT;
	private Vector3 initialScale = new Vector3();

	/// <summary>
	/// If no TextMesh is found, the component removes itself.
	/// </summary>
	void Awake(){
		if(this.textField == null)
		if((this.textField = this.GetComponentInChildren<TextMesh>()) == null){
			DestroyImmediate(this);
			return;
		}

		this._text = this.textField.text;
		initialScale = this.textField.transform.localScale;
	}

	void Update(){

		if(Input.touchCount == 0)
			this.downState = false;

		if(!editing)
			return;

		// The caret shows during the first second of every two, and only while the text has 10
		// characters or fewer.
		this.textField.text = this._text + (Time.time % 2f < 1f && this._text.Length <= 10 ? "|" : string.Empty);
	}

	void LateUpdate(){

		if(this.maxWidth <= 0)
			return;

		// Each frame the scale resets to the recorded one and then shrinks in 5% steps until the
		// text fits. Text 10% too wide needs two steps, since 1.1 × 0.95² ≈ 0.99.
		this.cacheT = this.textField.transform;
		this.cacheT.localScale = this.initialScale;

		var m = this.maxWidth;
		while(this.textField.renderer.bounds.size.x > m)
			this.cacheT.localScale *= 0.95f;
	}

	public System.Collections.IEnumerator UpdateText () {
		this.editing = true;
		while(TextInputManager.keyboard != null && !TextInputManager.keyboard.done && TouchScreenKeyboard.visible){

			if(!string.IsNullOrEmpty(this.stripOnRegexMatch) && System.Text.RegularExpressions.Regex.IsMatch(TextInputManager.keyboard.text, this.stripOnRegexMatch))
				TextInputManager.keyboard.text = System.Text.RegularExpressions.Regex.Replace(TextInputManager.keyboard.text, this.stripOnRegexMatch, string.Empty);

			try{
				if(TextInputManager.keyboard.text.Length > this.maxLenght)
					TextInputManager.keyboard.text = TextInputManager.keyboard.text.Substring(0, this.maxLenght);
			}catch{
				UnityEngine.Debug.Log("catched ERROR in TextInputManager.keyboard.text SET!!!!");
			}
	
			this._text = TextInputManager.keyboard.text;
			// A negative maxLenght means no limit at this step.
			if(this.maxLenght >= 0 && this._text.Length > this.maxLenght)
				this._text = this._text.Substring(0, this.maxLenght);

			yield return new WaitForEndOfFrame();
		}

		this.textField.text = this._text;
		OnTextInputCompleted(this._text);

		// The field, not the property, so the completion above is raised once.
		this._editing = false;
	}

	public void Select(){
		// The previously active box stops editing and shows its text without the caret.
		if(activeInputBox != null && activeInputBox.GetInstanceID() != this.GetInstanceID()){
			activeInputBox.editing = false;
			activeInputBox.textField.text = activeInputBox._text;
		}
		activeInputBox = this;

		TextInputManager.GetInput(this);
	}

	void MouseDown(){
		this.downState = true;
	}

	void MouseUp(){
		// Taps are ignored while the box is already editing.
		if(editing || !this.downState)
			return;

		this.downState = false;
		this.Select();
	}

}
