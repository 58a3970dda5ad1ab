/*
 * Runs a popup of toggles whose confirm button does an action chosen by the clicked button.
 * Toggles are cleared on enable and on hide, and cancel only hides. SetupConfirmAction sets what
 * confirm does.
 */
using UnityEngine;

public class ChoicePopup : MonoBehaviour {
	
	public UIButton confirmButton;
	public UIButton cancelButton;

	UIToggle[] toggles;
	
	void Awake()
	{
		EventDelegate.Add(cancelButton.onClick, Hide);
		
		toggles = GetComponentsInChildren<UIToggle>();
		ResetToggles();
	}
	
	void Update()
	{
	}

	void CheckChoice()
	{
		bool check = false;
		foreach (UIToggle t in toggles)
		{
			if (t.value)
				check = true;
		}
		// Confirm is enabled only while at least one toggle is on.
		confirmButton.isEnabled = check ? true : false;
	}

	void OnEnable()
	{
		ResetToggles();
	}

	void Hide()
	{
		ResetToggles();
		gameObject.SetActive(false);
	}
	
	void ResetToggles()
	{
		foreach (UIToggle t in toggles)
		{
			t.optionCanBeNone = true;
			t.value = false;
			t.startsActive = false;
		}
	}

	public void SetupConfirmAction()
	{
		confirmButton.isEnabled = !UIButton.current.gameObject.GetComponent<UIToggle>().value;
		// Clearing first keeps each setup from stacking actions on top of earlier ones.
		confirmButton.onClick.Clear();
		EventDelegate.Add(confirmButton.onClick, Hide);
		// The action is picked by the first character of the clicked button's name. Any other
		// character leaves confirm only hiding the popup.
		switch(UIButton.current.name.Substring(0,1))
		{
			// Test game
			case "1":
				EventDelegate.Add(confirmButton.onClick, TestGame);
				break;
			// Save game
			case "2":
				EventDelegate.Add(confirmButton.onClick, SaveGame);
				break;
		}
	}
	
	#region Confirm Functions
	public void TestGame()
	{
		Hide();
	}
	
	public void SaveGame()
	{
		Hide();
		// Uses MBBPopupMgr only when no MBPopupMgr instance exists.
		if(MBPopupMgr.instance != null)
			MBPopupMgr.instance.ShowTitleInsertion();
		else
			MBBPopupMgr.instance.ShowTitleInsertion();
	}
	#endregion
}
