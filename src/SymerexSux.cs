/*
 * Exposes a method that destroys the assigned TextBoundsLimiter component, if one is set.
 */
using UnityEngine;

public class SymerexSux : MonoBehaviour{

	public TextBoundsLimiter comp;

	void  Start (){
	}

	public void  CompDestroy (){
		if(comp != null)
		{
			Destroy (comp);
		}
	}

}
