/*
 * Receives a piece by name through FillSlot and tweens it into place over half a second. When the
 * rotation tween completes it calls Fixed, which spawns the success effect and raises
 * OnSlotFilled. EmptySlot, reached by name from the piece's reset, raises OnSlotEmptied.
 */
using UnityEngine;

public class TrainingGarageEngineRepairSlot : MonoBehaviour {
	
	public GameObject successVFX;
	public float[] deg0;
	public float[] deg1;
	public float[] deg2;
	public float[] deg3;
	//parameters only for editor filling
	public event System.Action OnSlotFilled = () => {};
	public event System.Action OnSlotEmptied = () => {};
	/// <summary>
	/// All slots share this counter and each fill increments it, so each newly seated piece draws
	/// above the earlier ones.
	/// </summary>
	public static int depth = 0;

	public void FillSlot(Transform shape) {

		if (shape.rigidbody2D != null) {
			shape.rigidbody2D.isKinematic = true;
		}
		shape.parent = transform;
		shape.renderer.sortingOrder = depth++;
		iTween.MoveTo(shape.gameObject, iTween.Hash("time", 0.5f, "islocal", true, "position", Vector3.zero, "easetype", iTween.EaseType.easeOutSine));
		iTween.ScaleTo(shape.gameObject, Vector3.one, 0.5f);
		iTween.RotateTo(shape.gameObject, iTween.Hash("time", 0.5f, "islocal", true, "z", 0f, "easetype", iTween.EaseType.easeOutSine, "oncompletetarget", this.gameObject, "oncomplete", "Fixed"));
	}

	/// <summary>
	/// Positions 0 to 2 each pick from their own array and any other value uses deg3; an empty
	/// array makes the random index 0 out of range.
	/// </summary>
	public float GetAngle(int position) {
		switch (position) {
			case 0:
				return deg0[Random.Range (0, deg0.Length)];
			case 1:
				return deg1[Random.Range (0, deg1.Length)];
			case 2:
				return deg2[Random.Range (0, deg2.Length)];
			default:
				return deg3[Random.Range (0, deg3.Length)];
		}
	}

	public void ForceFill() {
		OnSlotFilled ();
	}

	void EmptySlot() {
		OnSlotEmptied();
	}

	void Fixed() {

		if (successVFX != null) {
			Instantiate(successVFX, transform.position, Quaternion.identity);
		}
		OnSlotFilled();
	}
}
