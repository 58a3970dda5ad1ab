/*
 * A static-instance triangle that ImagesScrollviewCtrl shows or hides by playing its TweenScale
 * forward or in reverse. The instance is cleared on destroy.
 */
using UnityEngine;

public class ScrollviewTriangle : MonoBehaviour
{
	public TweenPosition triangleTP;

	public TweenScale triangleTS;

	public static ScrollviewTriangle instance = null;

	private void Awake()
	{
		instance = this;
		// These replace any inspector assignments with the tweens on this same object.
		triangleTP = GetComponent<TweenPosition>();
		triangleTS = GetComponent<TweenScale>();
	}

	private void OnDestroy()
	{
		instance = null;
	}

	private void Update()
	{
	}

	public void Show()
	{
		triangleTS.PlayForward();
	}

	public void Hide()
	{
		triangleTS.PlayReverse();
	}
}
