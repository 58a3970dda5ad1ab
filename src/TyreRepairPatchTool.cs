/*
 * Hands out tyre patches that the player drags onto punctures. MouseDown hides the tool's sprite
 * and spawns a loose copy that Update eases toward the touch. The copy is tinted overlayColor over
 * a puncture whose parent has an AirGun below it. On release, acting blocks new drags until a
 * tween ends. Over a TyrePuncture, the copy is parented to the puncture, slides to its centre and
 * Fix sends Fix upward; elsewhere it slides back and is destroyed. Either way UpdatePatch then
 * shows a fresh sprite.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TyreRepairPatchTool : MonoBehaviour
{
	public static TyreRepairPatchTool instance = null;

	public Sprite[] patches;
	public Color overlayColor = Color.green;
	Transform dragging = null;
	RaycastHit2D hit;

	bool acting = false;
	int lastPatch = -1;

	SpriteRenderer sRenderer;

	void Awake()
	{
		instance = this;

		// With no sprites assigned, the renderer's own sprite becomes the single patch.
		if (patches.Length == 0) patches = new Sprite[]{(renderer as SpriteRenderer).sprite};

		sRenderer = renderer as SpriteRenderer;
	}

	void Start()
	{
		UpdatePatch();
	}

	void Update()
	{
		if(!acting && dragging != null) {
			if(Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled) {
				acting = true;
				// Release; with no touch left, where the patch is
				Vector2 touch = Input.touches.Length == 0 ? (Vector2)dragging.position : (Vector2)Camera.main.ScreenToWorldPoint(Input.touches[0].position);
				if (hit = Physics2D.Linecast(touch, touch, 1 << LayerMask.NameToLayer("TyrePuncture"))) {
					dragging.parent = hit.transform;
					iTween.MoveTo(dragging.gameObject, iTween.Hash("time", 0.15f, "position", Vector3.zero, 
					                                               "islocal", true, "easetype", iTween.EaseType.easeOutSine,
					                                               "oncompletetarget", this.gameObject, "oncomplete", "Fix"));
				} else {
					iTween.MoveTo(dragging.gameObject, iTween.Hash("time", 0.5f, "position", this.transform.position, 
					                                               "easetype", iTween.EaseType.easeInOutSine,
					                                               "oncompletetarget", gameObject, "oncomplete", "DestroyDragging"));
				}
			} else {
				// Drag
				Vector2 touch = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
				// Each frame closes 30% of the remaining gap, so the patch trails the finger
				// smoothly.
				dragging.position = Vector3.Lerp(dragging.position, touch, 0.3f);
				if(hit = Physics2D.Linecast(dragging.position, dragging.position, 1 << LayerMask.NameToLayer("TyrePuncture"))) {
					if (hit.transform.parent.GetComponentInChildren<AirGun>() != null) {
						(dragging.renderer as SpriteRenderer).color = overlayColor;
					} else {
						(dragging.renderer as SpriteRenderer).color = Color.white;
					}
				} else {
					(dragging.renderer as SpriteRenderer).color = Color.white;
				}
			}
		}
	}

	void OnDestroy()
	{
		instance = null;
	}

	void MouseDown()
	{
		if(!acting && dragging == null) {
			sRenderer.color = Color.clear;
			dragging = new GameObject("Draggable Patch").transform;
			dragging.gameObject.AddComponent<SpriteRenderer>().sprite = sRenderer.sprite;
			dragging.position = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
		}
	}

	void UpdatePatch()
	{
		int patch = Random.Range(0, patches.Length);
		// Avoids repeating the last sprite: with 3 patches and lastPatch 2, a roll of 2 becomes 0.
		// With one patch, the same sprite comes back.
		if (patch == lastPatch) patch = (patch+1)%patches.Length;
		lastPatch = patch;
		sRenderer.sprite = patches[patch];
		sRenderer.color = Color.white;
	}

	void DestroyDragging()
	{
		Destroy(dragging.gameObject);
		dragging = null;
		acting = false;
		UpdatePatch();
	}

	void Fix()
	{
		// Sent with the puncture's ParticleSystem before DestroyDragging, which destroys the patch
		// and clears dragging.
		dragging.SendMessageUpwards("Fix", dragging.parent.GetComponent<ParticleSystem>(), SendMessageOptions.DontRequireReceiver);
		DestroyDragging();
	}
}
