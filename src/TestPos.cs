using UnityEngine;

public class TestPos : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Shows this object's world position on screen each frame.
	/// </summary>
	void OnGUI()
	{
		GUILayout.Box(transform.position.ToString());
	}
}
