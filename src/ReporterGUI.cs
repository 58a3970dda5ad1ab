/*
 * Passes each OnGUI call to the Reporter on the same object, which is looked up once in Awake.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour{

	Reporter reporter ;

	public ReporterGUI () {
	}

	void  Awake (){
		reporter = gameObject.GetComponent<Reporter>() ;
	}


	void  OnGUI (){
		reporter.OnGUIDraw() ;
	}


}
