using UnityEngine;

/// <summary>
/// Writes the app's diagnostic lines to the engine log.
/// </summary>
public static class KeychainWrapper
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}
