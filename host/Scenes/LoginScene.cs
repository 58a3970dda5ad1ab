// The scene "Login": the app's first scene, whose LoginController starts the master-app check.
using UnityEngine;

public static class LoginScene
{
	public static void Build()
	{
		Make.MainCamera();
		Make.Go("LoginController", null, 0f, 0f, typeof(LoginController));
	}
}
