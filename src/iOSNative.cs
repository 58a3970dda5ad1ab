using UnityEngine;

/// <summary>
/// Native calls of the device.
/// </summary>
public static class iOSNative
{
	private static AsyncOperation cameraRequest;

	/// <summary>
	/// Negative while the answer is pending, 0 when not granted, above 0 when granted. The first call asks the user.
	/// </summary>
	public static int CheckCameraAuthorization()
	{
		if (cameraRequest == null)
			cameraRequest = Application.RequestUserAuthorization(UserAuthorization.WebCam);

		if (!cameraRequest.isDone)
			return -1;

		return Application.HasUserAuthorization(UserAuthorization.WebCam) ? 1 : 0;
	}

	/// <summary>
	/// Forgets the answer, so the next check asks again.
	/// </summary>
	public static void ResetCameraCheck()
	{
		cameraRequest = null;
	}
}
