using UnityEngine;

//pulse the object position so drawws the atention on it on a menu
public class PulseHiglight : MonoBehaviour {

	//inspector
	public float speed = 1;			//speed
	public float angle = 5;			//angle
	[Range(0, 0.5f)]
	public float treshold = 0.1f;	//the maximun and minium alpha change
	//unity entry point
	void Update () {
		//ensure that the maximun change wont be higher than center (0.5f), just a hardlimit
		//apply alpha change from min(lowest change afecting the alpha 0 - no change, positive or negative) to max color
		Pulse(Mathf.Lerp(0, treshold, 0.5f + Mathf.Sin(Time.time * speed) * 0.5f));
		//apply some rotation to give some realism
		transform.Rotate(Mathf.Sin(Time.time * speed) * angle * Vector3.forward);
	}
	//apply alpha change
	void Pulse(float phase){
		// Needs a shader with a _Cutoff property; renderer.material makes a copy of the material
		// for this object.
		renderer.material.SetFloat("_Cutoff", phase);
	}
}
