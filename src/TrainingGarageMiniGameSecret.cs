/*
 * Works like a tap forwarder, but a completed tap first sets the grandparent button's game to
 * gameAlias and then sends that button Click.
 */
using UnityEngine;

public class TrainingGarageMiniGameSecret: MonoBehaviour
{
	public TrainingGarage.Game gameAlias;
	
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
		var script = transform.parent.parent.GetComponent<TraininggarageMiniGameButton>();
		script.game = gameAlias;
		script.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
	}
}
