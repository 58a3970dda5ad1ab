/*
 * Shows and hides the two editor-choice popups, hiding both at Start. SetPopup copies the Loading
 * component of the tile that opened a popup into that popup's RadioPopup, so confirming loads
 * through that tile.
 */
using UnityEngine;

public class PopupMngr : MonoBehaviour {
	
	public GameObject radioPopup;
	public GameObject mbRadioPopup;
	
	void Start()
	{
		HideAll();
	}
	
	// =================== BEGIN STORIES ========================
	public void ShowRadioPopup(string arg)
	{
		radioPopup.SetActive(true);
	}
	
	public void HideRadioPopup()
	{
		radioPopup.SetActive(false);
	}
	// =================== END STORIES ========================


	// =================== BEGIN MAGIC BRAINS ========================
	public void ShowMBRadioPopup(string arg)
	{
		mbRadioPopup.SetActive(true);
	}
	
	public void HideMBRadioPopup()
	{
		mbRadioPopup.SetActive(false);
	}
	// =================== END MAGIC BRAINS ========================


	public void SetPopup(GameObject radioPopup, GameObject gametileGO)
	{
		// The parameter hides the field of the same name, so the object passed in is the one used.
		radioPopup.GetComponentInChildren<RadioPopup>().loadingComp = gametileGO.GetComponentInChildren<Loading>();
	}
	
	public void HideAll()
	{
		HideRadioPopup();
		HideMBRadioPopup();
	}
	
}
