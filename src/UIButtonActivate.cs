using UnityEngine;

/// <summary>
/// Sample script showing how easy is it to activate an object when the user activates something in your scene.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// Target game object to activate.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// The state to set the target to on click.
	/// </summary>

	public bool state = true;

	/// <summary>
	/// Each click sets the same fixed state, so it never toggles; a missing target is ignored.
	/// </summary>
	void OnClick () { if (target != null) NGUITools.SetActive(target, state); }
}
