/*
 * Drives a material's "_blurSizeXY" float with the Up and Down buttons, changing it by one unit
 * per second of holding and keeping it between 0 and 20. It also prints the current value on
 * screen.
 */
using UnityEngine;

public class BlurControl : MonoBehaviour{

	float value = 0f;

	void  Start (){
		value = 0f;
		transform.renderer.material.SetFloat("_blurSizeXY",value);
	}

	void  Update (){
		if(Input.GetButton("Up"))
		{
			// Holding Up for 3 seconds from 0 gives 3, and the clamp below holds the value at 20.
			value+= Time.deltaTime;
			if(value>20f)
				value =20f;
			transform.renderer.material.SetFloat("_blurSizeXY",value);
		}
		else if(Input.GetButton("Down"))
		{
			value= (value- Time.deltaTime)%20f;
			if(value<0f)
				value = 0f;
			transform.renderer.material.SetFloat("_blurSizeXY",value);
		}
	}
	
	void  OnGUI (){
		GUI.TextArea(new Rect(10,10,200,50), "Press the 'Up' and 'Down' arrows \nto interact with the blur plane\nCurrent value: "+value );
	}
}
