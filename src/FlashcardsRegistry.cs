/*
 * Static state shared across scenes: the path of the last saved flashcards file and the
 * wrong-attempt count, which the player resets on load.
 */
using UnityEngine;

public class FlashcardsRegistry : MonoBehaviour 
{
	#region VARIABLES	
		public static string flashcardsToPlayXmlPath = string.Empty;

		static int _wrongAttemps = 0;
	#endregion

	#region METHODS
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
	#endregion
}
