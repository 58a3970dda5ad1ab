/*
 * Watches a tilt-driven piece and shows a hand hint when the player tilts widely while the piece
 * stays put. Update runs a state machine that marks the piece Stopped once it has moved less than
 * stoppedDistanceThreshold per frame for longer than stoppedTimerThreshold. It then collects the
 * directions of strong tilts, and once they span more than inputAngleThreshold degrees it shows
 * the hint until the piece moves again. Movement past the distance threshold in any watched state
 * returns it to Moving. Complete freezes it in Success, and Reset re-arms it from there.
 */
using UnityEngine;

public class TrainingGarageEngineRepairShapeTutorial : MonoBehaviour {

	public GameObject handPivot;

	void Awake () {
		// The hint starts hidden, and only the JustBlocked step turns it on.
		handPivot.SetActive(false);
	}

	enum TutorialState {
		Success,
		Moving,
		Stopped,
		StoppedWithAcceleration,
		JustBlocked,
		Blocked
	}

	[Range(0, 10)]
	public float stoppedDistanceThreshold = 0.02f;

	[Range(0, 5)]
	public float stoppedTimerThreshold = 1f;

	[Range(0, 10)]
	public float inputMagnitudeThreshold = 0.5f;

	[Range(90, 179)]
	public float inputAngleThreshold = 120f;

	float timer;
	TutorialState state;
	Vector2 newPosition;
	Vector2 oldPosition;
	Vector2 currentAcceleration;
	Vector2 leftmostAccelerationDirection;
	Vector2 rightmostAccelerationDirection;
	float currentMaxAccelerationAngle;

	void Start () {
		state = TutorialState.Moving;
		timer = 0f;
	}
	
	void Update () {
		switch (state) {
			case TutorialState.Success:
				return;
			case TutorialState.Moving:
				newPosition = transform.position;
				// The distance is measured per frame, because oldPosition is overwritten on every
				// Moving frame; at the 0.02 default the piece must move less than 0.02 units each
				// frame for over a second.
				if (Vector2.Distance(newPosition, oldPosition) < stoppedDistanceThreshold) {
					timer += Time.deltaTime;
					if (timer > stoppedTimerThreshold) {
						state = TutorialState.Stopped;
						oldPosition = newPosition;
					}
				} else {
					timer = 0f;
				}
				oldPosition = newPosition;
				break;
			case TutorialState.Stopped:
				newPosition = transform.position;
				if (Vector2.Distance(newPosition, oldPosition) > stoppedDistanceThreshold) {
					state = TutorialState.Moving;
					oldPosition = newPosition;
				} else {
					currentAcceleration = GetAccelerometerInput();
					if (currentAcceleration.magnitude > inputMagnitudeThreshold) {
						state = TutorialState.StoppedWithAcceleration;
						// Both extremes start at the first strong tilt direction, so the span
						// begins at zero.
						leftmostAccelerationDirection = currentAcceleration.normalized;
						rightmostAccelerationDirection = leftmostAccelerationDirection;
					}
				}
				break;
			case TutorialState.StoppedWithAcceleration:
				newPosition = transform.position;
				if (Vector2.Distance(newPosition, oldPosition) > stoppedDistanceThreshold) {
					state = TutorialState.Moving;
					oldPosition = newPosition;
				} else {
					currentAcceleration = GetAccelerometerInput();
					if (currentAcceleration.magnitude > inputMagnitudeThreshold) {
						Vector2 accelerationDirection = currentAcceleration.normalized;
						float currentLeftmostAngleDeltaDegrees = Vector2.Angle(accelerationDirection, leftmostAccelerationDirection);
						float leftmostGradient = Vector3.Cross(
							new Vector3(accelerationDirection.x, accelerationDirection.y, 0),
							new Vector3(leftmostAccelerationDirection.x, leftmostAccelerationDirection.y, 0)
						).z;
						// The cross product's z is negative when the new direction lies
						// counter-clockwise of the leftmost and positive when it lies clockwise of
						// the rightmost, so each side widens only its own extreme.
						if (leftmostGradient < 0) {
							leftmostAccelerationDirection = accelerationDirection;
						} else {
							float currentRightmostAngleDeltaDegrees = Vector2.Angle(accelerationDirection, rightmostAccelerationDirection);
							float rightmostGradient = Vector3.Cross(
								new Vector3(accelerationDirection.x, accelerationDirection.y, 0),
								new Vector3(rightmostAccelerationDirection.x, rightmostAccelerationDirection.y, 0)
							).z;
							if (rightmostGradient > 0) {
								rightmostAccelerationDirection = accelerationDirection;
							}
						}
						currentMaxAccelerationAngle = Vector2.Angle(leftmostAccelerationDirection, rightmostAccelerationDirection);
						// Example: tilts toward (1,0), then (0,1), then (-1,0) give spans of 0, 90
						// and 180 degrees, so with the default 120 the third tilt blocks;
						// Vector2.Angle never exceeds 180.
						if (currentMaxAccelerationAngle > inputAngleThreshold) {
							state = TutorialState.JustBlocked;
						}
					}
				}
				break;
			case TutorialState.JustBlocked:
				handPivot.SetActive(true);
				state = TutorialState.Blocked;
				break;
			case TutorialState.Blocked:
				newPosition = transform.position;
				if (Vector2.Distance(newPosition, oldPosition) > stoppedDistanceThreshold) {
					state = TutorialState.Moving;
					handPivot.SetActive(false);
					oldPosition = newPosition;
				}
				break;
		}
	}

	Vector2 GetAccelerometerInput() {
		return Input.acceleration;
	}

	public void Complete () {
		state = TutorialState.Success;
	}

	public void Reset () {
		if (state == TutorialState.Success) {
			state = TutorialState.Moving;
		}
	}
}
