/*
 * Shows the button only while the master app is installed, hiding it with zero scale, and spawns
 * the parental popup when a press begun in MouseDown is released.
 */
using UnityEngine;

public class MasterAppLinkButton : MonoBehaviour 
{
	public GameObject parentalPopupPrefab;	
	private bool downState;
	
	void Start()
	{
	}
	
	void Update()
	{
		if(LoginManager.instance.IsMasterAppInstalled())
		{
			this.transform.localScale = Vector3.one;

			// With no active touches, any pending press is cancelled.
			if(Input.touches.Length == 0)
				downState = false;
		}
		else
		{
			this.transform.localScale = Vector3.zero;
		}
		
	}

	public void ButtonCallback()
	{
		if(parentalPopupPrefab != null)
		{
			GameObject prefab = Instantiate(parentalPopupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}
	}

	void MouseDown()
	{
		// Presses are ignored while the camera module instance exists.
		if(DorriBexCameraModule.instance != null)
			return;

		downState = true;
	}
	
	void MouseUp()
	{
		if(!downState || Application.isLoadingLevel)
			return;
		
		downState = false;
		
		ButtonCallback();
	}
}
