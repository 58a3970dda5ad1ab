/*
 * Tracks two fingers by finger id through a per-frame state machine and lets them resize and
 * rotate a sticker. A pinch counts only when raycasts from both fingers, filtered by layerMask,
 * hit the same object tagged "Character". At that point the sticker's UITexture size, position and
 * the finger angle are recorded. While the pinch lasts, each move scales the sticker by the ratio
 * of current to starting finger distance and turns it by the change in finger angle. Lifting the
 * first finger restarts the search, lifting the second waits for a new second finger, and player
 * mode or disabled multitouch drops the pinch.
 */
using UnityEngine;

public class PinchToZoom : MonoBehaviour 
{
	/// <summary>
	/// Stages of the pinch; ValidatePinch is left after a single frame, toward PinchUpdate,
	/// InvalidPinch or a search state when a finger is gone.
	/// </summary>
	private enum PinchState
	{
		LookForFirstTouch,
		LookForSecondTouch,
		ValidatePinch,
		InvalidPinch,
		PinchStart,
		PinchUpdate
	}

	public LayerMask layerMask;

	private bool pinchDetected;
	private bool wrongTouch;
	private UITexture lastHitSticker;
	private SCAsset scAssetComponent;
	/// <summary>
	/// Sticker height and width at pinch start; every resize multiplies these rather than the
	/// current size, so scaling does not compound from frame to frame.
	/// </summary>
	private float hRef;
	private float wRef;
	private Vector3 posRef;
	/// <summary>
	/// Finger angle in degrees at the last processed move; rotation is applied as the difference
	/// from it.
	/// </summary>
	private float angleRef;
	private float angleCurr;
	private float firstTouchDistance;
	private float currentTouchDistance;
	/// <summary>
	/// Current over starting finger distance, e.g. fingers 200 px apart at start and 300 px now
	/// give 1.5.
	/// </summary>
	private float pinchK = 1f;

	private StoryEditor editor;
	private UIDragResize pinchTLbtn;
	private UIDragResize pinchBRbtn;
	private PinchState state;

	/// <summary>
	/// Unity finger ids, which stay with a finger while the order of Input.touches changes.
	/// </summary>
	private int firstTouchId;
	private int secondTouchId;

