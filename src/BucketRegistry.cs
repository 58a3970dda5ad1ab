/*
 * Static state that outlives scene loads: the player control resets the wrong-attempt count at
 * load and reads it at victory.
 */
using UnityEngine;

public class BucketRegistry : MonoBehaviour {

	public static string bucketToPlayXmlPath = string.Empty;

	private static int _wrongAttemps = 0;
	public static int wrongAttemps
	{
		get
		{
			return _wrongAttemps;
		}
		set
		{
			_wrongAttemps = value;
		}
	}
}
