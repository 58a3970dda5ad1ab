/*
 * Hides the lights-on sprite at Awake and shows it when TurnOnTheLights is called.
 */
using UnityEngine;

public class TrainingGarageEngineRepairLight : MonoBehaviour {

	public SpriteRenderer lightsOn;
	
	void Awake() {
		if(lightsOn != null)
			lightsOn.enabled = false;
	}
	
	public void TurnOnTheLights() {
		if(lightsOn != null)
			lightsOn.enabled = true;
	}
}
