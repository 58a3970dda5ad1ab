/*
 * Fades the AudioSource from silence up to its starting volume over fadeTime, then removes itself.
 */
using UnityEngine;

public class FadeInAudioSourceVolume : MonoBehaviour
{
	[Range(0.0f, 5.0f)]
	public float fadeTime = 0.5f;

	private float targetVolume = 1.0f;

	void Awake()
	{
		if(audio == null) {
			DestroyImmediate(this);
			return;
		}
		// The volume set in the inspector becomes the target, and playback starts silent.
		targetVolume = audio.volume;
		audio.volume = 0f;
	}

	void Start()
	{
		iTween.ValueTo(gameObject, iTween.Hash("time", fadeTime, "from", 0.0f, "to", targetVolume, "onupdate", "OnUpdate", "oncomplete", "OnComplete"));
	}

	void Update()
	{
	}

	/// <summary>
	/// Called by iTween with each value between 0 and the target.
	/// </summary>
	private void OnUpdate(float volume)
	{
		audio.volume = volume;
	}

	private void OnComplete()
	{
		Destroy(this);
	}
}
