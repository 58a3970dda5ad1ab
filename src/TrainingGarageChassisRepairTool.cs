/*
 * Drives a draggable repair tool by the first touch. After MouseDown it follows the finger,
 * raycasting each frame at the target layer its type selects: Sprinkle targets Scratch, any other
 * type targets Dirt. A Sprinkle is pulled toward the edge of the circle it hovers over, while
 * other tools send Clean as the finger moves. On release, highlights are cleared and the tool is
 * either handed to the target through SnapTool (Sprinkle only) or tweened back by BackToDock.
 */
using UnityEngine;

public class TrainingGarageChassisRepairTool : MonoBehaviour {
	
	public TrainingGarage.ChassisRepairTool toolType;
	public AnimationCurve snapLerp;
	public SpriteRenderer toolSprite;
	public ParticleSystem vfx;
	public TrainingGarageChassisRepairTool otherTool;
	[HideInInspector] public Animator animator;
	public Sprite downStateSprite, upStateSprite;
	
	/// <summary>
	/// Set by MouseDown and cleared on release; Update does nothing while it is false.
	/// </summary>
	bool downState;
	RaycastHit2D hit;
	Vector3 originalLocalPosition = Vector3.zero;
	Transform originalParent;
	int originalSortingOrder;
	SpriteRenderer sprite;
	Sprite idleStateSprite;
	
	Transform t;
	/// <summary>
	/// Reused every frame instead of allocating new vectors.
	/// </summary>
	Vector2 cacheV20 = new Vector2(), cacheV21 = new Vector2();
	
	/// <summary>
	/// Stores the parent, local position and sorting order that release and BackToDock restore.
	/// </summary>
	void Awake() {
		t = transform;
		originalParent = t.parent;
		originalLocalPosition = t.localPosition;
		originalSortingOrder = toolSprite.sortingOrder;
		animator = GetComponentInChildren<Animator>();
		sprite = GetComponentInChildren<SpriteRenderer> ();
		
		if (sprite != null) {
			idleStateSprite = sprite.sprite;
		}
	}
	
