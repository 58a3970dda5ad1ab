/*
 * Quits the application on confirm, or destroys this panel's object on cancel.
 */
using UnityEngine;

public class ExitConfirmPanel : MonoBehaviour
{
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	public void QuitCallback()
	{
		Application.Quit();
	}
	
	public void CancelCallback()
	{
		Destroy(this.gameObject);
	}
}
