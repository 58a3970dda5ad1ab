/*
 * Destroys the object when the acceleration magnitude moves more than treshold from its starting
 * value and is still beyond it persistence seconds later.
 */
using UnityEngine;

public class DestroyOnAccelerometerPersistance : MonoBehaviour
{
	public float treshold		= 0.25f;
	public float persistence	= 0.5f;

	private float initialMagnitude;

	private Vector2 cacheV2;

	private bool testing;

	private void Start()
	{
		// Input.acceleration is a Vector3, and the assignment keeps only x and y, so z is ignored
		// in every comparison.
		cacheV2 = Input.acceleration;
		initialMagnitude = cacheV2.magnitude;
	}

	private void Update()
	{
		if(testing) {
			return;
		}

		cacheV2 = Input.acceleration;

		if(Mathf.Abs(cacheV2.magnitude - initialMagnitude) > treshold) {
			
			testing = true;
			Invoke("Test", persistence);
		}
	}

	private void Test()
	{
		if(!testing) {
			return;
		}

		cacheV2 = Input.acceleration;

		if(Mathf.Abs(cacheV2.magnitude - initialMagnitude) > treshold) {

			Destroy(gameObject);
		}
		else {
			// A short shake clears the flag, so Update starts watching again.
			testing = false;
		}
	}
}
