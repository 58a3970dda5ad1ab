using UnityEngine;
using System;

/// <summary>
/// Reports swipes of the first touch: where it began, how far it went in screen pixels and which
/// of eight directions it took.
/// </summary>
public class SwipeHandler : MonoBehaviour
{
	public enum SwipeDirection
	{
		Up,
		UpRight,
		Right,
		DownRight,
		Down,
		DownLeft,
		Left,
		UpLeft
	}

	/// <summary>
	/// Shorter moves are taps, not swipes.
	/// </summary>
	private const float MIN_DISTANCE = 40f;

	public event Action<Vector3, float, SwipeDirection> OnSwipe = delegate {};

	private Vector2 startPoint;
	private bool tracking = false;

	void Update()
	{
		if (Input.touches.Length == 0)
		{
			tracking = false;
			return;
		}
		Touch touch = Input.touches[0];
		if (touch.phase == TouchPhase.Began)
		{
			startPoint = touch.position;
			tracking = true;
		}
		else if (tracking && touch.phase == TouchPhase.Ended)
		{
			tracking = false;
			Vector2 delta = touch.position - startPoint;
			float distance = (float)Math.Sqrt(delta.x * delta.x + delta.y * delta.y);
			if (distance <= MIN_DISTANCE)
				return;
			// Clockwise angle from straight up, cut into 45-degree sectors centred on each direction.
			double angle = Math.Atan2(delta.x, delta.y) * 180.0 / Math.PI;
			int sector = ((int)Math.Round(angle / 45.0) % 8 + 8) % 8;
			OnSwipe(startPoint, distance, (SwipeDirection)sector);
		}
		else if (touch.phase == TouchPhase.Canceled)
			tracking = false;
	}
}
