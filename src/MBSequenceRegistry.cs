using UnityEngine;

public class MBSequenceRegistry : MonoBehaviour {
	public static string sequenceToPlayXmlPath = @"C:\Users\player\AppData\LocalLow\Studio Example\DorriBex_ Sequence\games_data\MBS_00001.xml";

	static int _wrongAttemps = 0;
	/// <summary>
	/// Static, so the count lasts across scene loads until Awake sets it back to zero.
	/// </summary>
	public static int wrongAttemps {
		get { 
			return _wrongAttemps;
		}
		set { 
			_wrongAttemps = value;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
