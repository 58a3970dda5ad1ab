/*
 * Pulses the sprite's alpha between 0 and 1 with a linear ping-pong tween of 0.1 s per leg.
 * MoveAlpha counts the callbacks where alpha is exactly 1, and after the fifth one Update stops
 * the tween and sets the sprite fully opaque.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BlinkLight : MonoBehaviour {

	SpriteRenderer sprite;

	int iterations;
	bool stabilize = false;
	Color cacheC = Color.white;

	// Use this for initialization
	void Start () {
		sprite = (SpriteRenderer)renderer;
	}
	
	// Update is called once per frame
	void Update () {
		if (!stabilize) return;
		stabilize = false;
		iTween.Stop(gameObject);
		cacheC.a = 1f;
		sprite.color = cacheC;
	}

	private void Blink() {
		iterations = -1;
		iTween.ValueTo(gameObject, iTween.Hash("time", 0.1f, "from", 0f, "to", 1f, "onupdate", "MoveAlpha", "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong));
	}

	private void MoveAlpha(float alpha) {
		cacheC.a = alpha;
		sprite.color = cacheC;
		if (alpha == 1f) {
			if (++iterations == 4) stabilize = true;
		}
	}
}
