// Stand-in for NGUI's Localization: strings from the CSV TextAsset "Localization" in Resources (first row "KEY,<languages...>", then one row per key);
// the chosen language is kept in PlayerPrefs "Language".
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static bool sLoaded;
	static string[] sLanguages;
	static Dictionary<string, string[]> sDict = new Dictionary<string, string[]>();
	static int sIndex;

	/// <summary>The languages of the strings file, or null if there is none.</summary>
	public static string[] knownLanguages { get { Load(); return sLanguages; } }

	/// <summary>The current language (the one kept, else the file's first one at first); an unknown name is ignored.</summary>
	public static string language
	{
		get
		{
			Load();
			return sLanguages != null && sLanguages.Length > 0 ? sLanguages[sIndex] : null;
		}
		set
		{
			Load();
			if (sLanguages == null) return;
			int i = System.Array.IndexOf(sLanguages, value);
			if (i < 0) return;
			sIndex = i;
			PlayerPrefs.SetString("Language", value);
		}
	}

	/// <summary>The key's string in the current language, else in the file's first language, else the key itself.</summary>
	public static string Get(string key)
	{
		Load();
		string[] row;
		if (key == null || !sDict.TryGetValue(key, out row)) return key;
		if (sIndex < row.Length && !string.IsNullOrEmpty(row[sIndex])) return row[sIndex];
		return row.Length > 0 && !string.IsNullOrEmpty(row[0]) ? row[0] : key;
	}

	static void Load()
	{
		if (sLoaded) return;
		sLoaded = true;
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null) return;
		List<List<string>> rows = ParseCsv(asset.text);
		if (rows.Count == 0) return;
		sLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
			sDict[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
		}
		sIndex = System.Math.Max(0, System.Array.IndexOf(sLanguages, PlayerPrefs.GetString("Language")));
	}

	/// <summary>Rows of fields; quoted fields may hold commas, line breaks and doubled quotes.</summary>
	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(field.ToString()); field.Length = 0; }
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				row.Add(field.ToString());
				field.Length = 0;
				if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
				row = new List<string>();
			}
			else field.Append(c);
		}
		row.Add(field.ToString());
		if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
		return rows;
	}
}
