/*
 * Forwards a tap to the parent's Click only if MouseDown came first, and a frame with no touches
 * cancels the pending press.
 */
using UnityEngine;

public class TrainingGarageMiniGameInputHandler : MonoBehaviour
{
	private bool downState = false;
	
	void Update()
	{
		if(Input.touches.Length == 0)
		{
			downState = false;
		}
	}
	
	void MouseDown()
	{
		downState = true;
	}
	
	void MouseUp()
	{
		if(!downState) return;
		
		downState = false;
		transform.parent.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
	}
}
