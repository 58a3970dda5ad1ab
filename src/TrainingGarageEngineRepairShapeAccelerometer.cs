/*
 * Moves a repair piece by device tilt and snaps it into a matching slot. Each physics step remaps
 * the accelerometer through two curves, pushes the rigidbody, and looks for an overlapping
 * collider on the InputControlsChild layer with the same tag. On a match it raises OnPositioned
 * and passes its transform to that collider's FillSlot, which makes the body kinematic so later
 * steps return early. A tap that starts and ends on the piece runs Reset, which empties the slot,
 * drops the piece and restores physics.
 */
using UnityEngine;
using System.Collections;

public class TrainingGarageEngineRepairShapeAccelerometer : MonoBehaviour {

	public AnimationCurve accelerometerMultiplierX;
	public AnimationCurve accelerometerMultiplierY;
	public System.Action OnPositioned = () => {};
	public System.Action OnReset = () => {};
	public float speed = 500f;
	public float maxSpeed = 5;
	float radius = 0.3f;
	Vector2 touchStartPosition = Vector2.zero;
	Collider2D hit;
	bool downState = false;
	Vector2 cacheV2 = new Vector2();
	bool isEnabled = true;
	TrainingGarageEngineRepairShapeTutorial tutorialHint;
	Rigidbody2D rb;

	void Awake () {
		tutorialHint = GetComponent<TrainingGarageEngineRepairShapeTutorial>();
		// Higher difficulty shrinks the snap radius: 0.3 becomes 0.045 at tier C or 0.075 at tier
		// B, and tier C is tested first.
		if(TrainingGarageRegistry.eFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C) {
			this.radius *= 0.15f;
		}
		else if(TrainingGarageRegistry.eFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_B) {
			this.radius *= 0.25f;
		}
		rb = rigidbody2D;
	}

	void Update () {
		if(!isEnabled) {
			return;
		}

		if (downState) {
			//tap on small object to restart it
			var touchCount = Input.touches.Length;
			if(touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended) {
				// touchStartPosition holds the world hit point from MouseDown, so the release
				// point is converted to world space before the 0.1 unit test.
				if(Vector2.Distance(touchStartPosition, Camera.main.ScreenToWorldPoint(Input.touches[0].position)) < 0.1f) {
					StartCoroutine(Reset());
				}
			}
		}
	}

	void FixedUpdate () {
		if(rb == null || rb.isKinematic) {
			return;
		}

		cacheV2 = Input.acceleration;
		cacheV2.x = accelerometerMultiplierX.Evaluate(cacheV2.x);
		cacheV2.y = accelerometerMultiplierY.Evaluate(cacheV2.y);
		Debug.DrawLine(transform.position, transform.position + ((Vector3)cacheV2 * speed), Color.red, Time.fixedDeltaTime);
		rb.AddForce(cacheV2 * speed);
		// Example: a curve output of 0.2 on x gives a force of 100 with speed 500, and the clamp
		// then caps the speed at maxSpeed.
		rb.velocity = Vector2.ClampMagnitude(rb.velocity, maxSpeed);
		if (hit = Physics2D.OverlapCircle(transform.position, radius, 1 << LayerMask.NameToLayer("InputControlsChild"))) {

			if (hit.tag == tag) {

				OnPositioned ();
				hit.SendMessage("FillSlot", transform, SendMessageOptions.DontRequireReceiver);
				if (tutorialHint) {
					tutorialHint.Complete ();
				}
			}
		}
	}

	public void DisableShape() {
		isEnabled = false;
		if (tutorialHint)
			tutorialHint.enabled = false;
	}

	void MouseDown (RaycastHit2D hit) {
		Debug.Log ("MouseDown");
		downState = true;
		touchStartPosition = hit.point;
	}

	IEnumerator Reset() {

		Debug.Log("RESET");

		if (transform.parent != null) {
			transform.parent.SendMessage("EmptySlot", SendMessageOptions.DontRequireReceiver);
		}
		this.transform.parent = null;
		// While the body is kinematic, FixedUpdate returns early, so the piece takes no tilt force
		// and cannot snap during the half-second drop to y -1.5.
		collider2D.enabled = false;
		rb.isKinematic = true;
		iTween.MoveTo(this.gameObject, iTween.Hash("time", 0.5f, "y", -1.5f, "easetype", iTween.EaseType.easeInOutSine));
		yield return new WaitForSeconds(0.5f);
		collider2D.enabled = true;
		rb.isKinematic = false;
		if (tutorialHint) {
			tutorialHint.Reset ();
		}
	}
}
