/*
 * Spins the object about its Z axis at degreesPerSeconds, counter-clockwise when CCW is set.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour
{
	[Range(0.0f, 360.0f)]
	public float	degreesPerSeconds = 35.0f;
	public bool		CCW;

	private Transform t;

	private void Awake()
	{
		t = transform;
	}

	private void Update()
	{
		t.eulerAngles += Vector3.forward * degreesPerSeconds * Time.deltaTime * (CCW ? 1.0f : -1.0f);
	}
}
