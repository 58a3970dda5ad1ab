/*
 * A rust patch that fades out as it is hammered or rubbed away. Each tap reported by the
 * ClickListener adds 0.25 to completion, so four taps clear it. Swiping over the patch adds 2.5
 * per second, so 0.4 s of swiping clears it. The sprite's alpha is 1 - completion; at 1 it raises
 * OnRustRemoved and removes this component, leaving the faded sprite.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(SpriteRenderer))]
public class TrainingGarageRustManteinance : MonoBehaviour
{
	private const float HAMMER_STRENGTH = 0.25f;
	
	public GameObject tapFeedback;
	public GameObject sparks;
	public AudioClip derust;

	public event System.Action OnRustRemoved = () => {
	};

	float completion = 0f;
	Vector2 tap = new Vector2();
	SpriteRenderer sprite;

	Vector3 cacheV3 = new Vector3();
	Color cacheC = Color.white;

	/// <summary>
	/// Static, so a MouseDown on any patch turns on swipe handling in every patch's Update.
	/// </summary>
	static bool downState = false;

	void Awake()
	{
		downState = false;
		sprite = GetComponent<SpriteRenderer>();
		downState = false;
	}

	void Start()
	{
		gameObject.AddComponent<ClickListener>().OnElementClicked += HandleClick;
	}

	void Update()
	{
		if (!downState || completion >= 1f) return;
		if (Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled) {
			// Release
			downState = false;
		} else if(Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Moved){
			// Drag
			tap = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
			// A linecast from a point to itself acts as a point query on the InputControls layer.
			RaycastHit2D hit = Physics2D.Linecast(tap, tap, 1 << LayerMask.NameToLayer("InputControls"));
			// Each patch's Update makes the same test, so only the patch hit takes the swipe.
			if(hit && hit.collider.name.ToLower().Contains("rust") && hit.collider.gameObject == gameObject) {
				hit.collider.SendMessage("RustSwipe", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void MouseDown()
	{
		downState = true;
	}

	void HandleClick(ClickListener sender)
	{
		// The shake runs even on a finished patch. A failure in it is swallowed so the scoring
		// below still runs.
		try {
			iTween.ShakePosition(gameObject, Vector3.one * 0.05f, 0.15f);
		} catch {
		}

		if (completion >= 1f) return;
		if (derust != null) {
			AudioSource.PlayClipAtPoint(derust, Vector3.zero);
		}
		cacheV3 = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
		cacheV3.z = 0f;
		if (tapFeedback != null) {
			Instantiate(tapFeedback, cacheV3, tapFeedback.transform.rotation);
		}
		if (sparks != null) {
			Instantiate(sparks, cacheV3, sparks.transform.rotation);
		}
		completion += HAMMER_STRENGTH;
		cacheC.a = Mathf.Clamp01(1f-completion);
		sprite.color = cacheC;
		if (completion >= 1f) {
			OnRustRemoved();
			Destroy(this);
		}
	}

	void RustSwipe()
	{
		completion += 2.5f*Time.deltaTime;
		cacheC.a = Mathf.Clamp01(1f-completion);
		sprite.color = cacheC;
		if (completion >= 1f) {
			OnRustRemoved();
			Destroy(this);
		}
	}
}
