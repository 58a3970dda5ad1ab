/*
 * Runs the tyre repair mini game. Start spawns the registry's active car on the lift, locks its
 * wheels, strips its ShakeRotation components, punctures tyres by difficulty and starts the
 * entrance. Each punctured tyre reports its pressure to TyreFixedCallback, which keeps fixedTyres
 * in step. Two entries start WinSequence, which marks the trouble fixed and then either plays the
 * exit and loads TrainingGarageExit or calls ShowTroubles. Entrance drives the lift, doors,
 * warning light and tool box, in one order when entering and in reverse when leaving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TyreRepairManager : TrainingGarageGameManager
{
	public GameObject footboard;
	public GameObject callLeft;
	public GameObject callRight;
	public ScreenAnchor warnLight;
	public ScreenAnchor dock;
	
	public SpriteRenderer backgroundMask;
	
	public GameObject greenEasy;
	[Range(1f, 10f)] public float entranceTime = 3f;
	
	public Transform carAnchor;
	public GameObject tyreVFX;
	public GameObject winVFX;
	public AudioClip liftMove;
	public AudioClip liftOpen;
	public AudioClip liftStop;

	/// <summary>
	/// Tyres counted as sound; a tyre left intact at setup is in the list from the start.
	/// </summary>
	List<Tyre> fixedTyres = new List<Tyre>();

	Animator winFXAni = null;

	void Start()
	{
		car = Instantiate(TrainingGarageRegistry.carPrefabs[TrainingGarageRegistry.activeCar], carAnchor.position, Quaternion.identity) as TrainingGarageCar;
		car.PushDownWheels();
		car.lockWheels = true;
		car.transform.parent = carAnchor;

		foreach (ShakeRotation r in car.GetComponentsInChildren<ShakeRotation>()) {
			DestroyImmediate(r);
		}

		Tyre[] tyres = car.GetComponentsInChildren<Tyre>();
		// Sorting with a random comparer reorders the tyres at random, so which tyre lands at
		// index 0 varies.
		System.Array.Sort(tyres, (Tyre t1, Tyre t2) => Random.Range(-1, 2));
		if (greenEasy != null && TrainingGarageRegistry.tFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C) Destroy(greenEasy);

		// Below difficulty B the tyre at index 0 is left sound and pre-counted, so one repair
		// reaches the two needed to win. From B on, every tyre is punctured.
		for(int i = 0; i < tyres.Length; i++) {
			if(i > 0 || TrainingGarageRegistry.tFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_B) {
				tyres[i].SetupPunctures();
				tyres[i].OnTyrePressureOK += new System.Action<Tyre, float>(TyreFixedCallback);
			} else {
				Destroy(tyres[i]);
				Destroy(tyres[i].collider2D);
				fixedTyres.Add(tyres[i]);
			}
		}

		// Enable hidden objects
		foreach (GameObject g in GameObject.FindGameObjectsWithTag("EnableInTyreRepair")) {
			foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>()) {
				b.enabled = true;
				if(b.collider2D != null) {
					b.collider2D.enabled = true;
				}
			}
		}

		StartCoroutine(Entrance(true));
	}

	void EntranceSync(bool up)
	{
		StartCoroutine(Entrance(up));
	}

	IEnumerator Entrance(bool up)
	{
		if (!up && winFXAni != null) {
			winFXAni.Play("win_vfx_fadeout");
		}

		// Enable background mask
		if (backgroundMask != null) backgroundMask.enabled = true;

		// Move tool box when exiting
		if (!up && dock != null) {
			iTween.MoveBy(dock.gameObject, iTween.Hash("time", 0.5f, "x", -3f, "easetype", iTween.EaseType.easeInSine));
			yield return new WaitForSeconds(0.5f);
		}
		// Activate warn light
		if(warnLight != null) {
			warnLight.Anchor(false);
			warnLight.audio.Play();
			yield return new WaitForSeconds(0.5f);
		}

		// Open doors
		if (up) {
			if (liftOpen != null) {
				AudioSource.PlayClipAtPoint(liftOpen, Vector3.zero);
			}
			if(callLeft != null) iTween.MoveTo(callLeft, iTween.Hash("time", 0.5f, "x", -3f, "easetype", iTween.EaseType.easeInSine));
			if(callRight!= null) iTween.MoveTo(callRight, iTween.Hash("time", 0.5f, "x", 3f, "easetype", iTween.EaseType.easeInSine));
		}

		// Move lift holding car
		if(footboard != null) {
			if (liftMove != null) {
				AudioSource.PlayClipAtPoint(liftMove, Vector3.zero);
			}
			// Entering, the lift rises to y -2.25 after the doors' half second; leaving, it drops
			// to -6.6 at once.
			iTween.MoveTo(footboard, iTween.Hash("time", entranceTime, "delay", up ? 0.5f : 0f, "y", up ? -2.25f : -6.6f, "easetype", iTween.EaseType.easeOutQuad));
			if(up) {
				// Wait until lift movement completes
				yield return new WaitForSeconds(entranceTime * 1.1f);
				// With the default entranceTime of 3, the stop clip and bump come 3.3 s after the
				// lift starts moving.
				if (liftStop != null) {
					AudioSource.PlayClipAtPoint(liftStop, Vector3.zero);
				}
				iTween.PunchPosition(footboard, iTween.Hash("time", 0.75f, "y", 0.1f));
			} else {
				// On exit the doors start closing 0.95 s in, while the lift is still moving.
				yield return new WaitForSeconds(0.95f);
			}
		}

		// Close doors
		if (!up) {
			if (liftOpen != null) {
				AudioSource.PlayClipAtPoint(liftOpen, Vector3.zero);
			}
			if (callLeft != null)
				iTween.MoveTo(callLeft, iTween.Hash("time", 1f, "x", 0f, "easetype", iTween.EaseType.easeOutSine));
			if (callRight != null)
				iTween.MoveTo(callRight, iTween.Hash("time", 1f, "x", 0f, "easetype", iTween.EaseType.easeOutSine));
			if(callLeft != null || callRight != null) yield return new WaitForSeconds(1f);
		}

		// Deactivate warn light
		if (warnLight != null) {
			warnLight.audio.Stop();
			iTween.MoveBy(warnLight.gameObject, iTween.Hash("time", 0.5f, "x", 3f, "easetype", iTween.EaseType.easeInSine));
			yield return new WaitForSeconds(0.5f);
		}

		// Show tool box
		if(up && dock != null) {
			dock.Anchor(false);
			dock.BroadcastMessage("ShakePistol", SendMessageOptions.DontRequireReceiver);
		}

		// Disable background mask
		if (backgroundMask != null) backgroundMask.enabled = false;
	}

	void TyreFixedCallback(Tyre tyre, float pressure)
	{
		// Accepts pressure from 0.8 (0.95 from difficulty C on) up to 1.1. For example, 0.9 fixes
		// a tyre at low difficulty but not from C on.
		if (pressure >= (TrainingGarageRegistry.tFixes >= TrainingGarageRegistry.MINI_GAMES_DIFFICULTY_C ? 0.95f : 0.8f) && pressure <= 1.1f) {
			tyre.collider2D.enabled = false;
			if (tyreVFX != null) {
				Instantiate(tyreVFX, tyre.transform.position, Quaternion.identity);
			}
			iTween.PunchScale(tyre.tyreSprite.gameObject, iTween.Hash("time", 0.5f, "amount", Vector3.one * 0.15f));
			if (!fixedTyres.Contains(tyre)) fixedTyres.Add(tyre);

			// MarkToDisable also reaches the tyre, which then takes no more stops: the win runs once.
			if(fixedTyres.Count >= 2) {
				StartCoroutine(WinSequence());
				tyre.BroadcastMessage("MarkToDisable", SendMessageOptions.DontRequireReceiver);
			}
		} else if (fixedTyres.Contains(tyre)) {
			// Undo this tyre fix
			fixedTyres.Remove(tyre);
			// The collider, turned off when the tyre was counted, comes back so the tyre can be
			// worked on again.
			tyre.collider2D.enabled = true;
		}
	}

	IEnumerator WinSequence()
	{
		// The registry is updated first, so the troubles count checked below already leaves this
		// game out.
		TrainingGarageRegistry.troubles.Remove(TrainingGarage.Game.TyreRepair);
		TrainingGarageRegistry.fixedTroubles.Add(TrainingGarage.Game.TyreRepair);

		if (winVFX != null) {
			// The Animator is kept so Entrance(false) can fade the win effect out.
			winFXAni = (Instantiate(winVFX, Vector3.zero, Quaternion.identity) as GameObject).GetComponentInChildren<Animator>();
		}
		
		yield return new WaitForSeconds(1.5f);
		if (TrainingGarageRegistry.troubles.Count == 0) {
			// The exit scene loads in the background with activation held back while the win
			// effect plays and Entrance(false) lowers the lift.
			var levelLoad = Application.LoadLevelAsync("TrainingGarageExit");
			levelLoad.priority = 1;
			levelLoad.allowSceneActivation = false;

			yield return new WaitForSeconds(2);
			yield return StartCoroutine(Entrance(false));

			// With activation held back, Unity stops reported progress at 0.9. This loop waits for
			// that point, then lets the scene switch.
			while (levelLoad.progress < 0.9f) {
				yield return new WaitForEndOfFrame();
			}
			levelLoad.allowSceneActivation = true;
		} else {
			ShowTroubles();
		}
	}
}