	void Update() {
		if(!downState) return;
		
		// Release is detected by no touches at all, or by the first touch ending or being
		// cancelled.
		if (Input.touches.Length == 0 || Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled) {
			downState = false;
			
			foreach(GameObject i in GameObject.FindGameObjectsWithTag(toolType == TrainingGarage.ChassisRepairTool.Sprinkle ? "Scratch" : "Dirt")) {
				i.SendMessage("SetHighlight",false,SendMessageOptions.DontRequireReceiver);
			}
			
			toolSprite.sortingOrder = originalSortingOrder;
			
			if (Input.touches.Length == 0) {
				BackToDock();
				return;
			}
			
			cacheV20 = (Vector2)Camera.main.ScreenToWorldPoint(Input.touches[0].position);
				// A linecast from a point to itself acts as a point test, limited to the one layer
				// the tool targets.
				hit = Physics2D.Linecast(cacheV20,cacheV20,1 << LayerMask.NameToLayer(toolType == TrainingGarage.ChassisRepairTool.Sprinkle ? "Scratch" : "Dirt"));
				
				if(hit) {
					
					
					TrainingGarageDirtOrScratch water = hit.collider.GetComponent<TrainingGarageDirtOrScratch>();
					SetBubbles((toolType == TrainingGarage.ChassisRepairTool.Hammer));
					
					// Only a Sprinkle released over a repair target is handed to it; every other
					// release returns to the dock.
					if (water != null && toolType == TrainingGarage.ChassisRepairTool.Sprinkle) {
						water.SnapTool(this);
					}
					else {
						BackToDock();
					}
				}
				else {
					
					BackToDock();
				} 
			
			
			return;
			
		}
		
		if (Input.touches.Length == 0) return;
		
		cacheV20 = (Vector2)Camera.main.ScreenToWorldPoint(Input.touches[0].position);

			hit = Physics2D.Linecast(cacheV20,cacheV20,1 << LayerMask.NameToLayer(toolType == TrainingGarage.ChassisRepairTool.Sprinkle ? "Scratch" : "Dirt"));
		
		
		
		if(hit) {
			if(hit.collider.GetComponent<TrainingGarageDirtOrScratch>() != null) {
				// The effect stays on while the hovered target's fill is above 0.
				SetBubbles(hit.collider.GetComponent<TrainingGarageDirtOrScratch>().fill > 0f);
				
				if(toolType == TrainingGarage.ChassisRepairTool.Sprinkle) {
					
					// Needs a CircleCollider2D on the target. The tool lerps from the circle
					// centre toward the edge point in the finger's direction, weighted by snapLerp
					// at finger distance over radius. For example, with radius 1 and the finger
					// 0.5 away, the curve is evaluated at 0.5.
					cacheV21 = cacheV20  - (Vector2)hit.collider.transform.position;
					float radius = ((CircleCollider2D)hit.collider).radius;
					float an = Mathf.Atan2(cacheV21.y,cacheV21.x);
					
					cacheV21 = (Vector2)hit.collider.transform.position;
					
					
					t.position = Vector3.Lerp((Vector3)cacheV21,(Vector3)(cacheV21 + (new Vector2(radius*Mathf.Cos(an), radius*Mathf.Sin(an))))  , snapLerp.Evaluate(Vector2.Distance(cacheV21,cacheV20)/(new Vector2(radius*Mathf.Cos(an), radius*Mathf.Sin(an))).magnitude));
					
				}
				else {
					// Non-Sprinkle tools follow the finger exactly and send Clean only on frames
					// where the touch moved.
					t.position = (Vector3) cacheV20;
					
					if (Input.touches[0].deltaPosition.magnitude > 0f) {
						hit.collider.SendMessage("Clean",SendMessageOptions.DontRequireReceiver);
					}
					
					hit.collider.SendMessage("SetHighlight", false, SendMessageOptions.DontRequireReceiver);
				}
			}
			else {
				SetBubbles(false);
				t.position = (Vector3) cacheV20;
			}
		}
		else {
			SetBubbles(false);
			t.position = (Vector3) cacheV20;
		}
	}
	
	/// <summary>
	/// Public so the other tool can dock this one. Resets the sprite, notifies parents with
	/// Deactivate, stops the effect, reparents, re-enables the collider and tweens back to the
	/// stored local position over 0.5 s.
	/// </summary>
	public void BackToDock() {
		
		if(sprite != null) 
		sprite.sprite = idleStateSprite;
		
		SendMessageUpwards("Deactivate", SendMessageOptions.DontRequireReceiver);
		
		if (vfx != null) {
			vfx.Stop();
		}
		t.parent = originalParent;
		animator.Play (toolType == TrainingGarage.ChassisRepairTool.Sprinkle ? "hammer_idle" : "sponge_idle");
		
		collider2D.enabled = true;
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.5f, "position", originalLocalPosition, "islocal", true));
	}
	
	void MouseDown() {
		downState = true;
		// The +100 lifts the tool above other sprites while dragged; release restores the stored
		// original instead of subtracting.
		toolSprite.sortingOrder += 100;
		if(otherTool != null) otherTool.BackToDock();
		
		foreach(GameObject i in GameObject.FindGameObjectsWithTag(toolType == TrainingGarage.ChassisRepairTool.Sprinkle ? "Scratch" : "Dirt")) {
			i.SendMessage("SetHighlight",true,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// A Sprinkle with an animator switches animation states; otherwise the particle effect is
	/// started or stopped only when its state actually changes.
	/// </summary>
	void SetBubbles(bool active = true) {
		
		if (toolType == TrainingGarage.ChassisRepairTool.Sprinkle && animator != null) {
			animator.Play(active? "hammer_hit" : "hammer_idle");
		}
		else if (vfx != null) {
			if (active) {
				if (!vfx.isPlaying) vfx.Play();
			}
			else {
				if (vfx.isPlaying) vfx.Stop();
			}
		}
	}
	
	void SetStateSprite(bool down) {
	}
	
	
	
	
}
