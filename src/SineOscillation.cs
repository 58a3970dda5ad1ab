/*
 * Rotates the object back and forth about one Euler axis, using the starting angle plus sin((time
 * since Awake + offset) * speed) * angle. Awake records the starting angle for the chosen axis and
 * the start time. Update rewrites only that axis each frame while oscillate is true.
 */
using UnityEngine;


public class SineOscillation : MonoBehaviour 
{
    public enum OscillationAxix
    {
        X,
        Y,
        Z
    }

    Transform t;
    public OscillationAxix axis = OscillationAxix.Z;

    public bool oscillate = true;

    [Range(0f, 180f)]
    public float angle = 2.5f;
    /// <summary>
    /// This value is read once in Awake from the axis chosen then, so changing axis later reuses
    /// the old axis's starting angle.
    /// </summary>
    float originalAngle = 0;

    [Range(0.05f, 2.0f)]
    public float speed = 1f;

    /// <summary>
    /// Offset is added to elapsed time before scaling by speed, so it acts as a time shift in
    /// seconds.
    /// </summary>
    [Range(0F, 3.14F)]
    public float offset = 0f;
    public bool randomInitialOffset = false;

    float t0 = 0;

    void Awake()
    {
        t = transform;

        switch(axis)
        {
            case OscillationAxix.X:
                originalAngle = t.eulerAngles.x;
                break;

            case OscillationAxix.Y:
                originalAngle = t.eulerAngles.y;
                break;

            case OscillationAxix.Z:
                originalAngle = t.eulerAngles.z;
                break;
        }
        
        t0 = Time.time;

        // The random offset falls between 0 and 1, a narrower range than the inspector allows.
        if (randomInitialOffset)
            offset = Random.Range(0f, 1f);
    }

    Vector3 cacheV3 = Vector3.zero;

	void Update() 
    {
        if (!oscillate)
            return;

        cacheV3 = t.eulerAngles;

        switch (axis)
        {
            case OscillationAxix.X:
                // Example: with an original angle of 90, an angle of 2.5, a speed of 1 and no
                // offset, sin reaches 1 after about 1.57 seconds, giving 92.5.
                cacheV3.x = originalAngle + Mathf.Sin((Time.time - t0 + offset) * speed) * angle;
                break;

            case OscillationAxix.Y:
                cacheV3.y = originalAngle + Mathf.Sin((Time.time - t0 + offset) * speed) * angle;
                break;

            case OscillationAxix.Z:
                cacheV3.z = originalAngle + Mathf.Sin((Time.time - t0 + offset) * speed) * angle;
                break;
        }

        t.eulerAngles = cacheV3;
	}
}
