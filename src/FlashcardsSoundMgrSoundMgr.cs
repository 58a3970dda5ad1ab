/*
 * Maps sound keys to clips and plays them by name. Awake pairs soundClipsKeys and soundClips by
 * index into a dictionary. Each public Play method passes a fixed key to PlaySound, which sets the
 * volume and plays the clip at the origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlashcardsSoundMgrSoundMgr : MonoBehaviour
{
	#region VARIABLES	
		public static FlashcardsSoundMgrSoundMgr instance = null;

		public List<string> soundClipsKeys;
		public List<AudioClip> soundClips;

		public AudioSource aS;
	
		Dictionary<string, AudioClip> soundsDictionary;
	#endregion

	#region METHODS		
		void Awake()
		{
			instance = this;

			if( aS == null ) aS = GetComponent<AudioSource>();

			try
			{
				soundsDictionary = new Dictionary<string, AudioClip>();

				// Keys and clips are paired by position, so both lists must be in the same order.
				for( int i=0; i < soundClipsKeys.Count; i++ )
				{
					soundsDictionary.Add( soundClipsKeys[i], soundClips[i] );
				}
			}

			catch ( UnityException )
			{
			}
		}
	
		void OnDestroy()
		{
			instance = null;
		}

		void PlaySound( string key )
		{
			aS.volume = 1;
			// error, card_flip and bucket_in play at half volume; every other key plays at full
			// volume.
			if (key == "error" || key == "card_flip" || key == "bucket_in") aS.volume = 0.5f;

			// An unknown key plays nothing.
			if( soundsDictionary.ContainsKey(key) ) PlaySound( soundsDictionary[key] );
		}

		void PlaySound( AudioClip clip )
		{		
			// The clip plays on a temporary source at the volume set on aS.
			AudioSource.PlayClipAtPoint( clip, Vector3.zero, aS.volume );
		}

		public void PlayDrop() 
		{ PlaySound( "drop" ); }

		public void PlayDunk() 
		{ PlaySound( "dunk" ); }

		public void PlayOK() 
		{ PlaySound( "ok" ); }

		public void PlayError() 
		{ PlaySound( "error" ); }

		public void PlayWin() 
		{ PlaySound( "win" ); }

		public void PlayCard() 
		{ PlaySound( "card_flip" ); }

		public void PlayBucketIn() 
		{ PlaySound( "bucket_in" ); }

		public void PlayDragStart() 
		{ PlaySound( "drag_start" ); }
	#endregion
}
