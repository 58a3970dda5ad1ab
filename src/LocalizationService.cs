using UnityEngine;

/// <summary>
/// Reads the app's strings from NGUI's Localization (the Resources "Localization" strings file).
/// </summary>
public static class LocalizationService
{
	public static string GetString(string key)
	{
		return GetString(key, true);
	}

	/// <summary>
	/// Returns the text for the key in the current language; with fixArabic, Arabic text is shaped
	/// for display where the renderer cannot do it.
	/// </summary>
	public static string GetString(string key, bool fixArabic)
	{
		string text = Localization.Get(key);
		if (fixArabic && Localization.language == "Arabic")
			text = ArabicSupport.ArabicFixer.Fix(text);
		return text;
	}
}
