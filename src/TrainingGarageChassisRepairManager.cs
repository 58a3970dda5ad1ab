/*
 * Runs a chassis-repair minigame: the claws lower a new car onto the anchor, random free slots on
 * it get two dirt patches and, at higher fix counts, two scratches, and each fix arrives through
 * the patch's OnProblemSolved event. When both counters reach 2, EndingSequence moves the tools
 * aside, plays the win effect and updates the registry, then either carries the car out and loads
 * the exit scene or shows the remaining troubles. Entrance is gated by the moving flag, so claw
 * sequences run one at a time. iTween drives the cogwheel and warning light through the
 * SetCogwheelSpeed and SetLightIntensity callbacks.
 */
using UnityEngine;
using System.Collections;

public class TrainingGarageChassisRepairManager : TrainingGarageGameManager {
	
	/// <summary>
	/// World-space Y targets for the claws: OUT_Y is the raised position and IN_Y the lowered one
	/// where the car is dropped or picked up.
	/// </summary>
	const float OUT_Y = 8f, IN_Y = 2.6f;
	
	public GameObject claws;
	public Transform carAnchor;
	public SpriteRenderer warnLight;
	public ConstantRotation cogwheel;
	public GameObject hammerIcon, sprinkleIcon;
	public ParticleSystem bubbles;
	public TrainingGarageDirtOrScratch[] dirt, scratches;
	public ScreenAnchor sprinkleTool, hammerTool;
	public Transform winFX, intermediateVFX;
	
	public AudioClip armMoveSound;
	
	/// <summary>
	/// True while an Entrance coroutine is running; a later Entrance waits until it clears.
	/// </summary>
	bool moving = false;
	Animator clawsAnimator;
	Transform carInstance;
	/// <summary>
	/// Counted up in HandleDirtOrScratchFixed; the game ends when both equal 2. scratchFixed is
	/// preset to 2 when no scratches are spawned.
	/// </summary>
	int scratchFixed, dirtFixed;
	/// <summary>
	/// Set in EndingSequence when the win effect spawns, and faded out when the car is carried
	/// away.
	/// </summary>
	Animator winFXAni;
	
	void Start() {
		// The tool field is static, so it is reset here to stop a value from an earlier run
		// carrying over.
		TrainingGarageDirtOrScratch.tool = TrainingGarage.ChassisRepairTool.None;
		clawsAnimator = claws.GetComponent<Animator> ();
		StartCoroutine (Entrance(true));		
		
	}

	/// <summary>
	/// Wrapper that starts Entrance as a coroutine.
	/// </summary>
	void EntranceSync(bool inside) {
		StartCoroutine (Entrance(inside));		
	}
	
