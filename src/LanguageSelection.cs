/*
 * Fills the popup with Localization's known languages, selects the current one, and writes each
 * popup change back to Localization.language.
 */
using UnityEngine;

/// <summary>
/// Language selection drop-down list.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();

		if (Localization.knownLanguages != null)
		{
			mList.items.Clear();
			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i) mList.items.Add(Localization.knownLanguages[i]);
			mList.value = Localization.language;
		}

		// Registered even when knownLanguages is null, so the popup's existing items still set the
		// language.
		EventDelegate.Add(mList.onChange, OnChange);
	}

	void OnChange () { Localization.language = UIPopupList.current.value; }
}
