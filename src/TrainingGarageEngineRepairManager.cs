/*
 * Sets up the drag-and-drop engine puzzle and ends it when both sides are complete. Initialize
 * shuffles the slot prefabs and places a light and slots on each side. Depending on difficulty, it
 * docks some blocks for the player and pre-places the rest in slots with matching tags. Each
 * filled slot raises a side counter through HandleLeftShapes or HandleRightShapes. CheckOk lights
 * a side at three and starts EndingSequence when both sides reach three. EndingSequence preloads
 * the zoom room, records the fix in the registry, closes the spotlight and then activates the
 * scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TrainingGarageEngineRepairManager : MonoBehaviour {
	
	//-- editable fields ------------------------
	
	public Transform[] dockPositions;
	public TrainingGarageEngineRepairSlot[] slotPrefabs;
	public Transform[] blockPrefabs;
	public Transform[] leftShapeCells;
	public Transform[] rightShapeCells;
	
	public TrainingGarageEngineRepairLight lightPrefab;
	
	public SpotLightSimulator spotLight;
	
	public GameObject winVFX;
	public GameObject UI;
	
	public AudioClip zoomIn;
	public AudioClip zoomOut;
	
	//-- *editable fields -----------------------
	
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
	}
	
	void Initialize() {
		// A static shared by the slot class; this scene sets it to 0 before any slot is created.
		TrainingGarageEngineRepairSlot.depth = 0;
		
		Array.Sort(slotPrefabs, (TrainingGarageEngineRepairSlot a, TrainingGarageEngineRepairSlot b) => {return UnityEngine.Random.Range(-1, 2);});
		
		// sp chooses the cell that holds the light, and the slot loop skips that cell by shifting
		// indexes at or past sp up by one; with sp = 1, i = 0, 1, 2 use cells 0, 2, 3.
		int sp = UnityEngine.Random.Range(0, 4);
		if(lightPrefab != null)
			leftLight = Instantiate(lightPrefab, leftShapeCells[sp].position, Quaternion.identity) as TrainingGarageEngineRepairLight;
		
		for(int i=0; i < leftShapeCells.Length-1; i++) {
			
			TrainingGarageEngineRepairSlot tmp = Instantiate(slotPrefabs[i], leftShapeCells[i < sp ? i : i+1].position, Quaternion.Euler(0f, 0f, slotPrefabs[i].GetAngle(i < sp ? i : i+1))) as TrainingGarageEngineRepairSlot;
			tmp.OnSlotFilled += HandleLeftShapes;
		}
		
		
		sp = UnityEngine.Random.Range(0, 4);
		if(lightPrefab != null)
			rightLight = Instantiate(lightPrefab, rightShapeCells[sp].position, Quaternion.identity) as TrainingGarageEngineRepairLight;
		
		for(int i=0; i < leftShapeCells.Length-1; i++) {
			
			// The right side reads slotPrefabs from index 3, so the two sides take different
			// prefabs from the shuffled array.
			TrainingGarageEngineRepairSlot tmp = Instantiate(slotPrefabs[3 + i], rightShapeCells[i < sp ? i : i+1].position, Quaternion.Euler(0f, 0f, slotPrefabs[3 + i].GetAngle(i < sp ? i : i+1))) as TrainingGarageEngineRepairSlot;
			tmp.OnSlotFilled += HandleRightShapes;
		}
		
		Array.Sort(blockPrefabs, (Transform a, Transform b) => {return UnityEngine.Random.Range(-1, 2);});
		
		Transform spawn;
		int cutoff;
		// Below difficulty B, 2 blocks go to the docks; below C, 3; otherwise 6. Blocks past the
		// cutoff are pre-placed in their slots.
		if (TrainingGarageRegistry.eFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_B)
			cutoff = 2;
		else if(TrainingGarageRegistry.eFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C)
			cutoff = 3;
		else
			cutoff = 6;
		
		// Bounded by the shorter array, so no block lacks a dock or a dock lacks a block.
		for(int i=0; i < Mathf.Min(dockPositions.Length, blockPrefabs.Length); i++) {
			
			if(i < cutoff) {
				Transform tmp = blockPrefabs[i];
				Vector3 spPos = dockPositions[i].position;
				Quaternion spRot = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360f));
				// The dock takes the same random angle as the block it parents.
				dockPositions[i].rotation = spRot;
				
				spawn = Instantiate(tmp, spPos, spRot) as Transform;
				spawn.parent = dockPositions[i];
				spawn.localScale = Vector3.one * 0.5f;
				
			} else {
				
				// Each pre-placed block goes into the first object found with its own tag, is
				// parented to that slot and marks the slot filled.
				TrainingGarageEngineRepairSlot auxSlot = GameObject.FindWithTag(blockPrefabs[i].tag).GetComponent<TrainingGarageEngineRepairSlot>();
				spawn = Instantiate(blockPrefabs[i], auxSlot.transform.position, auxSlot.transform.rotation) as Transform;
				spawn.parent = auxSlot.transform;
				auxSlot.ForceFill();
			}
			
		}
		
		// Runs once with the counters as they stand after setup.
		CheckOk();
		
		iTween.MoveTo(UI, iTween.Hash(
			"time", 0.5f, "delay", 0.5f,
			"y", -Camera.main.orthographicSize,
			"easetype", iTween.EaseType.easeOutBounce
		));
	}
	
	void SetAperture(float aperture) {
		if(spotLight == null) return;
		
		spotLight.aperture = aperture;
	}
	
	void HandleLeftShapes() {
		++leftShapes;
		CheckOk();
	}
	
	void HandleRightShapes() {
		++rightShapes;
		CheckOk();
	}
	
	void CheckOk() {
		bool left = false, right = false;
		// The assignment sits inside the condition so left is set even when there is no light.
		if((left = leftShapes >= 3) && leftLight != null)
			leftLight.TurnOnTheLights();
		if((right = rightShapes >= 3) && rightLight != null)
			rightLight.TurnOnTheLights();
		
		if(left && right) {
			StartCoroutine(EndingSequence());
		}
	}
	
	IEnumerator EndingSequence() {
		
		// With activation held back, the load pauses at 0.9 progress, so the wait loop at the end
		// detects a finished load, and setting allowSceneActivation to true switches scenes.
		load = Application.LoadLevelAsync("TrainingGarageZoomRoom");
		load.allowSceneActivation = false;
		load.priority = 1;
		
		yield return new WaitForSeconds(1.5f);
		if(winVFX != null)
			Instantiate(winVFX, Vector3.zero, Quaternion.identity);
		iTween.MoveTo(UI, iTween.Hash(
			"time", 0.15f, "y", -3.75f,
			"easetype", iTween.EaseType.easeInSine
		));
		
		// Registry updates move EngineRepair from troubles to fixedTroubles and clear the zoom
		// target.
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
		
		while(load.progress < 0.9f)
			yield return new WaitForEndOfFrame();
		
		load.allowSceneActivation = true;
	}
}
