/*
 * Drives the garage arrival: it positions the camera for the screen shape, spawns the active car
 * and drives it to the camera's x. When the car arrives, CloseDoor closes the door and draws the
 * troubles to repair. SetupTroubles copies each of the four spot game lists and strikes games the
 * car disables. It then picks at most one game per spot, shuffles them and keeps a random number
 * in TrainingGarageRegistry.troubles. EntranceSync(false) instead drives the existing car off to
 * the right.
 */
using UnityEngine;

public class TrainingGarageEntranceManager : TrainingGarageGameManager {

	public Transform spawnPoint;
	public Animator door;
	public ScreenAnchor exitButton;
	public AudioClip doorOpen;

	void Awake() {
		//Camera position
		if (Mathf.Abs((float)Screen.width / Screen.height - 4f/3f) < 0.02f) {
			Vector3 pos = Camera.main.transform.position;
			pos.x = -1.13f;
			Camera.main.transform.position = pos;
		} else if (Mathf.Abs((float)Screen.width / Screen.height - 1.6f) < 0.02f) {
			Vector3 pos = Camera.main.transform.position;
			pos.x = -0.44f;
			Camera.main.transform.position = pos;
		}

		if (exitButton != null) {
			exitButton.Anchor(true);
		}
	}

	void Start () {
		EntranceSync(true);
	}

	//call every time when the user opens or closes garage
	public void EntranceSync (bool arrival) {

		if (arrival) {
			//instantiate car
			if (spawnPoint == null) {
				return;
			}
			car = Instantiate(TrainingGarageRegistry.carPrefabs[TrainingGarageRegistry.activeCar], spawnPoint.position, Quaternion.identity) as TrainingGarageCar;
			car.TurnEngine(true);
			// CloseDoor runs when this move ends, after a 1-second delay and 2.5 seconds of
			// travel, so trouble setup waits until the car stops.
			iTween.MoveTo(car.gameObject, iTween.Hash("time", 2.5f, "delay", 1f, "x", Camera.main.transform.position.x, "easetype", iTween.EaseType.easeOutSine, "oncompletetarget", this.gameObject, "oncomplete", "CloseDoor"));
		} else {
			if (car == null) {
				return;
			}
			car.TurnEngine(true);
			iTween.MoveBy(car.gameObject, iTween.Hash("time", 1.5f, "x", 7.5f, "easetype", iTween.EaseType.easeInSine));
		}
	}

	void CloseDoor () {

		if (doorOpen != null) {
			AudioSource.PlayClipAtPoint(doorOpen, Vector3.zero);
		}
		car.TurnEngine(false);
		if (door != null) {
			door.Play ("entrance_door_close");
		}
		SetupTroubles ();
		ShowTroubles ();
	}

	void SetupTroubles() {

		TrainingGarageRegistry.fixedTroubles.Clear();
		TrainingGarageRegistry.troubles.Clear();
		System.Collections.Generic.List<TrainingGarage.Game> selected = new System.Collections.Generic.List<TrainingGarage.Game>();
		TrainingGarage.Game item; //temporary variable that storing random Game item

		//tyre & chassis
		System.Collections.Generic.List<TrainingGarage.Game> list0 = new System.Collections.Generic.List<TrainingGarage.Game>(TrainingGarageRegistry.spotGames[0]);
		if (!car.enableTyre) {
			list0.Remove(TrainingGarage.Game.TyreRepair);
		}
		// A None placeholder keeps Random.Range from indexing an empty list, and None picks are
		// skipped below, so a spot can contribute nothing.
		if (list0.Count == 0) {
			list0.Add(TrainingGarage.Game.None);
		}
		System.Collections.Generic.List<TrainingGarage.Game> list1 = new System.Collections.Generic.List<TrainingGarage.Game>(TrainingGarageRegistry.spotGames[1]);
		if (!car.enableRepaint) {
			list1.Remove(TrainingGarage.Game.Repaint);
		}
		if (!car.enableChassis) {
			list1.Remove(TrainingGarage.Game.ChassisRepair);
		}
		if (list1.Count == 0) {
			list1.Add(TrainingGarage.Game.None);
		}

		//engine
		System.Collections.Generic.List<TrainingGarage.Game> list2 = new System.Collections.Generic.List<TrainingGarage.Game>(TrainingGarageRegistry.spotGames[2]);
		if (!car.enableEngine) {
			list2.Remove(TrainingGarage.Game.EngineRepair);
		}
		if (!car.enableMaintainance) {
			list2.Remove(TrainingGarage.Game.VehicleManteinance);
		}
		if (list2.Count == 0) {
			list2.Add(TrainingGarage.Game.None);
		}

		//lighting
		System.Collections.Generic.List<TrainingGarage.Game> list3 = new System.Collections.Generic.List<TrainingGarage.Game>(TrainingGarageRegistry.spotGames[3]);
		if (!car.enableLight) {
			list3.Remove(TrainingGarage.Game.LightRepair);
		}
		if (list3.Count == 0) {
			list3.Add(TrainingGarage.Game.None);
		}
		
		item = list0[Random.Range(0, list0.Count)];
		if (item != TrainingGarage.Game.None) {
			selected.Add(item);
		}
		item = list1[Random.Range(0, list1.Count)];
		if (item != TrainingGarage.Game.None) {
			selected.Add(item);
		}
		item = list2[Random.Range(0, list2.Count)];
		if (item != TrainingGarage.Game.None) {
			selected.Add(item);
		}
		item = list3[Random.Range(0, list3.Count)];
		if (item != TrainingGarage.Game.None) {
			selected.Add(item);
		}

		selected.Sort(delegate(TrainingGarage.Game a, TrainingGarage.Game b) {
			return Random.Range(-1, 2);
		});

		// One random count, drawn once before the loop.
		int count = Mathf.Min(Random.Range(TrainingGarageRegistry.minIssues, TrainingGarageRegistry.maxIssues + 1), selected.Count);
		for (int i = 0; i < count; i++) {
			TrainingGarageRegistry.troubles.Add(selected[i]);
		}
	}
}
