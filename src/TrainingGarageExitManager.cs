/*
 * Plays the garage exit: the car rolls in, a popup shows a coin icon for each fixed trouble,
 * experience and any level-up are shown, and the car drives off before the next scene activates.
 * Entrance is one coroutine that starts loading TrainingGarageCarPick at once with activation held
 * back, so loading overlaps the presentation. Update clears waitForUserInteraction when a touch
 * begins, and the coroutine polls that flag each frame. Each fixed trouble also bumps its own
 * counter in TrainingGarageRegistry, and fixes rises once per exit.
 */
using UnityEngine;
using System.Collections;

public class TrainingGarageExitManager : MonoBehaviour {
	
	const float ICONS_TWEEN_TIME = 1f;

	public Transform carAnchor;
	public Animator door;
	public ScreenAnchor exitButton;
	public Sprite sTyre;
	public Sprite sRepaint;
	public Sprite sChassis;
	public Sprite sEngine;
	public Sprite sManteinance;
	public Sprite sLight;
	public Sprite coin;
	public Scale9Sprite popup;
	public AudioClip fixSound;
	public ParticleSystem intermediateVFX;
	public GameObject levelUpScreen;
	public GameObject winVFX;
	public TrainingGarageLevelUI levelUI;

	TrainingGarageCar car;
	private static readonly Color iconsColor = new Color(0.95f, 0.263f, 0.13f);
	bool waitForUserInteraction = false;
	/// <summary>
	/// This is set when the exit sequence starts, so a second EntranceSync call ends at once
	/// instead of loading the scene twice.
	/// </summary>
	bool goingToQueue = false;
	AsyncOperation load;
	
	void Awake() {

		//Camera position
		if (Mathf.Abs((float)Screen.width / Screen.height - 4f/3f) < 0.02f) {
			Vector3 pos = Camera.main.transform.position;
			pos.x = 1.13f;
			Camera.main.transform.position = pos;
		} else if (Mathf.Abs((float)Screen.width / Screen.height - 1.6f) < 0.02f) {
			Vector3 pos = Camera.main.transform.position;
			pos.x = 0.44f;
			Camera.main.transform.position = pos;
		}

		if (exitButton != null) {
			exitButton.Anchor(false);
		}
	}

	void Start () {
		EntranceSync();
	}

	void Update() {
		if(waitForUserInteraction) {
			var touchCount = Input.touches.Length;
			if(touchCount > 0) {
				if(Input.touches[0].phase == TouchPhase.Began) {
					waitForUserInteraction = false;
				}
			}
		}
	}

	void EntranceSync (bool inside = true) {
		StartCoroutine(Entrance(inside));
	}

