/*
 * Tool button in NGUI toggle group 1, where every option may be off; turning it on shows the
 * matching grid by tag and slides the scrollview triangle under it, and pressing it while already
 * on toggles the toolbar.
 */
using UnityEngine;
using System.Collections;

public class MBToolToggle : MonoBehaviour {

	public bool toggleState = false;
	public UIToggle toggleComp;
	
	void Awake()
	{
		toggleComp = GetComponent<UIToggle> ();

		toggleComp.group = 1;
		toggleComp.optionCanBeNone = true;
	}

	public void ButtonCallback()
	{
		if( toggleState ) {
			ToggleToolbar();
		}
		
		if( tag == "Numbers" ) {
			ShowGrid();
		}
	}

	public void ToggleState()
	{
		StartCoroutine("ToggleToggleState");
	}

	/// <summary>
	/// toggleState copies the toggle only after 0.1 s, so during that window ButtonCallback still
	/// sees the state from before the change.
	/// </summary>
	IEnumerator ToggleToggleState()
	{
		if( toggleComp.value == true ) {
			ShowGrid();
		}
		yield return new WaitForSeconds(0.1f);
		toggleState = toggleComp.value;
	}

	public void SwitchToggle( bool toggleValue )
	{
		toggleComp.value = toggleValue;
	}

	public void ShowGrid()
	{
		ImagesScrollviewCtrl.instance.ShowGrid (this.tag);

		//Move Triangle
		if( ScrollviewTriangle.instance.transform.position.x != this.transform.position.x ) {
			ScrollviewTriangle.instance.triangleTP.from = ScrollviewTriangle.instance.triangleTP.transform.localPosition;
			ScrollviewTriangle.instance.triangleTP.to = new Vector3 (this.transform.localPosition.x,ScrollviewTriangle.instance.triangleTP.transform.localPosition.y,0);
			ScrollviewTriangle.instance.triangleTP.ResetToBeginning ();
            ScrollviewTriangle.instance.triangleTP.enabled = true;
			ScrollviewTriangle.instance.triangleTP.PlayForward();
		}
	}

	void ToggleToolbar()
	{
		ImagesScrollviewCtrl.instance.ToggleToolbar ();
	}

	public void ResetToggle()
	{
		toggleComp.value = false;
	}
}
