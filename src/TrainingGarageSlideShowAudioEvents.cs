/*
 * Holds the slideshow's sound hooks. Each Play method fires its clip once at the world origin if
 * one is assigned. StartTraffic tweens this object's AudioSource volume from 0 to 0.5 over one
 * second through SetVolume. Awake also stops the screen from sleeping.
 */
using UnityEngine;

public class TrainingGarageSlideShowAudioEvents : MonoBehaviour
{
	public AudioClip awakening;
	public AudioClip surprise;
	public AudioClip twinkle;
	public AudioClip zoom;
	
	void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Registry.Poke();
	}
	
	void PlayAwake()
	{
		if(awakening != null)
		{
			AudioSource.PlayClipAtPoint(awakening, Vector3.zero);
		}
	}
	
	void PlaySurprise()
	{
		if(surprise != null)
		{
			AudioSource.PlayClipAtPoint(surprise, Vector3.zero);
		}
	}
	
	void PlayTwinkle()
	{
		if(twinkle != null)
		{
			AudioSource.PlayClipAtPoint(twinkle, Vector3.zero);
		}
	}
	
	void PlayZoom()
	{
		if(zoom != null)
		{
			AudioSource.PlayClipAtPoint(zoom, Vector3.zero);
		}
	}
	
	void StartTraffic()
	{
		iTween.ValueTo(gameObject, iTween.Hash(
				"time", 1f,
				"from", 0f,
				"to", 0.5f,
				"onupdate", "SetVolume"
		));
	}
	
	void SetVolume(float v)
	{
		audio.volume = v;
	}
}
