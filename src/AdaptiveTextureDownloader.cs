using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drains the AdaptiveTexture queue in order, one load at a time.
/// </summary>
public class AdaptiveTextureDownloader : MonoBehaviour
{
	private bool processingQueue;

	private void Update()
	{
		// The flag stops a second drain coroutine from starting while one is running.
		if(processingQueue || AdaptiveTexture.queue.Count == 0) {
			return;
		}

		processingQueue = true;
		StartCoroutine(ProcessQueue());
	}

	private IEnumerator ProcessQueue()
	{
		while(AdaptiveTexture.queue.Count > 0) {
			
			AdaptiveTexture t = AdaptiveTexture.queue.Dequeue();
			// An entry whose object went with its scene while it waited is skipped.
			if(t != null) {
				yield return StartCoroutine(t.Download());
			}
		}
		processingQueue = false;
	}
}