	IEnumerator Entrance(bool inside) {
		
		// Waits for any running sequence to finish, so two sequences never drive the claws, light
		// and cogwheel at once.
		while (moving)
			yield return new WaitForEndOfFrame();
		
		moving = true;
		
		if (inside) {
			cogwheel.CCW = false;
			// Named so the endless alpha ping-pong, 0 to 1 every 0.5 s, can be stopped by
			// StopByName at the end.
			iTween.ValueTo (gameObject, iTween.Hash("name", "lightPingpong", "time", 0.5f, "from", 0f, "to", 1f, "onupdate", "SetLightIntensity", "looptype", iTween.LoopType.pingPong));
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", cogwheel.degreesPerSeconds, "to", 360f, "onupdate", "SetCogwheelSpeed"));
			
			
			
			// The car is parented to the anchor while the claws lower it, and unparented when they
			// release it.
			car = Instantiate(TrainingGarageRegistry.activeCarPrefab, carAnchor.position, Quaternion.identity) as TrainingGarageCar;
			carInstance = car.transform;
			carInstance.parent = carAnchor;
			// Wheels stay locked during transport and are unlocked only after the claws have left.
			car.lockWheels = true;
			
			
			
			// Randomly reorders the car's dirt and crack slot arrays.
			System.Array.Sort(car.dirt, delegate(Transform a, Transform b) {
				return Random.Range(-1,2);
			});
			
			
			System.Array.Sort(car.cracks, delegate(Transform a, Transform b) {
				return Random.Range(-1,2);
			});
			
			CreateDirt(2);
				
			
			// Scratches appear only once cFixes reaches the difficulty threshold. Below it,
			// scratchFixed starts at 2, so the completion check waits on the two dirt fixes alone.
			if(TrainingGarageRegistry.cFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_B) {
				CreateScratch(2);
			}
			else {
				scratchFixed = 2;
			}
			if (armMoveSound != null) AudioSource.PlayClipAtPoint(armMoveSound, Vector3.zero);
			
			// If the car has no Shadow child, Find returns null and the property access throws;
			// the empty catch lets the sequence go on. The shadow grows from 0 to full size over
			// the same 1.5 s as the claw descent.
			try {
				Transform shadow = car.transform.FindChild("Shadow");
				shadow.localScale = Vector3.zero;
				iTween.ScaleTo(shadow.gameObject, iTween.Hash("time",1.5f,"scale",Vector3.one,"easetype", iTween.EaseType.easeInOutSine));
			} 
			catch {}
			iTween.MoveTo (claws, iTween.Hash("time", 1.5f, "y", IN_Y, "easetype", iTween.EaseType.easeInOutSine));
			
			// Matches the 1.5 s claw tween, so what follows happens with the car at IN_Y.
			yield return new WaitForSeconds(1.5f);
			
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", cogwheel.degreesPerSeconds, "to", 0f, "onupdate", "SetCogwheelSpeed"));
			
			yield return new WaitForSeconds(0.5f);
			
			// Unparenting before the claws open leaves the car on the anchor when they rise; the
			// 0.1 drop and the punch on the anchor make the landing bounce.
			carInstance.parent = null;
			clawsAnimator.Play ("claws_opening");
			iTween.MoveBy (carInstance.gameObject, iTween.Hash("time", 0.25f, "y", -0.1f, "easetype", iTween.EaseType.easeInSine));
			yield return new WaitForSeconds(0.25f);
			
			iTween.PunchPosition(carAnchor.gameObject, Vector3.up*-0.1f, 0.5f);
			
			cogwheel.CCW = true;
			
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", cogwheel.degreesPerSeconds, "to", 360f, "onupdate", "SetCogwheelSpeed"));
			
			if (armMoveSound != null) AudioSource.PlayClipAtPoint(armMoveSound, Vector3.zero);
			iTween.MoveTo(claws, iTween.Hash("time", 1.5f, "y", OUT_Y, "easetype", iTween.EaseType.easeInOutSine));
			yield return new WaitForSeconds(0.5f);
			clawsAnimator.Play ("claws_closing");
			
			
			yield return new WaitForSeconds(1f);
			
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", cogwheel.degreesPerSeconds, "to", 360f, "onupdate", "SetCogwheelSpeed"));
			
			// Stops the looping light tween before fading alpha from its current value to 0;
			// otherwise the loop would keep overriding the fade.
			iTween.StopByName (gameObject, "lightPingpong");
			iTween.ValueTo (gameObject, iTween.Hash("time", 0.25f, "from", warnLight.color.a, "to", 0f, "onupdate", "SetLightIntensity"));
			
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", cogwheel.degreesPerSeconds, "to", 0f, "onupdate", "SetCogwheelSpeed"));
			yield return new WaitForSeconds(0.25f);
			
			car.lockWheels = false;
			
			// The tools get Anchor(false) only after the arrival sequence has finished.
			if (sprinkleTool != null)
				sprinkleTool.Anchor(false);
			
			if (hammerTool != null)
				hammerTool.Anchor(false);
		}
		else {
			// Departure mirrors arrival: open claws come down, grab the car, and lift it and its
			// shrinking shadow out.
			if (winFXAni != null)
				winFXAni.Play ("win_vfx_fadeout");
			
			cogwheel.CCW = false;
			iTween.ValueTo (gameObject, iTween.Hash("name", "lightPingpong", "time", 0.5f, "from", 0f, "to", 1f, "onupdate", "SetLightIntensity", "looptype", iTween.LoopType.pingPong));
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", cogwheel.degreesPerSeconds, "to", 360f, "onupdate", "SetCogwheelSpeed"));
			
			car.lockWheels = true;
			clawsAnimator.Play ("claws_open");
			
			if (armMoveSound != null) AudioSource.PlayClipAtPoint(armMoveSound, Vector3.zero);
			iTween.MoveTo (claws, iTween.Hash("time", 1.5f, "y", IN_Y, "easetype", iTween.EaseType.easeInOutSine));
			yield return new WaitForSeconds(1.5f);
			
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", cogwheel.degreesPerSeconds, "to", 0f, "onupdate", "SetCogwheelSpeed"));
			yield return new WaitForSeconds(0.5f);
			// Parenting the car to the claws makes it rise with them.
			carInstance.parent = claws.transform;
			
			clawsAnimator.Play ("claws_closing");
			
			yield return new WaitForSeconds(0.25f);
			
			cogwheel.CCW = true;
			
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", cogwheel.degreesPerSeconds, "to", 360f, "onupdate", "SetCogwheelSpeed"));
			
			if (armMoveSound != null) AudioSource.PlayClipAtPoint(armMoveSound, Vector3.zero);
			
			try {
				iTween.ScaleTo(car.transform.FindChild("Shadow").gameObject, iTween.Hash("time",1.5f,"scale",Vector3.zero,"easetype", iTween.EaseType.easeInOutSine));
			} 
			catch {}
			
			iTween.MoveTo (claws, iTween.Hash("time", 1.5f, "y", OUT_Y, "easetype", iTween.EaseType.easeInOutSine));
			
			yield return new WaitForSeconds(1.5f);
			
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", cogwheel.degreesPerSeconds, "to", 360f, "onupdate", "SetCogwheelSpeed"));
			iTween.StopByName (gameObject, "lightPingpong");
			iTween.ValueTo (gameObject, iTween.Hash("time", 0.25f, "from", warnLight.color.a, "to", 0f, "onupdate", "SetLightIntensity"));
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.25f, "from", cogwheel.degreesPerSeconds, "to", 0f, "onupdate", "SetCogwheelSpeed"));
			yield return new WaitForSeconds(0.25f);
		}
		
		// Releases the gate so a waiting Entrance call can proceed.
		moving = false;
		
	}
	
	/// <summary>
	/// Places count patches one at a time; count below 1 does nothing, and once every slot is full
	/// the extra calls place nothing.
	/// </summary>
	void CreateDirt(int count) {
		if (count < 1) return;
		
		for(int i=0; i< count; i++) {
			CreateDirt();
		}
	}
	
	/// <summary>
	/// Collects the slots with no children, which are the unoccupied ones, then picks a random slot
	/// and a random prefab. Parenting the new patch to its slot marks that slot as taken for later
	/// calls. It returns without spawning when there are no prefabs or no free slots.
	/// </summary>
	void CreateDirt() {
		if (dirt.Length == 0) return;
		
		
		
		System.Collections.Generic.List<Transform> slots = new System.Collections.Generic.List<Transform>();
		
		foreach(Transform i in car.dirt) {
			
			if (i.childCount == 0) slots.Add(i);
		}
		
		if (slots.Count == 0) return;
		
		if (slots.Count > 1)
			slots.Sort(delegate(Transform a, Transform b) {
				return Random.Range(-1,2);
			});
		
		if (dirt.Length > 1)
			System.Array.Sort(dirt, delegate(TrainingGarageDirtOrScratch a, TrainingGarageDirtOrScratch b) {
				return Random.Range(-1,2);
			});
		
		TrainingGarageDirtOrScratch  thisDirt = Instantiate(dirt[0], slots[0].position, dirt[0].transform.rotation) as TrainingGarageDirtOrScratch;
		thisDirt.transform.parent = slots[0];
		thisDirt.OnProblemSolved += HandleDirtOrScratchFixed;
	}
	
	void CreateScratch(int count) {
		if (count < 1) return;
		
		for(int i=0; i< count; i++) {
			CreateScratch();
		}
	}
	
	/// <summary>
	/// Same procedure as CreateDirt, but it uses the car's crack slots and the scratches prefabs.
	/// </summary>
	void CreateScratch() {
		
		if (scratches.Length == 0) return;
		
		System.Collections.Generic.List<Transform> slots = new System.Collections.Generic.List<Transform>();
		
		foreach(Transform i in car.cracks) {
			
			if (i.childCount == 0) slots.Add(i);
		}
		
		if (slots.Count == 0) return;
		
		if (slots.Count > 1)
		slots.Sort(delegate(Transform a, Transform b) {
				return Random.Range(-1,2);
		});
		
		if (scratches.Length > 1)
		System.Array.Sort(scratches, delegate(TrainingGarageDirtOrScratch a, TrainingGarageDirtOrScratch b) {
				return Random.Range(-1,2);
		});
		
		TrainingGarageDirtOrScratch  thisScratch = Instantiate(scratches[0], slots[0].position, scratches[0].transform.rotation) as TrainingGarageDirtOrScratch;
		thisScratch.transform.parent = slots[0];
		thisScratch.OnProblemSolved += HandleDirtOrScratchFixed;
	}
	
	/// <summary>
	/// iTween onupdate target; a missing cogwheel simply ignores updates.
	/// </summary>
	void SetCogwheelSpeed(float dps) {
		if (cogwheel == null) return;
		cogwheel.degreesPerSeconds = dps;
	}
	
	void SetLightIntensity(float intensity) {
		if (warnLight == null) return;
		// Only alpha animates; colour is forced to white each time.
		warnLight.color = new Color(1f,1f,1f,intensity);
	}
	
	
	/// <summary>
	/// Bumps the counter matching the patch type; any other type counts toward nothing. For
	/// example, with scratches skipped, scratchFixed is already 2, so the second dirt fix makes
	/// dirtFixed 2 and starts EndingSequence.
	/// </summary>
	void HandleDirtOrScratchFixed(TrainingGarageDirtOrScratch dirtOrScratch) {
		switch (dirtOrScratch.type)
		{
		case TrainingGarage.ChassisProblemType.Dirt:
			dirtFixed ++;
			break;
		case TrainingGarage.ChassisProblemType.Scratch:
			scratchFixed ++;
			break;
		}
		
		
		if (intermediateVFX != null) {
			dirtOrScratch.SendMessage("SetHighlight", false, SendMessageOptions.DontRequireReceiver);
			Instantiate(intermediateVFX, dirtOrScratch.transform.position, Quaternion.identity);
		}
		
		dirtOrScratch.SendToNextActive();
		
		if (dirtFixed == 2 && scratchFixed == 2) {
			StartCoroutine(EndingSequence());
		}
	}

	/// <summary>
	/// Clears the active tool, slides the tools to x ±6.07 over 0.5 s, and waits only if at least
	/// one exists. It then spawns the win effect, waits 1.5 s and moves ChassisRepair from troubles
	/// to fixedTroubles.
	/// </summary>
	IEnumerator EndingSequence(){
		
		TrainingGarageDirtOrScratch.tool = TrainingGarage.ChassisRepairTool.None;
		
		if (sprinkleTool != null) {
			iTween.MoveTo(sprinkleTool.gameObject, iTween.Hash("time", 0.5f, "easetype", iTween.EaseType.easeInSine, "x", -6.07f));
		}
		
		if (hammerTool != null){
			iTween.MoveTo(hammerTool.gameObject, iTween.Hash("time", 0.5f, "easetype", iTween.EaseType.easeInSine, "x", 6.07f));
		}
		
		if (sprinkleTool != null || hammerTool != null)
			yield return new WaitForSeconds(0.5f);
		
		if (winFX != null) {
			winFXAni = (Instantiate(winFX) as Transform).GetComponentInChildren<Animator>();
		}
		
		yield return new WaitForSeconds(1.5f);
		
		TrainingGarageRegistry.troubles.Remove(TrainingGarage.Game.ChassisRepair);
		TrainingGarageRegistry.fixedTroubles.Add(TrainingGarage.Game.ChassisRepair);
		
		if (TrainingGarageRegistry.troubles.Count == 0) {
			// The exit scene loads in the background with activation held back while the car is
			// carried out. With activation held, Unity stops progress at 0.9, which is why the
			// loop waits for 0.9 before switching scenes.
			AsyncOperation load = Application.LoadLevelAsync("TrainingGarageExit");
			load.priority = 1;
			load.allowSceneActivation = false;
			yield return new WaitForSeconds(2f);
			
			yield return StartCoroutine(Entrance(false));
			
			while (load.progress < 0.9f)
				yield return new WaitForEndOfFrame();
			load.allowSceneActivation = true;
		}
		else {
			ShowTroubles();
		}
	}
}
