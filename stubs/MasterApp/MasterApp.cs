// Stand-in for the master app on the device, which MKBridge reaches through two Java classes: whether it is installed,
// the signed-in family's token, the avatar and mini-game it starts this app with, token renewal, and opening it.
using UnityEngine;

public static class MasterApp
{
	/// <summary>The Java class with the values the master app hands over.</summary>
	public class Bridge
	{
		public string miniGame = "", AVATAR_ID = "", authToken = "";

		/// <summary>Renews the token (a signed-in family keeps it) and calls back the named object's method, as UnitySendMessage
		/// does; with no family signed in there is nothing to renew and no call back.</summary>
		public void RenewToken(string callbackObject, string callbackMethod)
		{
			renewals++;
			if (authToken == "") return;
			GameObject target = GameObject.Find(callbackObject);
			if (target != null) target.SendMessage(callbackMethod, "", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>The Java class that asks the device about the master app.</summary>
	public class Device
	{
		public bool IsMasterAppInstalled() { return installed; }
		public bool IsAppInstalled(string packageName) { return installed; }
		public bool OpenMasterApp() { if (installed) opened++; return installed; }
		public bool OpenApp(string action) { if (installed) opened++; return installed; }
	}

	public static bool installed;
	public static int opened, renewals;
	public static readonly Bridge bridge = new Bridge();

	/// <summary>Sets the master app as the player's settings say and answers for the two Java classes.</summary>
	public static void Setup(string bridgeClass, string deviceClass, bool isInstalled, string token, string avatar, string miniGame)
	{
		installed = isInstalled;
		opened = renewals = 0;
		bridge.authToken = token;
		bridge.AVATAR_ID = avatar;
		bridge.miniGame = miniGame;
		AndroidJavaClass.handlers[bridgeClass] = bridge;
		AndroidJavaClass.handlers[deviceClass] = new Device();
	}
}