	IEnumerator Entrance (bool inside) {

		if (goingToQueue) {
			yield break;
		}

		if(Application.isLoadingLevel) {
			yield return new WaitForEndOfFrame();
		}

		goingToQueue = true;
		load = Application.LoadLevelAsync("TrainingGarageCarPick");
		load.priority = 0;
		// With activation off, Unity's async load stops at progress 0.9 until allowSceneActivation
		// is set, which is why the waits below test 0.9 rather than 1.
		load.allowSceneActivation = false;

		car = Instantiate(TrainingGarageRegistry.carPrefabs[TrainingGarageRegistry.activeCar], carAnchor.position, Quaternion.identity) as TrainingGarageCar;
		car.transform.parent = carAnchor;
		car.TurnEngine(true);
		iTween.MoveTo(carAnchor.gameObject, iTween.Hash("time", 1.5f, "x", Camera.main.transform.position.x, "easetype", iTween.EaseType.easeOutSine));
		//wait for the enter animation
		yield return new WaitForSeconds(1.5f);
		car.TurnEngine(false);
		// The level is captured here so that a level gained later in this sequence shows the
		// level-up screen.
		int prevLv = TrainingGarageRegistry.level;
		iTween.ValueTo(this.gameObject, iTween.Hash("time", 0.25f, "from", 0.3f, "to", 4.5f, "onupdate", "UpdatePopUpWidth"));
		iTween.ValueTo(this.gameObject, iTween.Hash("time", 0.15f, "from", 0.3f, "to", 1.5f, "onupdate", "UpdatePopUpHeight"));
		yield return new WaitForSeconds (0.25f);
		//instantiate icons (explain EXP)
		float baseX = 0f;
		// Centers the row with 0.9 spacing: two icons sit at -0.45 and 0.45, and three at -0.9, 0
		// and 0.9; four or more start at -1.35, and further icons continue rightward.
		switch(TrainingGarageRegistry.fixedTroubles.Count) {
			case 1:
				baseX = 0f;
				break;
			case 2:
				baseX = -0.45f;
				break;
			case 3:
				baseX = -0.9f;
				break;
			default:
				baseX = -1.35f;
				break;
		}
		float step = 0.9f;
		Vector3 position = Vector3.zero;
		foreach (TrainingGarage.Game game in TrainingGarageRegistry.fixedTroubles) {
			if (fixSound != null) {
				AudioSource.PlayClipAtPoint(fixSound, Vector3.zero);
			}
			position.x = baseX;
			switch (game) {
				case TrainingGarage.Game.TyreRepair:
					CreateBouncyIcon(sTyre, ICONS_TWEEN_TIME, popup.transform, position);
					// These counters feed difficulty elsewhere; eFixes, for instance, sets the
					// snap radius of engine repair shapes.
					TrainingGarageRegistry.tFixes++;
					break;
				case TrainingGarage.Game.ChassisRepair:
					CreateBouncyIcon(sChassis, ICONS_TWEEN_TIME, popup.transform, position);
					TrainingGarageRegistry.cFixes++;
					break;
				case TrainingGarage.Game.Repaint:
					CreateBouncyIcon(sRepaint, ICONS_TWEEN_TIME, popup.transform, position);
					TrainingGarageRegistry.rFixes++;
					break;
				case TrainingGarage.Game.EngineRepair:
					CreateBouncyIcon(sEngine, ICONS_TWEEN_TIME, popup.transform, position);
					TrainingGarageRegistry.eFixes++;
					break;
				case TrainingGarage.Game.VehicleManteinance:
					CreateBouncyIcon(sManteinance, ICONS_TWEEN_TIME, popup.transform, position);
					TrainingGarageRegistry.mFixes++;
					break;
				case TrainingGarage.Game.LightRepair:
					CreateBouncyIcon(sLight, ICONS_TWEEN_TIME, popup.transform, position);
					TrainingGarageRegistry.lFixes++;
					break;
			}
			baseX += step;
			yield return new WaitForSeconds (ICONS_TWEEN_TIME);
		}

		GameObject win = null;
		if (winVFX != null) {
			Vector3 pos = Camera.main.transform.position;
			pos.z = 0f;
			pos.y++;
			win = Instantiate(winVFX, pos, Quaternion.identity) as GameObject;
		}

		if (levelUI != null) {
			yield return new WaitForSeconds(0.5f);
			levelUI.UpdateExperienceUI(true);
			yield return new WaitForSeconds(2f);
		}

		waitForUserInteraction = true;
		// The sequence continues only after a tap and once the load reaches 0.9, in either order.
		while(waitForUserInteraction || load.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}

		if (win != null) {
			Destroy(win);
		}

		TrainingGarageRegistry.fixes++;
		iTween.MoveTo(popup.gameObject, iTween.Hash("time", 0.5f, "x", 8f, "easetype", iTween.EaseType.easeInSine));
		yield return new WaitForSeconds (0.5f);

		Destroy(popup.gameObject);

		GameObject lvUpScreen = null;
		// Only a level gain shows the level-up screen, which also removes the game progress UI and
		// waits 2 seconds before it accepts a tap.
		if (TrainingGarageRegistry.level > prevLv && levelUpScreen != null) {
			Vector3 pos = Camera.main.transform.position;
			pos.z = 0f;
			lvUpScreen = Instantiate(levelUpScreen, pos, Quaternion.identity) as GameObject;

			TrainingGarageGameProgressUI progressUI = GameObject.FindObjectOfType<TrainingGarageGameProgressUI>();
			if(progressUI != null) {
				Destroy(progressUI.gameObject);
			}

			yield return new WaitForSeconds(2f);
			waitForUserInteraction = true;
			while(waitForUserInteraction) {
				yield return new WaitForEndOfFrame();
			}
		}

		if (lvUpScreen != null) {
			Destroy(lvUpScreen);
		}

		while(load.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}

		if (door != null) {
			door.Play ("exit_door_open");
			yield return new WaitForSeconds (0.5f);
		}
		car.TurnEngine(true);
		iTween.MoveTo(carAnchor.gameObject, iTween.Hash("time", 1.5f, "x", 8f, "easetype", iTween.EaseType.easeInSine));
		// The fade sets global AudioListener volume down to 0; the car pick sets it back.
		iTween.ValueTo(this.gameObject, iTween.Hash("time", 1.5f, "from", 1f, "to", 0f, "onupdate", "FadeOutAudio"));
		yield return new WaitForSeconds(1.5f);

		//ALLOW SCENE ACTIVATION
		if (door != null) {
			door.Play ("exit_door_close");
		}
		// Activation comes only after the car has left and the audio has faded, so the scene
		// switch follows the drive-off.
		load.allowSceneActivation = true;
	}

