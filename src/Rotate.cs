/*
 * Spins the object about its Y axis at 100 degrees per second, starting from its Euler angles at
 * Start.
 */
using UnityEngine;

public class Rotate : MonoBehaviour{
	Vector3 angle = new Vector3(0, 0, 0);

	void  Start (){
		angle = transform.eulerAngles;
	}

	void  Update (){
		angle.y += Time.deltaTime*100;
		transform.eulerAngles = angle;
	}
}
