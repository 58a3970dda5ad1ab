/*
 * Plays named one-shot sound effects. Awake pairs the inspector key and clip lists by index into a
 * dictionary, and each public Play method passes a fixed key to PlaySound, which sets the volume
 * and plays the clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class BucketSoundMgr : MonoBehaviour {

	public static BucketSoundMgr instance = null;

	public List<string> soundClipsKeys;
	public List<AudioClip> soundClips;
	public AudioSource aS;
	
	private Dictionary<string, AudioClip> soundsDictionary;

	void Awake()
	{
		instance = this;

		if(aS == null)
		{
			aS = GetComponent<AudioSource>();
		}
		
		try
		{
			soundsDictionary = new Dictionary<string, AudioClip>();
			
			for(int i = 0; i < soundClipsKeys.Count; i++)
			{
				// Keys and clips pair by position, so the two lists must match in order. A
				// repeated key makes Dictionary.Add throw an ArgumentException.
				soundsDictionary.Add(soundClipsKeys[i], soundClips[i]);
			}
		}
		catch(UnityException)
		{
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	void PlaySound(string key)
	{
		aS.volume = 1;
		// Error, card flip and bucket-in play at half volume, all other keys at full. Unknown keys
		// play nothing.
		if(key == "error" || key == "card_flip" || key == "bucket_in")
		{
			aS.volume = 0.5f;
		}
		
		if(soundsDictionary.ContainsKey(key))
			PlaySound(soundsDictionary[key]);
	}
	
	void PlaySound(AudioClip clip)
	{
		float volume = aS != null ? aS.volume : 1f;
		// PlayClipAtPoint plays on a temporary source at the origin. aS is used only to carry the
		// volume.
		AudioSource.PlayClipAtPoint(clip, Vector3.zero, volume);
	}
	
	public void PlayDrop()
	{
		PlaySound("drop");
	}
	
	public void PlayDunk()
	{
		PlaySound("dunk");
	}
	
	public void PlayOK()
	{
		PlaySound("ok");
	}
	
	public void PlayError()
	{
		PlaySound("error");
	}
	
	public void PlayWin()
	{
		PlaySound("win");
	}
	
	public void PlayCard()
	{
		PlaySound("card_flip");
	}
	
	public void PlayBucketIn()
	{
		PlaySound("bucket_in");
	}
	
	public void PlayDragStart()
	{
		PlaySound("drag_start");
	}
	
	public void PlayDelete()
	{
		PlaySound("delete");
	}
}
