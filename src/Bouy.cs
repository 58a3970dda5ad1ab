/*
 * Starts an endless eased up-and-down bob of amplitude over time, delayed by offset times time,
 * then removes itself.
 */
using UnityEngine;

public class Bouy : MonoBehaviour
{
	[Range(0.0f, 1.0f)]
	public float offset;
	public float amplitude	= 0.2f;
	[Range(0.5f, 5.0f)]
	public float time		= 2.5f;

	void Start()
	{
		iTween.MoveBy(gameObject, iTween.Hash("delay", time * offset, "time", time, "y", amplitude, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutQuad));
		Destroy(this);
	}
}
