/*
 * Starts loading the car-pick scene in the background when the slideshow begins, holding back its
 * activation. A touch or a LoadLevel call starts WaitCompletionAndLoad, which the waiting flag
 * lets run only once.
 */
using UnityEngine;
using System.Collections;

public class TrainingGarageSlideshow : MonoBehaviour
{
	public ParticleSystem stars;
	
	private bool waiting = false;
	
	private AsyncOperation levelLoad;
	
	void Start()
	{
		levelLoad = Application.LoadLevelAsync("TrainingGarageCarPick");
		levelLoad.priority = 1;
		levelLoad.allowSceneActivation = false;
	}
	
	void Update()
	{
		if(waiting || levelLoad == null)
		{
			return;
		}
		
		if(Input.touches.Length > 0)
		{
			StartCoroutine(WaitCompletionAndLoad());
		}
	}

	void StartStars()
	{
		if(stars != null)
		{
			stars.Play();
		}
	}
	
	void LoadLevel()
	{
		StartCoroutine(WaitCompletionAndLoad());
	}

	IEnumerator WaitCompletionAndLoad()
	{
		if(waiting)
			yield break;

		waiting = true;

		// While activation is held back, the load's progress stops at 0.9, so 0.9 means ready.
		while(levelLoad.progress < 0.9f)
		{
			yield return new WaitForEndOfFrame();
		}
		
		levelLoad.allowSceneActivation = true;
	}
}
