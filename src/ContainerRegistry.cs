using UnityEngine;

/// <summary>
/// Helpers for the games' XML files.
/// </summary>
public static class ContainerRegistry
{
	/// <summary>
	/// Escapes text so it can be written as element text or inside a quoted attribute.
	/// </summary>
	public static string EncodeXml(string text)
	{
		if (string.IsNullOrEmpty(text))
			return text;
		return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
	}

	/// <summary>
	/// Reverses EncodeXml; "&amp;" is replaced last so that escaped entities stay literal.
	/// </summary>
	public static string DecodeXml(string text)
	{
		if (string.IsNullOrEmpty(text))
			return text;
		return text.Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&");
	}
}