	// Use this for initialization
	void Start ()
	{
		editor = GetComponent<StoryEditor>();
		lastHitSticker = null;
		state = PinchState.LookForFirstTouch;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// No editing happens in player mode, so any pinch in progress is dropped.
		if (editor.playerMode)
		{
			state = PinchState.LookForFirstTouch;	
			return;
		}

		// Finger ids are looked up in Input.touches, whose order does not follow them.
		int first = TouchIndex(firstTouchId);
		int second = TouchIndex(secondTouchId);

		// process input
		if (Input.multiTouchEnabled)
		{
			// Pinch Detection
			switch (state)
			{
				// Are we looking for the first touch?
				case PinchState.LookForFirstTouch:
					// Look until we find a begin
					foreach (Touch touch in Input.touches) 
					{
	     				// Takes the first touch that begins this frame; its finger id becomes the
	     				// pinch's first finger.
	     				if (touch.phase == TouchPhase.Began) 
						{
							firstTouchId = touch.fingerId;
					
							// Found the first touch, so we can start looking for a second touch
							state = PinchState.LookForSecondTouch;
							break;
						}
	 				}
					break;
					
				case PinchState.LookForSecondTouch:
					// The first touch must still be there	
					if (Input.touchCount <= first ||
					    Input.touches[first].phase == TouchPhase.Ended ||
					    Input.touches[first].phase == TouchPhase.Canceled)
					{
						// The first finger lifted or vanished before a second one arrived, so the
						// search starts over.
						state = PinchState.LookForFirstTouch;
					}
					else
					{
						// Look until we find a begin (not the same as the first touch)
						foreach (Touch touch in Input.touches) 
						{
							// Skipping the first finger keeps it from also being taken as the
							// second.
							if (touch.fingerId == firstTouchId)
							{
								continue;
							}

							if (touch.phase == TouchPhase.Began)
							{
								secondTouchId = touch.fingerId;
								
								// Found the second touch, so we can start looking to validate pinch
								state = PinchState.ValidatePinch;
								break;
							}
						}
					}
					break;
					
				case PinchState.ValidatePinch:
					// The first touch must still be there
					if (Input.touchCount <= first ||
						Input.touches[first].phase == TouchPhase.Ended ||
						Input.touches[first].phase == TouchPhase.Canceled)
					{
						state = PinchState.LookForFirstTouch;
						break;
					}
					
					// The second touch must still be there
					if (Input.touchCount <= second ||
						Input.touches[second].phase == TouchPhase.Ended ||
						Input.touches[second].phase == TouchPhase.Canceled)
					{
						// Only the second finger is gone, so the first is kept and a new second
						// finger is awaited.
						state = PinchState.LookForSecondTouch;
						break;
					}

					// Raycasting
					RaycastHit[] hitsFirstTouch = Physics.RaycastAll(Camera.main.ScreenPointToRay((Vector3)Input.touches[first].position), 
					                                                 Mathf.Infinity, layerMask);
					RaycastHit[] hitsSecondTouch = Physics.RaycastAll(Camera.main.ScreenPointToRay((Vector3)Input.touches[second].position), 
					                                                  Mathf.Infinity, layerMask);
					
					// Both rays must hit the very same Character object, compared by instance id.
					foreach (RaycastHit rhFT in hitsFirstTouch)
					{
						if (rhFT.collider.gameObject.tag == "Character")
						{
							foreach (RaycastHit rhST in hitsSecondTouch)
							{
								if (rhST.collider.gameObject.tag == "Character" &&
								    rhFT.collider.gameObject.GetInstanceID() == rhST.collider.gameObject.GetInstanceID())
								{
									// The SCAsset is taken from the hit object or its parents,
									// falling back to the hit object itself; its assetUITex, or
									// else a UITexture on it, is the sticker that gets resized.
									scAssetComponent = rhFT.collider.gameObject.GetComponentInParent<SCAsset>() ?? rhFT.collider.gameObject.GetComponent<SCAsset>();
									lastHitSticker = scAssetComponent.assetUITex ?? scAssetComponent.GetComponent<UITexture>();
									hRef = lastHitSticker.height;
									wRef = lastHitSticker.width;
						
									// The starting distance is the base of pinchK, and the
									// starting angle runs from the first finger toward the second
									// via Atan2, in degrees.
									firstTouchDistance = Vector2.Distance(Input.touches[first].position, Input.touches[second].position);
									posRef = lastHitSticker.transform.position;
									angleRef = Mathf.Atan2(Input.touches[second].position.y - Input.touches[first].position.y, 
								                           Input.touches[second].position.x - Input.touches[first].position.x) * Mathf.Rad2Deg;
									state = PinchState.PinchUpdate;
									// Returning skips the InvalidPinch assignment below.
									return;
								}
							}
						}
					}
						
					// The fingers are not on a shared Character, so they are ignored until one
					// lifts.
					state = PinchState.InvalidPinch;
					break;

				case PinchState.InvalidPinch:
					// The first touch must still be there
					if (Input.touchCount <= first ||
						Input.touches[first].phase == TouchPhase.Ended ||
						Input.touches[first].phase == TouchPhase.Canceled)
					{
						state = PinchState.LookForFirstTouch;
						break;
					}

					// The second touch must still be there
					if (Input.touchCount <= second ||
						Input.touches[second].phase == TouchPhase.Ended ||
						Input.touches[second].phase == TouchPhase.Canceled)
					{
						state = PinchState.LookForSecondTouch;
						break;
					}
					// Both fingers are still down, so the state stays invalid and sliding onto a
					// sticker later does not start a pinch.
					break;
				
				case PinchState.PinchUpdate:
					
					if (Input.touchCount <= first ||
						Input.touches[first].phase == TouchPhase.Ended ||
						Input.touches[first].phase == TouchPhase.Canceled)
					{
						state = PinchState.LookForFirstTouch;
						break;
					}
					
					if (Input.touchCount <= second ||
						Input.touches[second].phase == TouchPhase.Ended ||
						Input.touches[second].phase == TouchPhase.Canceled)
					{
						state = PinchState.LookForSecondTouch;
						break;
					}

					// Size and angle are recomputed only on frames where at least one finger
					// moved.
					if (Input.touches[first].phase == TouchPhase.Moved ||
					    Input.touches[second].phase == TouchPhase.Moved)
					{
						currentTouchDistance = Vector2.Distance(Input.touches[first].position, Input.touches[second].position);
						pinchK = currentTouchDistance/firstTouchDistance;
				
						// Only the dimension the aspect ratio is based on is set; the other is
						// left to the widget.
						if (lastHitSticker.keepAspectRatio == UIWidget.AspectRatioSource.BasedOnHeight)
						{
							int candidateH = Mathf.CeilToInt(hRef * pinchK);
							// The upper limit is the texture's own height when smaller than the
							// screen, else three quarters of the screen, e.g. 810 for a 2000 px
							// texture on a 1080 px screen. With hRef 400, pinchK 1.5 gives 600,
							// which passes; pinchK 0.2 gives 80, raised to 100.
							int maxAvailableH = (lastHitSticker.mainTexture.height < Screen.height) ? lastHitSticker.mainTexture.height : (int)(Screen.height * 0.75f);
			
							// Keep the sticker size limited
							candidateH = Mathf.Clamp(candidateH, 100, maxAvailableH);

							lastHitSticker.height = candidateH;
						}
						else
						{
							int candidateW = Mathf.CeilToInt(wRef * pinchK);
							// The same limit applies to width, e.g. a 1920 px wide screen and a
							// wider texture cap the width at 1440.
							int maxAvailableW = (lastHitSticker.mainTexture.width < Screen.width) ? lastHitSticker.mainTexture.width : (int)(Screen.width * 0.75f);
							
							// Keep the sticker size limited
							candidateW = Mathf.Clamp(candidateW, 100, maxAvailableW);
							
							lastHitSticker.width = candidateW;
						}

						// Lets the SCAsset react to the new sticker size before the rotation step.
						scAssetComponent.AdaptCollider();
				
						// Rotation
						angleCurr = Mathf.Atan2(Input.touches[second].position.y - Input.touches[first].position.y, 
						                        Input.touches[second].position.x - Input.touches[first].position.x) * Mathf.Rad2Deg;
						// The delta is per frame because angleRef is reset just below; e.g. 30°
						// before and 45° now turn the sticker 15° and make 45° the new reference.
						float angleDelta = angleCurr - angleRef;
						lastHitSticker.transform.Rotate(0f, 0f, angleDelta);
						angleRef = Mathf.Atan2(Input.touches[second].position.y - Input.touches[first].position.y, 
						                       Input.touches[second].position.x - Input.touches[first].position.x) * Mathf.Rad2Deg;
					
						// The sticker is put back where it stood when the pinch began, so the
						// pinch never moves it.
						lastHitSticker.transform.position = posRef;
					}
					break;

				default:
					break;
			}
		}
		else
		{
			// Without multitouch no pinch is possible, so the machine waits at its start.
			state = PinchState.LookForFirstTouch;
		}

	}

	// The place in Input.touches of the touch with this finger id, or touchCount when the finger is up.
	int TouchIndex(int fingerId)
	{
		Touch[] touches = Input.touches;
		for (int i = 0; i < touches.Length; i++)
		{
			if (touches[i].fingerId == fingerId)
				return i;
		}
		// Returning touchCount lets the callers' "touchCount <= index" guards treat a lifted
		// finger as gone instead of indexing past the array.
		return touches.Length;
	}
}
