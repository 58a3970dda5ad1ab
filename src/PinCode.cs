/*
 * Runs a PIN popup that either checks a user avatar's stored PIN or, for the three-digit type,
 * checks a random code shown as localized digit words. Start clears the inputs and hides the
 * panel. Init picks the code and fades the popup in. CheckPin enables the confirm button only on
 * an exact match. ConfirmPin acts on the result, then fades the popup out and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


#region PinClasses
public class PinCode : MonoBehaviour {
	public PinCodeType pinType;
	public UIInput[] pinUIInputs;
	public TweenAlpha ta;
	public UIButton confirmBtn;
	public UILabel popupTitle;
	public UILabel popupSubtitle;
	UserAvatar uav;
	string pincode;
	List<string> pinNumbers = new List<string>();

	void Start() {
		foreach ( UIInput input in pinUIInputs ) {
			input.value = string.Empty;
		}
		GetComponent<UIPanel>().alpha = 0;
		// Only the first input gets a limit: 3 characters for ThreeDigits, otherwise 4.
		pinUIInputs[0].characterLimit = pinType == PinCodeType.ThreeDigits ? 3 : 4;

		if ( pinType == PinCodeType.ThreeDigits ) {
			Init( null );
		}
	}

	public void Init( UserAvatar userAv ) {
		if ( userAv != null ) {
			uav = userAv;
			pincode = uav.pincode;
		}
		else {
			popupTitle.text = LocalizationService.GetString( "PARENTAL_GATE_HEADER", false );
			pincode = string.Empty;
			pinNumbers.Clear();
			// Random.Range excludes its upper bound, so each digit is 0 to 9. For example, rolls
			// of 4, 0 and 7 give the PIN "407" and the words for FOUR, ZERO and SEVEN.
			for ( int i = 0; i < 3; i++ ) {
				int r = Random.Range(0,10);
				pincode += r.ToString();
				string digitWord = string.Empty;
				switch (r)
				{
					case  1: digitWord = "ONE";   break;
					case  2: digitWord = "TWO";   break;
					case  3: digitWord = "THREE"; break;
					case  4: digitWord = "FOUR";  break;
					case  5: digitWord = "FIVE";  break;
					case  6: digitWord = "SIX";   break;
					case  7: digitWord = "SEVEN"; break;
					case  8: digitWord = "EIGHT"; break;
					case  9: digitWord = "NINE";  break;
					case  0: digitWord = "ZERO";  break;
					default: break;
				}
				pinNumbers.Add( LocalizationService.GetString( "PARENTAL_GATE_NUMBER_" + digitWord, false ) );
			}

			string numbers = string.Empty;
			foreach ( string num in pinNumbers ) {
				numbers += " " + num;
			}
			// The "%@" placeholder is removed and the text trimmed, then each digit word is
			// appended after a space.
			popupSubtitle.text = LocalizationService.GetString( "PARENTAL_GATE_TEXT", false ).Replace( "%@", string.Empty ).Trim() + numbers;
		}
		ta.PlayForward();
	}

	public void CheckPin() {
		string tempPin = pinUIInputs[0].value;
		// Only the first input is compared, and it must equal the whole code exactly.
		confirmBtn.isEnabled = ( tempPin == pincode );
	}

	public void ConfirmPin() {
		if ( pinType == PinCodeType.ThreeDigits ) {
			MKBridge.instance.OpenMagicKinderApp();
		}
		else {
			uav.StartAnimation( false );
		}
		Close();
	}

	public void Close() {
		StartCoroutine( HideAndDestroy() );
	}

	public IEnumerator HideAndDestroy() {
		ta.PlayReverse();
		// Destruction waits the tween duration plus 0.01 seconds so the fade-out can finish first.
		yield return new WaitForSeconds( ta.duration + 0.01f );
		if ( pinType == PinCodeType.ThreeDigits ) {
			DestroyImmediate( GetComponentInParent<UIRoot>().gameObject );
		}
		else {
			DestroyImmediate( gameObject );
		}
	}
}
#endregion
