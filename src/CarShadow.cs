/*
 * Pins the object's height to a floor level chosen by the scene name, keeping x and z, and removes
 * the object in tyre or repaint scenes.
 */
using UnityEngine;

public class CarShadow : MonoBehaviour {
	
	private Transform t;
	private Vector3 cacheV3 = new Vector3();
	private float floorY = -2;
	
	// Use this for initialization
	void Start () {
		t = transform;
		string level = Application.loadedLevelName.ToLower();
		if(level.Contains("tyre") || level.Contains("repaint"))
			Destroy(gameObject);
		else if(level.Contains("chassis"))
			floorY = -1.63f;
		else if(level.Contains("carpick"))
			floorY = -1.1f;			
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// LateUpdate runs after every Update, so this overrides any height set that frame.
		cacheV3 = t.position;
		cacheV3.y = floorY;
		t.position = cacheV3;
	}
	
}
