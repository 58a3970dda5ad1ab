/*
 * Runs the tilt version of the engine puzzle, where loose blocks move under physics inside walls
 * sized to the camera. Setup places lights and slots on each side as in the drag version. Blocks
 * past the difficulty cutoff are pre-placed as kinematic, disabled shapes, and the rest are
 * queued. HandlePiecePostioned releases up to three queued blocks at a time by lowering the south
 * wall and tweening it back up, and it runs again from each block's OnPositioned. Slot fill and
 * empty events raise and lower the side counters, and CheckOk ends the game through
 * EndingSequence.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TrainingGarageEngineRepairManagerAccelerometer : MonoBehaviour {

	//-- editable fields ------------------------
	
	public BoxCollider2D wallN;
	public BoxCollider2D wallW;
	public BoxCollider2D wallE;
	public BoxCollider2D wallS;
	
	public TrainingGarageEngineRepairSlot[] slotPrefabs;
	public Transform[] blockPrefabs;
	public Transform[] leftShapeCells;
	public Transform[] rightShapeCells;
	
	public TrainingGarageEngineRepairLight lightPrefab;
	
	public SpotLightSimulator spotLight;
	
	public GameObject winVFX;
	
	public AudioClip zoomIn;
	public AudioClip zoomOut;
	
	public GameObject tutorial;

	public TouchEventsRaiser touchEventsRaiser;
	
	//-- *editable fields -----------------------	
	
	Queue<Transform> remaningBlocks = new Queue<Transform>();
	
	/// <summary>
	/// Blocks in the current batch still to be positioned. It starts at 0, so the first call from
	/// Initialize decrements it to -1 and releases a batch.
	/// </summary>
	float rushCount = 0;
	
	int leftShapes = 0;
	int rightShapes = 0;
	
	TrainingGarageEngineRepairLight leftLight = null, rightLight = null;
	AsyncOperation load;
	
	void Start () {
		Initialize();
		
		iTween.ValueTo(gameObject, iTween.Hash(
			"time", 0.5f,
			"delay", 0.5f,
			"from", 0f,
			"to", 1f,
			"onupdate", "SetAperture"
		));
		
		if(zoomOut != null)
			AudioSource.PlayClipAtPoint(zoomOut, Vector3.zero);
		if(tutorial != null && TrainingGarageRegistry.eFixes > 0)
			Destroy(tutorial);
	}
	
	void Initialize() {
		// The viewport corners give the world x of the screen edges; Min and Max keep the west and
		// east walls ordered whichever value is larger.
		float camXLeft = Camera.main.ViewportToWorldPoint(Vector2.zero).x;
		float camXRight = Camera.main.ViewportToWorldPoint(Vector2.one).x;
		
		Vector3 tmp = wallW.transform.position;
		tmp.x = Mathf.Min(camXLeft, camXRight);
		wallW.transform.position = tmp;
		tmp = wallE.transform.position;
		tmp.x = Mathf.Max(camXLeft, camXRight);
		wallE.transform.position = tmp;
		// The north and south walls span the full screen width and are one unit tall.
		wallS.size = wallN.size = new Vector2(Mathf.Max(camXLeft, camXRight) - Mathf.Min(camXLeft, camXRight), 1f);
		
		TrainingGarageEngineRepairSlot.depth = 10;
		
		Array.Sort(slotPrefabs, (TrainingGarageEngineRepairSlot a, TrainingGarageEngineRepairSlot b) => {return UnityEngine.Random.Range(-1, 2);});
		
		int sp = UnityEngine.Random.Range(0, 4);
		if(lightPrefab != null)
			leftLight = Instantiate(lightPrefab, leftShapeCells[sp].position, Quaternion.identity) as TrainingGarageEngineRepairLight;
		
		for(int i=0; i < leftShapeCells.Length-1; i++) {
			
			TrainingGarageEngineRepairSlot slot = Instantiate(slotPrefabs[i], leftShapeCells[i < sp ? i : i+1].position, Quaternion.Euler(0f, 0f, slotPrefabs[i].GetAngle(i < sp ? i : i+1))) as TrainingGarageEngineRepairSlot;
			slot.OnSlotFilled += HandleLeftShapes;
			// Emptying a slot lowers its side's counter, so a block that leaves its slot stops
			// counting.
			slot.OnSlotEmptied += ResetLeftShape;
		}
		
		
		sp = UnityEngine.Random.Range(0, 4);
		if(lightPrefab != null)
			rightLight = Instantiate(lightPrefab, rightShapeCells[sp].position, Quaternion.identity) as TrainingGarageEngineRepairLight;
		
		for(int i=0; i < leftShapeCells.Length-1; i++) {
			
			TrainingGarageEngineRepairSlot slot = Instantiate(slotPrefabs[3 + i], rightShapeCells[i < sp ? i : i+1].position, Quaternion.Euler(0f, 0f, slotPrefabs[3 + i].GetAngle(i < sp ? i : i+1))) as TrainingGarageEngineRepairSlot;
			slot.OnSlotFilled += HandleRightShapes;
			slot.OnSlotEmptied += ResetRightShape;
		}
		
		Array.Sort(blockPrefabs, (Transform a, Transform b) => {return UnityEngine.Random.Range(-1, 2);});
		
		Transform spawn;
		
		int cutoff = 6;
		if (TrainingGarageRegistry.eFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_B)
			cutoff = 2;
		else if(TrainingGarageRegistry.eFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C)
			cutoff = 3;
		
		
		// Pre-placed blocks are made kinematic and their shapes disabled so they stay fixed in
		// their slots.
		for (int i = cutoff; i < blockPrefabs.Length; i++) {
			TrainingGarageEngineRepairSlot auxSlot = GameObject.FindWithTag(blockPrefabs[i].tag).GetComponent<TrainingGarageEngineRepairSlot>();
			spawn = Instantiate(blockPrefabs[i], auxSlot.transform.position, auxSlot.transform.rotation) as Transform;
			spawn.parent = auxSlot.transform;
			spawn.rigidbody2D.isKinematic = true;
			spawn.gameObject.GetComponent<TrainingGarageEngineRepairShapeAccelerometer>().DisableShape();
			auxSlot.ForceFill();
		}
		
		// The first cutoff shuffled blocks wait in order for release.
		for (int i = 0; i < cutoff; i++) {
			remaningBlocks.Enqueue(blockPrefabs[i]);
		}
		
		HandlePiecePostioned();
		
		CheckOk();
	}
	
	void SetAperture(float aperture) {
		if(spotLight == null) return;
		
		spotLight.aperture = aperture;
	}
	
	void HandleLeftShapes() {
		++leftShapes;
		CheckOk();
	}
	
	void ResetLeftShape() {
		--leftShapes;
	}
	
	void HandleRightShapes() {
		++rightShapes;
		CheckOk();
	}
	
	void ResetRightShape() {
		--rightShapes;
	}
	
	void HandlePiecePostioned() {
		--rushCount;
		// A new batch is released only when every block of the previous one has been positioned.
		// With cutoff 6, the first call releases 3 and rushCount becomes 3. Three positionings
		// bring it to 0 and release the last 3; after those, the empty queue stops further
		// releases.
		if(rushCount <= 0 && remaningBlocks.Count > 0) {
			rushCount = Mathf.Min(remaningBlocks.Count, 3);
			
			// Blocks spawn one unit above the lowered wall, at x = -1, 0 and 1 for i = 0, 1 and 2.
			// The wall then tweens back up by one unit over one second.
			wallS.transform.position += Vector3.down;
			
			for (int i = 0; i < 3 && remaningBlocks.Count > 0; i++) {
				Transform auxT = remaningBlocks.Dequeue();
				TrainingGarageEngineRepairShapeAccelerometer auxS = (Instantiate(auxT, new Vector3((i % 3 == 0? -1f : (i % 3 == 1 ? 0f : 1f)), wallS.transform.position.y + 1, 0), Quaternion.identity) as Transform).GetComponent<TrainingGarageEngineRepairShapeAccelerometer>();
				auxS.OnPositioned += HandlePiecePostioned;
				auxS.rigidbody2D.isKinematic = false;
			}
			iTween.MoveBy(wallS.gameObject, Vector3.up, 1f);
		}
	}
	
	void CheckOk() {
		bool left = false, right = false;
		if((left = leftShapes >= 3) && leftLight != null)
			leftLight.TurnOnTheLights();
		if((right = rightShapes >= 3) && rightLight != null)
			rightLight.TurnOnTheLights();
		
		if(left && right) {
			StartCoroutine(EndingSequence());
		}
	}
	
	IEnumerator EndingSequence() {
		
		// Counters can fall and rise again, so CheckOk may start this more than once; an ongoing
		// level load makes later runs return at once.
		if(Application.isLoadingLevel)
			yield break;
		
		// Removing the touch source stops further input during the ending.
		if(touchEventsRaiser != null)
			Destroy(touchEventsRaiser);
		
		load = Application.LoadLevelAsync("TrainingGarageZoomRoom");
		load.allowSceneActivation = false;
		load.priority = 1;
		
		yield return new WaitForSeconds(1.5f);
		if(winVFX != null)
			Instantiate(winVFX, Vector3.zero, Quaternion.identity);
		
		TrainingGarageRegistry.zoomRoomTarget = TrainingGarage.Game.None;
		TrainingGarageRegistry.troubles.Remove(TrainingGarage.Game.EngineRepair);
		TrainingGarageRegistry.fixedTroubles.Add(TrainingGarage.Game.EngineRepair);
		
		yield return new WaitForSeconds(1.5f);
		
		if(zoomIn != null)
			AudioSource.PlayClipAtPoint(zoomIn, Vector3.zero);
		iTween.ValueTo(gameObject, iTween.Hash(
			"time", 0.5f,
			"from", 1f,
			"to", 0f,
			"onupdate", "SetAperture"
		));
		
		yield return new WaitForSeconds(0.65f);
		
		// With activation held back, loading stops at 0.9 progress, so this loop waits until the
		// scene is ready to activate.
		while(load.progress < 0.9f)
			yield return new WaitForEndOfFrame();
		
		load.allowSceneActivation = true;
	}
}
