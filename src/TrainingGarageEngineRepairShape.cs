/*
 * Lets the player drag a docked engine block with one finger and drop it on a slot. MouseDown
 * starts the drag unless the block already sits in a slot. Update follows the touch, and on
 * release it tests the last touch point on InputControlsChild: a slot with a matching tag gets
 * FillSlot with this transform, and otherwise the block tweens back to its local origin.
 */
using UnityEngine;

public class TrainingGarageEngineRepairShape : MonoBehaviour {

	private bool downState = false;
	private RaycastHit2D hit;
	
	GameObject g;
	Transform t;
	Vector2 tap = new Vector2();
	
	void Awake() {
		g = gameObject;
		t = transform;
	}

	void Update () {
		
		if(!downState) return;
		
		if(Input.touches.Length > 0)
			tap = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
		
		if(Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled) {
			
			downState = false;
			
			if(hit = Physics2D.Linecast(tap, tap, 1<<LayerMask.NameToLayer("InputControlsChild")))
			{	
				if(gameObject.tag == hit.collider.tag)
				 	hit.collider.SendMessage("FillSlot", gameObject.transform, SendMessageOptions.DontRequireReceiver);
				else
					iTween.MoveTo(g, iTween.Hash(
						"time", 0.25f,
						"islocal", true,
						"position", Vector3.zero,
						"easetype", iTween.EaseType.easeOutSine
					));
			} else {
				iTween.MoveTo(g, iTween.Hash(
					"time", 0.25f,
					"islocal", true,
					"position", Vector3.zero,
					"easetype", iTween.EaseType.easeOutSine
				));
			}
			
		} else {
			t.position = tap;
		}
	}
	
	void MouseDown() {
		// A part in its slot stays placed, so no slot counts twice.
		if(t.parent.GetComponent<TrainingGarageEngineRepairSlot>() != null) return;
		downState = true;
		iTween.Stop(g);
	}
}
