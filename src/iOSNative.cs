using UnityEngine;

/// <summary>
/// Native calls of the device. Declared only for now: the camera is never granted.
/// </summary>
public static class iOSNative
{
	/// <summary>
	/// Negative while the answer is pending, 0 when not granted, above 0 when granted.
	/// </summary>
	public static int CheckCameraAuthorization()
	{
		return 0;
	}

	public static void ResetCameraCheck()
	{
	}
}
