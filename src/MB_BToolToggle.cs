/*
 * Wraps a UIToggle as one tab of the picture toolbar. All tabs share group 1, and Awake lets none
 * be selected. ToggleState shows this tab's grid when it is on and records the toggle value 0.1 s
 * later. ButtonCallback therefore acts on that earlier recorded state, not on the value the
 * current click set.
 */
using UnityEngine;
using System.Collections;

public class MB_BToolToggle : MonoBehaviour {

	private bool toggleState = false;
	public UIToggle toggleComp;
	
	void Awake()
	{
		toggleComp = GetComponent<UIToggle>();
		toggleComp.group = 1;
		toggleComp.optionCanBeNone = true;
	}
	
	public void ButtonCallback()
	{
		if(toggleState)
		{
			ToggleToolbar();
		}
	}
	
	public void ToggleState()
	{
		StartCoroutine("ToggleToggleState");
	}
	
	IEnumerator ToggleToggleState()
	{
			if(toggleComp.value) 
			{
				ShowGrid();
			}
			
			yield return new WaitForSeconds(0.1f);
			
			toggleState = toggleComp.value;
	}
	
	public void SwitchToggle(bool toggleValue)
	{
		toggleComp.value = toggleValue;
	}
	
	public void ShowGrid()
	{
		MBBImagesScrollviewCtrl.instance.ShowGrid(tag);
		// Moves the marker triangle only when its world x differs from this tab's. The tween runs
		// from the triangle's current local position to this tab's local x, keeping the triangle's
		// own y.
		if(ScrollviewTriangle.instance.transform.position.x != this.transform.position.x)
		{
			ScrollviewTriangle.instance.triangleTP.from = ScrollviewTriangle.instance.triangleTP.transform.localPosition;
			ScrollviewTriangle.instance.triangleTP.to = new Vector3(this.transform.localPosition.x, ScrollviewTriangle.instance.triangleTP.transform.localPosition.y, 0f);
			ScrollviewTriangle.instance.triangleTP.ResetToBeginning();
			ScrollviewTriangle.instance.triangleTP.enabled = true;
			ScrollviewTriangle.instance.triangleTP.PlayForward();
		}
	}
	
	private void ToggleToolbar()
	{
		MBBImagesScrollviewCtrl.instance.ToggleToolbar();
	}
	
	public void ResetToggle()
	{
		toggleComp.value = false;
	}
}
