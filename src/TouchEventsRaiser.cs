/*
 * Turns the first touch into MouseDown, MouseUp and MouseMove messages for the collider in
 * touchElements under it, using either a 3D raycast or a 2D point test. The listeners, grips,
 * radio elements and input boxes here react to these messages. A shared static camera converts
 * screen positions.
 */
using UnityEngine;

public class TouchEventsRaiser : MonoBehaviour {

	public LayerMask touchElements;
	public bool use3dPhysics = false;
	/// <summary>
	/// Static, so all instances share one camera; Awake and Update fall back to Camera.main when it
	/// is unset.
	/// </summary>
	public static Camera referenceCamera = null;

	private Ray ray;
	private RaycastHit2D hit;
	private RaycastHit hit3;
	private Vector2 tap = new Vector2();

	void Awake () {
		referenceCamera = referenceCamera  ?? Camera.main;
	}
	
	void Update () {

		if(referenceCamera == null)
			referenceCamera = Camera.main;

		// Only began touches are gated by Registry.checkMouse and the loading check; Ended,
		// Canceled and Moved messages are sent regardless.
		if(Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Began && Registry.checkMouse)
		{
			//Don't raise touch events when loading....
			if(UIMKInteraction.instance.isLoading)
				return;

			if(use3dPhysics)
			{
				this.ray = TouchEventsRaiser.referenceCamera.ScreenPointToRay(Input.touches[0].position);
				if(Physics.Raycast(this.ray, out this.hit3, Mathf.Infinity, this.touchElements))
					this.hit3.collider.SendMessage("MouseDown", this.hit3, SendMessageOptions.DontRequireReceiver);
			}

			else{
				this.tap = TouchEventsRaiser.referenceCamera.ScreenToWorldPoint(Input.touches[0].position);
				// A linecast from a point to itself finds the 2D collider at that world point, and
				// the if relies on the hit's conversion to bool.
				if(this.hit = Physics2D.Linecast(tap, tap, this.touchElements))
					this.hit.collider.SendMessage("MouseDown", this.hit, SendMessageOptions.DontRequireReceiver);
			}
		}

		else if(Input.touches.Length > 0 && (Input.touches[0].phase ==TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled))
		{
			// A release over a different element sends MouseUp to that element, whose press flag
			// is unset, so no click is raised.
			if(use3dPhysics)
			{
				this.ray = TouchEventsRaiser.referenceCamera.ScreenPointToRay(Input.touches[0].position);
				if(Physics.Raycast(this.ray, out this.hit3, Mathf.Infinity, this.touchElements)){
					this.hit3.collider.SendMessage("MouseUp", this.hit3, SendMessageOptions.DontRequireReceiver);
				}
			}

			else{
				this.tap = TouchEventsRaiser.referenceCamera.ScreenToWorldPoint(Input.touches[0].position);
				if(this.hit = Physics2D.Linecast(tap, tap, this.touchElements))
					this.hit.collider.SendMessage("MouseUp", this.hit, SendMessageOptions.DontRequireReceiver);
			}
		}

		else if(Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Moved){

			// Move messages go to whatever collider is under the finger now, not to the element
			// that was pressed.
			if(use3dPhysics)
			{
				this.ray = TouchEventsRaiser.referenceCamera.ScreenPointToRay(Input.touches[0].position);
				if(Physics.Raycast(this.ray, out this.hit3, Mathf.Infinity, this.touchElements))
					this.hit3.collider.SendMessage("MouseMove", this.hit3 , SendMessageOptions.DontRequireReceiver);
			}

			else{
				this.tap = TouchEventsRaiser.referenceCamera.ScreenToWorldPoint(Input.touches[0].position);
				if(this.hit = Physics2D.Linecast(tap, tap, this.touchElements))
					this.hit.collider.SendMessage("MouseMove", this.hit, SendMessageOptions.DontRequireReceiver);
			}
		}

	}

}
