using UnityEngine;

[AddComponentMenu("Localization/Localized Label")]
public class LocalizedLabel : MonoBehaviour
{
	private void Awake()
	{
		UILabel uiLabel = GetComponent<UILabel>();
		if(uiLabel != null) {
			
			// Russians and Polish can't use londrina font, cause they have strange letters, which aren't included into that font
			string language = Registry.applicationLanguage.ToString().ToLower();
			if(!language.Contains("russian") && !language.Contains("polish")) {
				uiLabel.trueTypeFont = Resources.Load("font/real-LondrinaSolid-Regular") as Font;
			}
			
			// The label text entered in the editor is used as the localization key.
			uiLabel.text = LocalizationService.GetString(uiLabel.text, false);
		}

		TextMesh label = GetComponent<TextMesh>();
		if(label != null) {
			label.text = LocalizationService.GetString(label.text, false);
		}

		System.GC.Collect();
		// Removes this component after one pass; Destroy is the fallback if immediate destruction
		// throws.
		try{DestroyImmediate(this);}catch{Destroy(this);}
	}
}
