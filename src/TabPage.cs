using UnityEngine;
using System.Collections;

/// <summary>
/// The page of a tab: it grows in when shown and shrinks away, then deactivates, when hidden.
/// TabGroup runs PageAnimation as its own coroutine, so it keeps going on an inactive page.
/// </summary>
public class TabPage : MonoBehaviour
{
	private const float ANIMATION_TIME = 0.25f;

	private Vector3 fullScale;
	private bool measured = false;

	public IEnumerator PageAnimation(bool show)
	{
		// The scale set in the scene is the page's full size.
		if (!measured)
		{
			fullScale = transform.localScale;
			measured = true;
		}
		if (show)
			gameObject.SetActive(true);
		Vector3 from = show ? Vector3.zero : fullScale;
		Vector3 to = show ? fullScale : Vector3.zero;
		for (float t = 0f; t < ANIMATION_TIME; t += Time.deltaTime)
		{
			transform.localScale = Vector3.Lerp(from, to, t / ANIMATION_TIME);
			yield return null;
		}
		transform.localScale = to;
		if (!show)
			gameObject.SetActive(false);
	}
}
