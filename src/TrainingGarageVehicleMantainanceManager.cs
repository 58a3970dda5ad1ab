/*
 * Runs the vehicle maintenance minigame. Oil and water tanks, two rows of pistons and rust patches
 * report progress through events into counters and flags, and a key click checks them all. Start
 * picks a difficulty tier from TrainingGarageRegistry.mFixes, solves some tasks up front and wires
 * events only for the rest. Each handler re-checks status silently and shakes the key once
 * everything is done, while a key click checks loudly and refreshes the LEDs. A win updates the
 * registry's trouble lists and loads the zoom room scene in the background, activating it after
 * the spotlight closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrainingGarageVehicleMantainanceManager : MonoBehaviour {
	
	public TrainingGarageManteinancePiston[] 	pistonRowLeft;
	public TrainingGarageManteinancePiston[] 	pistonRowRight;
	public SpriteRenderer 						pistonRowLeftLedOk;
	public SpriteRenderer 						pistonRowLeftLedKo;
	public SpriteRenderer 						pistonRowRightLedOk;
	public SpriteRenderer 						pistonRowRightLedKo;
	public SpriteRenderer 						oilLedOk;
	public SpriteRenderer 						oilLedKo;
	public SpriteRenderer 						waterLedOk;
	public SpriteRenderer 						waterLedKo;
	public SpriteRenderer 						coffer;
	public TrainingGarageRustManteinance[] 		rust;
	public TrainingGarageFluidManteinance[] 	fluids;
	public ConstantRotation[]					cogwheels;
	public ClickListener 						key;
	public SpotLightSimulator 					spotLight;
	public AudioClip							engineStart;
	public AudioClip							zoomIn;
	public AudioClip							zoomOut;
	public ParticleSystem[]						cogwheelsSparks;
	public AudioClip							winSound;
	public GameObject							oilBottle;
	public GameObject							waterBottle;
	public GameObject							tutorialBottles;
	public GameObject							tutorialPistons;
	public GameObject							tutorialCogwheels;
	
	//non serialize fields
	private Animator 			keyAni;
	/// <summary>
	/// Timed-ok pistons per row; a row counts as done at 2, and a pending delayed reset lowers the
	/// count again.
	/// </summary>
	private int					pistonsLeft;
	private int					pistonsRight;
	/// <summary>
	/// Rust patches cleared or destroyed at start; this is compared with rust.Length, so destroyed
	/// patches must be counted here too.
	/// </summary>
	private int 				rusts;
	private bool				oil;
	private bool				water;
	/// <summary>
	/// Set on win so that later key clicks do nothing.
	/// </summary>
	private bool				won;
	private AsyncOperation 		load;
	//cache
	private TrainingGarageManteinancePiston	leftPistonCache;
	/// <summary>
	/// The piston in each row that last reported OK, so the delayed reset can send it back.
	/// </summary>
	private TrainingGarageManteinancePiston	rightPistonCache;
	
	//entry point
	void Start(){
		//settings paint
		try{
			// Any exception from reading the active car's color is swallowed, so the coffer keeps
			// its scene color.
			coffer.color = TrainingGarageRegistry.activeCarPrefab.carColor;
		}catch{}
		//key setup
		if(key != null){
			// keyAni is only set when a key exists, and HandleKeyClick reads it.
			key.OnElementClicked += HandleKeyClick;
			keyAni = key.GetComponentInChildren<Animator>();
		}
		//the game actually starts here, so manage the difficulty
		if(TrainingGarageRegistry.mFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_B){ //so the user has not fixed this damage before
			//facilitated gameplay
			if(TrainingGarageRegistry.mFixes == 0){
				// The first play ever shows the bottle and piston tutorials.
				tutorialBottles.SetActive(true);
				tutorialPistons.SetActive(true);
			}
			//setup a little advantage to not trouble the user
			foreach(TrainingGarageManteinancePiston piston in pistonRowLeft)
				piston.OnPistonOK += HandlePistonsLeft;
			foreach(TrainingGarageManteinancePiston piston in pistonRowRight)
				piston.OnPistonOK += HandlePistonsRight;
			// In the easiest tier only oil must be poured: every other fluid is filled up front,
			// water is marked done and its bottle is hidden.
			foreach(TrainingGarageFluidManteinance fluid in fluids){
				if(fluid.fluidID.ToLower() == "oil")
					fluid.OnTankFilled += HandleFluids;
				else{
					fluid.Fill();
					water = true;
				}
			}
			waterBottle.SetActive(false);
			// All rust is removed and counted, so the rust condition in CheckStatus holds from the
			// start.
			foreach(TrainingGarageRustManteinance rust in rust){
				Destroy(rust.gameObject);
				rusts++;				
			}
		}else if(TrainingGarageRegistry.mFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C){ //user have read the tutorial at day 0, just to practice
			if(TrainingGarageRegistry.mFixes == 1 || Random.Range(-1, 1) > 0){ //have some time, then reset the challange (rnd)
				//clean cogwheels to get them spinning prior to game
				if(TrainingGarageRegistry.mFixes == 1)
					tutorialCogwheels.SetActive(true);
				foreach(TrainingGarageManteinancePiston piston in pistonRowLeft){
					piston.SetOK();
					// Assigned inside the loop, so the row ends at 2 whenever the array is not
					// empty, whatever its length.
					pistonsLeft = 2;
				}
				foreach(TrainingGarageManteinancePiston piston in pistonRowRight){
					piston.SetOK();
					pistonsRight = 2;
				}
				// Here the roles swap: oil is filled up front and its bottle hidden, and the other
				// fluids must be poured.
				foreach(TrainingGarageFluidManteinance fluid in fluids){
					if(fluid.fluidID.ToLower() != "oil")
						fluid.OnTankFilled += HandleFluids;
					else{
						fluid.Fill();
						oil = true;
					}
				}
				oilBottle.SetActive(false);
				foreach(TrainingGarageRustManteinance rust in rust){
					// Integer Random.Range(-1, 1) yields -1 or 0, so each patch has even odds of
					// staying as a task or being destroyed and counted.
					if(Random.Range(-1, 1) >= 0)
						rust.OnRustRemoved += HandleRust;
					else{
						Destroy(rust.gameObject);
						rusts++;						
					}
				}
			}else{ //so do it facil and quick
				//setup a little advantage to not trouble the user
				foreach(TrainingGarageManteinancePiston piston in pistonRowLeft)
					piston.OnPistonOK += HandlePistonsLeft;
				foreach(TrainingGarageManteinancePiston piston in pistonRowRight)
					piston.OnPistonOK += HandlePistonsRight;
				foreach(TrainingGarageFluidManteinance fluid in fluids){
					if(fluid.fluidID.ToLower() == "oil")
						fluid.OnTankFilled += HandleFluids;
					else{
						fluid.Fill();
						water = true;
					}
				}
				waterBottle.SetActive(false);
				foreach(TrainingGarageRustManteinance rust in rust){
					Destroy(rust.gameObject);					
					rusts++;
				}
			}
		}else{ //introduce rng the aspect to decrease the difiiculty
			// In the hardest tier every piston and fluid is wired, and rust is kept or removed at
			// random as above.
			foreach(TrainingGarageManteinancePiston piston in pistonRowLeft)
				piston.OnPistonOK += HandlePistonsLeft;
			foreach(TrainingGarageManteinancePiston piston in pistonRowRight)
				piston.OnPistonOK += HandlePistonsRight;
			foreach(TrainingGarageFluidManteinance fluid in fluids)
				fluid.OnTankFilled += HandleFluids;
			foreach(TrainingGarageRustManteinance rust in rust){
				if(Random.Range(-1, 1) >= 0)
					rust.OnRustRemoved += HandleRust;
				else{
					Destroy(rust.gameObject);
					rusts++;					
				}
			}
		}
		//animate camera
		if(zoomOut != null)
			AudioSource.PlayClipAtPoint(zoomOut, Vector3.zero);
		// Opens the spotlight from 0 to 1 over 0.5 s after a 0.5 s delay through UpdateSpotLight,
		// then calls ShakeKey by name when done.
		iTween.ValueTo(gameObject, iTween.Hash("delay", 0.5f, "time", 0.5f, "from", 0f, "to", 1f, "onupdate", "UpdateSpotLight", "oncomplete", "ShakeKey"));
	}
	
	//called where oil o water is filled
	void HandleFluids (string fluidID){
		// Any id other than oil counts as water.
		if(fluidID.ToLower() == "oil"){
			oil = true;
			// The LED is switched only while it shows Ko; the assignment turns Ko off and Ok on.
			if(oilLedKo.enabled && !oilLedOk.enabled)
				oilLedOk.enabled = !(oilLedKo.enabled = false);
		}else{
			water = true;
			if(waterLedKo.enabled && !waterLedOk.enabled)
				waterLedOk.enabled = !(waterLedKo.enabled = false);
		}
		// A silent check gives no LED or shake feedback, only a key shake once all tasks are done.
		if(CheckStatus(true))
			ShakeKey();
	}
	
	//called when a rust is removed
	void HandleRust(){
		rusts++;
		if(CheckStatus(true))
			ShakeKey();
	}
	
	//called when a piston is timed ok
	void HandlePistonsRight (TrainingGarageManteinancePiston piston){
		// Cached so that DelayRightPistons can reset this piston.
		rightPistonCache = piston;
		pistonsRight++;
		// The second success completes the row, so the piston's shake stops and the pending reset
		// is cancelled.
		if(pistonsRight == 2){
			if(rightPistonCache != null)
				iTween.Stop(rightPistonCache.gameObject);
			CancelInvoke("DelayRightPistons");
			if(pistonRowRightLedKo.enabled && !pistonRowRightLedOk.enabled)
				pistonRowRightLedKo.enabled = !(pistonRowRightLedOk.enabled = true);
			if(CheckStatus(true)) //check silently been able of game is over
				ShakeKey();
		}else{
			// The first success opens a window of 2 s below difficulty C and 1 s otherwise. The
			// piston shakes for that time, then DelayRightPistons undoes the success, so both
			// pistons must be timed within the window.
			float delay = TrainingGarageRegistry.mFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C ? 2 : 1;
			iTween.ShakeRotation(piston.gameObject, Vector3.forward * 5, delay);
			Invoke("DelayRightPistons", delay);
		}
	}
	//called when a piston is timed ok
	void HandlePistonsLeft (TrainingGarageManteinancePiston piston){
		// Mirrors HandlePistonsRight with the left row's cache, counter, LEDs and reset.
		leftPistonCache = piston;
		pistonsLeft++;
		if(pistonsLeft == 2){
			if(leftPistonCache != null)
				iTween.Stop(leftPistonCache.gameObject);
			CancelInvoke("DelayLeftPistons");
			if(pistonRowLeftLedKo.enabled && !pistonRowLeftLedOk.enabled)
				pistonRowLeftLedKo.enabled = !(pistonRowLeftLedOk.enabled = true);
			if(CheckStatus(true)) //check silently been able of game is over
				ShakeKey();
		}else{
			float delay = TrainingGarageRegistry.mFixes < TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C ? 2 : 1;
			iTween.ShakeRotation(piston.gameObject, Vector3.forward * 5, delay);
			Invoke("DelayLeftPistons", delay);
		}
	}
	
	//call with delay
	void DelayLeftPistons(){
		// Sends the left piston that succeeded back to its start.
		if(leftPistonCache != null){
			iTween.Stop(leftPistonCache.gameObject);
			leftPistonCache.BackToInitialPosition();
		}
		//restart game if required
		System.Array.Find(fluids, f => f.fluidID.ToLower() == "oil").Error();
		// Resetting either row also calls Error on the oil tank, clears the oil flag and shows its
		// Ko LED.
		oil = false; oilLedOk.enabled = !(oilLedKo.enabled = true);
		pistonsLeft --;
	}
	//call with delay
	void DelayRightPistons(){
		if(rightPistonCache != null){
			iTween.Stop(rightPistonCache.gameObject);
			rightPistonCache.BackToInitialPosition();
		}
		//restart game if required
		System.Array.Find(fluids, f => f.fluidID.ToLower() == "oil").Error();
		oil = false; oilLedOk.enabled = !(oilLedKo.enabled = true);
		// Undoes the increment made by the first right success.
		pistonsRight--;
	}
	
	//entry point
	void HandleKeyClick (ClickListener sender){
		//do nothing if won
		if(won)
			return;		
		//play anim & sounds
		if(keyAni.GetCurrentAnimatorStateInfo(0).IsName("key_ignition"))
			return;
		if(keyAni != null)
			keyAni.Play("key_ignition");
		if(engineStart != null)
			AudioSource.PlayClipAtPoint(engineStart, Vector3.zero);
			
		//run piston row ok animation
		if(pistonsLeft >= 2){
			// Complete rows play their OK animation, with one piston in each row delayed by 0.5 s.
			pistonRowLeft[0].StartOkAnimation();
			pistonRowLeft[1].Invoke("StartOkAnimation", 0.5f);
		}
		if(pistonsRight >= 2){
			pistonRowRight[0].Invoke("StartOkAnimation", 0.5f);
			pistonRowRight[1].StartOkAnimation();
		}
		// Sparks show while any rust is left.
		if(rusts < rust.Length && cogwheelsSparks.Length > 0)
			foreach(ParticleSystem ps in cogwheelsSparks)
				ps.Play();
		//check game status
		if(CheckStatus(false)){
			// The loud check has already refreshed the LEDs through HandleLights; the flag blocks
			// further clicks.
			won = true;
			// Plays this object's own AudioSource plus the optional win clip.
			audio.Play();
			if(winSound != null)
				AudioSource.PlayClipAtPoint(winSound, Vector3.zero);
			foreach(ConstantRotation rotation in cogwheels)
				rotation.degreesPerSeconds = 180;
			iTween.ShakePosition(Camera.main.gameObject, Vector3.one * 0.025f, 1);
			//move the key away
			iTween.MoveTo(key.gameObject, iTween.Hash("time", 0.5f, "delay", 1f, "x", 6.1f));
			//save and change location
			TrainingGarageRegistry.zoomRoomTarget = TrainingGarage.Game.None;
			// zoomRoomTarget None tells the zoom room that the game is over, and the trouble moves
			// from pending to fixed.
			TrainingGarageRegistry.troubles.Remove(TrainingGarage.Game.VehicleManteinance);
			TrainingGarageRegistry.fixedTroubles.Add(TrainingGarage.Game.VehicleManteinance);
			StartCoroutine(Win());
		}
	}
	
	//check the status of the game
	bool CheckStatus (bool silent = false){
		// Only a non-silent check gives feedback.
		if(!silent)
			HandleLights();
		// Winning needs both fluids, every rust counted and two pistons per row; for example,
		// pistonsLeft at 1 fails even if all else holds.
		return oil && water && rusts >= rust.Length && pistonsLeft >= 2 && pistonsRight >= 2;
	}
	
	//handles user feedback
	void HandleLights (){
		// Shakes the cogwheels and the remaining rust as click feedback; destroyed rust entries
		// compare equal to null and are skipped.
		foreach(ConstantRotation cogwheel in cogwheels)
			iTween.ShakeRotation(cogwheel.gameObject, iTween.Hash("time", 0.5f, "z", 5f));
		foreach(TrainingGarageRustManteinance rust in rust)
			if(rust != null)
				iTween.ShakePosition(rust.gameObject, Vector3.one * 0.05f, 0.15f);
		//set the leds
		if(oil)
			oilLedOk.enabled = !(oilLedKo.enabled = false);
		else{
			// An unmet condition shows Ko and asks the LED to Blink; DontRequireReceiver keeps
			// this quiet if nothing handles Blink.
			oilLedOk.enabled = !(oilLedKo.enabled = true);
			oilLedKo.SendMessage("Blink", SendMessageOptions.DontRequireReceiver);
		}
		if(water)
			waterLedOk.enabled = !(waterLedKo.enabled = false);
		else{
			waterLedOk.enabled = !(waterLedKo.enabled = true);
			waterLedKo.SendMessage("Blink", SendMessageOptions.DontRequireReceiver);
		}
		if(pistonsLeft >= 2)
			pistonRowLeftLedOk.enabled = !(pistonRowLeftLedKo.enabled = false);
		else{
			pistonRowLeftLedOk.enabled = !(pistonRowLeftLedKo.enabled = true);
			pistonRowLeftLedKo.SendMessage("Blink", SendMessageOptions.DontRequireReceiver);
		}
		if(pistonsRight >= 2)
			pistonRowRightLedOk.enabled = !(pistonRowRightLedKo.enabled = false);
		else{
			pistonRowRightLedOk.enabled = !(pistonRowRightLedKo.enabled = true);
			pistonRowRightLedKo.SendMessage("Blink", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//when the vehicle is kept, go outside
	IEnumerator Win(){
		// Loads the zoom room in the background but holds activation until the camera has closed.
		load = Application.LoadLevelAsync("TrainingGarageZoomRoom");
		load.allowSceneActivation = false;
		load.priority = 1;
		yield return new WaitForSeconds(1);
		//zoom camera
		if(zoomIn != null)
			AudioSource.PlayClipAtPoint(zoomIn, Vector3.zero);
		// Closes the spotlight from 1 to 0 over 0.5 s after a 1 s delay, within the 2 s wait
		// below.
		iTween.ValueTo(gameObject, iTween.Hash("delay", 1f, "time", 0.5f, "from", 1f, "to", 0f, "onupdate", "UpdateSpotLight"));
		yield return new WaitForSeconds(2);
		//transition to next scene
		while(load.progress < 0.9f){
			yield return new WaitForEndOfFrame();
		}
		// Progress stops at 0.9 while activation is held, so reaching it means the scene is ready,
		// and activating it switches scenes.
		load.allowSceneActivation = true;
	}
	
	/* ---
	UTIL
	--- */
	
	void UpdateSpotLight (float aperture){
		// Both spotlight tweens call this, and a missing spotlight is ignored.
		if(spotLight == null)
			return;
		spotLight.aperture = aperture;
	}
	
	void ShakeKey(){
		if(key != null)
			iTween.ShakeScale(key.gameObject, Vector3.one * 0.1f, 1);
	}
	
}
