/*
 * Destroys its object on the first frame in which any touch begins.
 */
using UnityEngine;

public class DestroyOnFirstTap : MonoBehaviour
{
	private bool destroying;

	void Update()
	{
		if(destroying) {
			return;
		}

		foreach(Touch touch in Input.touches) {
			if(touch.phase == TouchPhase.Began){
				destroying = true;
				break;
			}
		}
		if(destroying) {
			Destroy(gameObject);
		}
	}
}
