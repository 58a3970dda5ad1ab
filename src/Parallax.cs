/*
 * Each LateUpdate sets this object's position axis by axis. An axis that is not ignored takes the
 * needle's coordinate passed through RangeMapper with the needle range minNeedle..maxNeedle and
 * the position range minPosition..maxPosition. An ignored axis keeps the object's current
 * coordinate. StopParallax and StartParallax only toggle the flag that gates this update.
 */
using UnityEngine;


public class Parallax : MonoBehaviour 
{
    public bool ignoreY = true;
    public bool ignoreZ = true;
    public bool enableParallax = true;

    public Vector3 minPosition;
    public Vector3 maxPosition;

    public Transform needle;
    public Vector3 minNeedle;
    public Vector3 maxNeedle;

    public bool ignoreX;

    Transform t;
    
    void Awake()
    {
        t = transform;
    }
    
    Vector3 cacheV3_0 = Vector3.zero,
            cacheV3_1 = Vector3.zero;

	void LateUpdate() 
    {
        if (!enableParallax)
            return;

        // The needle must be assigned whenever enableParallax is true, because it is read every
        // frame.
        cacheV3_0 = needle.position;
        cacheV3_1 = t.position;

        // With the defaults (ignoreY and ignoreZ true, ignoreX false), only x follows the needle.
        t.position = new Vector3(   ignoreX ? cacheV3_1.x : cacheV3_0.x.RangeMapper(minNeedle.x, maxNeedle.x, minPosition.x, maxPosition.x),
                                    ignoreY ? cacheV3_1.y : cacheV3_0.y.RangeMapper(minNeedle.y, maxNeedle.y, minPosition.y, maxPosition.y),
                                    ignoreZ ? cacheV3_1.z : cacheV3_0.z.RangeMapper(minNeedle.z, maxNeedle.z, minPosition.z, maxPosition.z));
	}

    public void StopParallax()
    {
        enableParallax = false;
    }
    public void StartParallax()
    {
        enableParallax = true;
    }
}