	void CreateBouncyIcon(Sprite sprite, float animationTime, Transform parent, Vector3 localPosition) {

		if (parent == null) {
			return;
		}
		if (intermediateVFX != null) {
			ParticleSystem ps = Instantiate(intermediateVFX, parent.position + localPosition, Quaternion.identity) as ParticleSystem;
			ps.renderer.sortingLayerName = "PopUps";
		}
		// Builds a coin sprite with the given icon as its child, with the coin at order -2 and the
		// icon at -1 in the PopUps layer, so the icon draws on top.
		Transform clampedIcon = new GameObject(sprite.name).transform;
		clampedIcon.localScale = Vector3.one * 1.65f;
		Transform icon = new GameObject(sprite.name + " Icon").transform;
		icon.parent = clampedIcon;
		// Assigning a parent keeps world scale, so the 1.65 set above is a world size;
		// localPosition is set after parenting, so it is relative to the popup.
		clampedIcon.parent = parent;
		icon.localScale = Vector3.zero;
		clampedIcon.gameObject.AddComponent<SpriteRenderer>().sprite = coin;
		clampedIcon.renderer.sortingLayerName = "PopUps";
		clampedIcon.renderer.sortingOrder = -2;
		icon.gameObject.AddComponent<SpriteRenderer>().sprite = sprite;
		icon.renderer.sortingLayerName = "PopUps";
		icon.renderer.sortingOrder = -1;
		((SpriteRenderer)icon.renderer).color = iconsColor;
		clampedIcon.localPosition = localPosition;
		// The icon grows from zero to 0.65 of the coin with an elastic overshoot over
		// animationTime.
		iTween.ScaleTo(icon.gameObject, iTween.Hash("time", animationTime, "islocal", true, "scale", Vector3.one * 0.65f, "easetype", iTween.EaseType.easeOutElastic));
	}

	/// <summary>
	/// The ValueTo tweens in Entrance call this and UpdatePopUpHeight by name on each tween update.
	/// </summary>
	void UpdatePopUpWidth(float width) {
		popup.widthHeight.x = width;
	}

	void UpdatePopUpHeight(float height) {
		popup.widthHeight.y = height;
	}

	void FadeOutAudio(float volume) {
		AudioListener.volume = volume;
	}
}
