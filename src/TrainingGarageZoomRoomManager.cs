using UnityEngine;
using System.Collections;

/// <summary>
/// Zoom room between the garage and each repair scene; zoomRoomTarget picks between leaving with a
/// finished job and driving in for a new one.
/// </summary>
public class TrainingGarageZoomRoomManager : TrainingGarageGameManager {
	
	//facade
	public GameObject carAnchor;
	public SpotLightSimulator spotLight;
	public AudioClip zoomIn;
	public AudioClip zoomOut;
	
	private AsyncOperation load;
	
	//nonserializable
	private Vector3 cacheV3 = new Vector3();
	
	//unity entry point
	void Start(){
		EntranceSync(true);
	}
	
	//wrapper for zoom out or zoom in
	void EntranceSync(bool inside){
		StartCoroutine(Entrance(inside));
	}
	
	//manage actors
	IEnumerator Entrance(bool inside){
		if(inside){
			if(TrainingGarageRegistry.zoomRoomTarget == TrainingGarage.Game.None){ //the game is over or has not started
				//instance prefab the same place as stadium and turn on engine
				cacheV3 = carAnchor.transform.position;
				// The car is placed at x = 0, the centre, for the zoom back out of the job scene.
				cacheV3.x = 0;
				carAnchor.transform.position = cacheV3;
				car = Instantiate(TrainingGarageRegistry.activeCarPrefab, cacheV3, Quaternion.identity) as TrainingGarageCar;
				car.transform.parent = carAnchor.transform;
				spotLight.aperture = 0;
				spotLight.followSpeed = 1;
				//sync with game scene et al
				switch (TrainingGarageRegistry.zoomOutTarget){
				case TrainingGarage.Game.VehicleManteinance:
				case TrainingGarage.Game.EngineRepair:
					// The engine spot is lowered by 0.75 units so the spotlight centres under it;
					// the light-repair spot gets the same offset.
					car.spotEngine.position += new Vector3(0, -0.75f);
					spotLight.target = car.spotEngine;
					break;
				case TrainingGarage.Game.LightRepair:
					car.spotLight.position += new Vector3(0, -0.75f);
					spotLight.target = car.spotLight;
					break;
				}
				// Cleared so that returning to this room later doesn't reuse the old target.
				TrainingGarageRegistry.zoomOutTarget = TrainingGarage.Game.None;
				//wait for zoom and game has been fixed and go to trainingGarageExit
				if(zoomOut != null)
					AudioSource.PlayClipAtPoint(zoomOut, Vector3.zero);
				iTween.ValueTo(gameObject, iTween.Hash("time", 0.5f, "from", 0f, "to", 1f, "onupdate", "ManageAperture"));
				//gui sync
				yield return new WaitForSeconds(0.75f);
				// Any remaining trouble shows the list again; otherwise the car drives to x = 8
				// while the exit scene loads.
				if(TrainingGarageRegistry.troubles.Count > 0){
					ShowTroubles();
				}else{
					load = Application.LoadLevelAsync("TrainingGarageExit"); 
					load.allowSceneActivation = false;
					load.priority = 1;
					iTween.MoveTo(carAnchor, iTween.Hash("time", 1f, "x", 8f, "easetype", iTween.EaseType.easeInSine));
					car.TurnEngine(true);
					yield return new WaitForSeconds(1);
					while(load.progress < 0.9f)
						yield return new WaitForEndOfFrame();
					load.allowSceneActivation = true;
				}
			}else{ //so the user has gone outside and start a new game
				//instance prefab the same place as stadium crash site and turn on engine
				car = Instantiate(TrainingGarageRegistry.activeCarPrefab, carAnchor.transform.position, Quaternion.identity) as TrainingGarageCar;
				car.transform.parent = carAnchor.transform;
				car.TurnEngine(true);
				iTween.MoveTo(carAnchor, iTween.Hash("time", 1f, "x", 0f, "easetype", iTween.EaseType.easeOutSine));
				//load scene and manage spotlight behavior
				TrainingGarageRegistry.zoomOutTarget = TrainingGarageRegistry.zoomRoomTarget;
				switch(TrainingGarageRegistry.zoomRoomTarget){
				case TrainingGarage.Game.EngineRepair:
					car.spotEngine.position += new Vector3(0, -0.75f);
					spotLight.target = car.spotEngine;
					load = Application.LoadLevelAsync("TrainingGarageEngineRepair");
					break;
				case TrainingGarage.Game.VehicleManteinance:
					car.spotEngine.position += new Vector3(0, -0.75f);
					spotLight.target = car.spotEngine;
					load = Application.LoadLevelAsync("TrainingGarageVehicleManteinance");
					break;
				case TrainingGarage.Game.LightRepair:
					car.spotLight.position += new Vector3(0, -0.75f);
					spotLight.target = car.spotLight;
					load = Application.LoadLevelAsync("TrainingGarageLightRepair");
					break;
				}
				//manage space style
				load.allowSceneActivation = false;
				load.priority = 1;
				yield return new WaitForSeconds(1.5f);
				car.TurnEngine(false);
				spotLight.followSpeed = 1;
				//hide room
				if(zoomIn != null)
					AudioSource.PlayClipAtPoint(zoomIn, Vector3.zero);
				iTween.ValueTo(gameObject, iTween.Hash("time", 0.5f, "from", 1f, "to", 0f, "onupdate", "ManageAperture"));
				//wait for room to be out of display and make the transition accross
				yield return new WaitForSeconds(0.75f);
				while(load.progress < 0.9f)
					yield return new WaitForEndOfFrame();
				load.allowSceneActivation = true;
			}			
		}else{ //so the car is outside
			bool finished = TrainingGarageRegistry.troubles.Count == 0;
			if(finished){
				load = Application.LoadLevelAsync("TrainingGarageExit");
				load.allowSceneActivation = false;
				load.priority = 1;
			}
			iTween.MoveTo(carAnchor, iTween.Hash("time", 1f, "x", 8f, "easetype", iTween.EaseType.easeInSine));
			car.TurnEngine(true);
			if(finished){
				yield return new WaitForSeconds(1);
				while(load.progress < 0.9f)
					yield return new WaitForEndOfFrame();
				load.allowSceneActivation = true;
			}
		}
	}
	
	//unify spotlight manage
	void ManageAperture (float aperture){
		if(spotLight == null)
			return;
		spotLight.aperture = aperture;
	}
}
