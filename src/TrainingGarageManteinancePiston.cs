/*
 * A piston the player drags down along its local y, clamped between 0 and its starting height. On
 * release it checks two things: the press lasted at most PISTON_TIME and the piston sits exactly
 * at 0. If both hold, it plays the OK clip, raises OnPistonOK and stays down; otherwise it plays
 * the KO clip and eases back up. Its shadow fades in as the piston rises.
 */
using UnityEngine;

public class TrainingGarageManteinancePiston : MonoBehaviour
{
	private const float PISTON_TIME = 0.5f;

	public SpriteRenderer shadow;
	public AudioClip pistonOK;
	public AudioClip pistonKO;
	
	float initialY = float.PositiveInfinity;
	bool downState = false;
	bool okAnimation = false;
	
	float tapTime = float.NegativeInfinity;
	
	public event System.Action<TrainingGarageManteinancePiston> OnPistonOK = (TrainingGarageManteinancePiston p) => {
	};

	Vector3 cacheV3 = new Vector3();
	Color cacheC = Color.white;
	Transform t;
	GameObject g;

	void Awake()
	{
		t = transform;
		g = gameObject;
		initialY = t.localPosition.y;
	}

	void Update ()
	{
		if (shadow != null) {
			// Local y is clamped from 0.1..0.2 onto 0..1 alpha: hidden at 0.1 or lower, fully
			// shown at 0.2 and above.
			cacheC.a = Utils.RangeMapperClamp(t.localPosition.y, 0.1f, 0.2f, 0f, 1f);
			shadow.color = cacheC;
		}

		if(downState) {
			// Release
			if(Input.touches.Length == 0) {
				downState = false;

				if (Time.time - tapTime <= PISTON_TIME) {
					// An exact compare works because the drag clamp writes exactly 0 when the
					// touch goes below the bottom.
					if(t.localPosition.y == 0f) {
						if (pistonOK != null) {
							AudioSource.PlayClipAtPoint(pistonOK, Vector3.zero);
						}
						OnPistonOK(this);
						return;
					}
				}
				BackToInitialPosition();
			} else {
				// Drag
				cacheV3 = t.position;
				cacheV3.y = Camera.main.ScreenToWorldPoint(Input.touches[0].position).y;
				t.position = cacheV3;

				cacheV3 = t.localPosition;
				cacheV3.y = Mathf.Clamp(cacheV3.y, 0f, initialY);
				t.localPosition = cacheV3;
			}
		}
		
	}

	public void SetOK()
	{
		cacheV3 = t.localPosition;
		cacheV3.y = 0f;
		t.localPosition = cacheV3;
	}

	public void BackToInitialPosition()
	{
		if (pistonKO != null) {
			AudioSource.PlayClipAtPoint(pistonKO, Vector3.zero);
		}
		iTween.Stop(g);
		iTween.MoveTo(g, iTween.Hash("time", PISTON_TIME * 0.5f, "islocal", true, "y", initialY, 
		                             "easetype", iTween.EaseType.easeOutQuint));
	}

	public void StartOkAnimation()
	{
		// The guard keeps a second call from stacking another endless ping-pong loop.
		if (okAnimation) return;
		okAnimation = true;
		iTween.MoveBy(g, iTween.Hash("time", 0.5f, "y", 0.35f, "easetype", iTween.EaseType.easeOutCubic,
		                             "looptype", iTween.LoopType.pingPong));
	}

	void MouseDown()
	{
		// A piston already at the bottom can't be grabbed again.
		if(t.localPosition.y < float.Epsilon) return;
		iTween.Stop(this.gameObject);
		downState = true;
		tapTime = Time.time;
	}
}
