/*
 * Keeps a card label drawn above earlier cards by taking its sorting offset from a static counter
 * shared by all cards, and slides the card left and destroys it on Out.
 */
using UnityEngine;

public class DorriBexHotspotCard : MonoBehaviour {

	public TextMesh label;
	public SetSortingLayerAndOrder textRendererLayerOrder;
	public bool isDummy = false;

	void Start ()
	{
		SendMessage("IncreaseSortingOrder", DorriBexHotspotPlayerControls.depthOffset, SendMessageOptions.DontRequireReceiver);
		if (!isDummy) {
			// Post-increment adds the current offset and then advances the shared counter: a card
			// started at offset 3 gets +3 and the next gets +4, while dummy cards neither shift
			// their label nor advance the counter.
			label.renderer.sortingOrder += DorriBexHotspotPlayerControls.depthOffset++;
		}
	}

	public void SetName (string name) {
		if (label == null) {
			return;
		}

		label.text = name;
	}

	public void Out(float delay = 0.0f)
	{
		label.renderer.sortingOrder += 10;
		// Keeps the background sprite one order below the label.
		GetComponentInParent<Scale9Sprite>().orderInLayer = label.renderer.sortingOrder - 1;
		iTween.MoveBy(gameObject, iTween.Hash(
			"time", 0.5f, 
			"delay", Mathf.Abs(delay), 
			"x", -2f, 
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete","Kill"));
	}

	void Kill()
	{
		DestroyImmediate(gameObject);
	}
}
