using UnityEngine;
using System;
using System.Text;

/// <summary>
/// Client of the sign-in server: the request flags the login flow polls, and the session values
/// kept in PlayerPrefs so a restart finds them.
/// </summary>
public static class APIManager
{
	public delegate void APICallback(string installationID, string secretKey);

	private const string KEY_INSTALLATION_ID = "installation_id";
	private const string KEY_SECRET_KEY = "secret_key";
	private const string KEY_SESSION_ID = "session_id";
	private const string KEY_USERNAME = "saved_username";
	private const string KEY_PWD = "saved_password";
	private const string KEY_LOGIN_TOKEN = "session_token";

	public static bool checkSession { get; set; }
	public static bool requesting { get; set; }
	public static bool renewingSession { get; set; }
	public static bool renewingTokenIOS { get; set; }
	public static bool sessionRegistered { get; set; }
	public static bool sessionStarted { get; set; }
	public static bool logged { get; set; }
	public static bool appIsLoaddingContent { get; set; }

	public static string savedLoginToken { get { return _loginToken; } set { _loginToken = value; } }
	public static string _installationID { get; private set; }
	public static string _secretKey { get; private set; }
	public static string _sessionID { get; private set; }
	public static string _loginUsername { get; private set; }
	public static string loginPwd { get; private set; }
	public static string _loginToken { get; private set; }

	/// <summary>
	/// Forgets the session, the login and the token, here and in PlayerPrefs.
	/// </summary>
	public static void FlushAPIData()
	{
		_installationID = _secretKey = _sessionID = _loginUsername = loginPwd = _loginToken = string.Empty;
		sessionRegistered = sessionStarted = logged = false;
		SaveAPIData();
	}

	public static void SaveAPIData()
	{
		PlayerPrefs.SetString(KEY_INSTALLATION_ID, _installationID ?? string.Empty);
		PlayerPrefs.SetString(KEY_SECRET_KEY, _secretKey ?? string.Empty);
		PlayerPrefs.SetString(KEY_SESSION_ID, _sessionID ?? string.Empty);
		PlayerPrefs.SetString(KEY_USERNAME, _loginUsername ?? string.Empty);
		PlayerPrefs.SetString(KEY_PWD, loginPwd ?? string.Empty);
		PlayerPrefs.SetString(KEY_LOGIN_TOKEN, _loginToken ?? string.Empty);
	}

	public static void SessionRegister(APICallback callback) { }

	public static void SessionStart(Action<string> callback) { }

	public static void UserLogin(string username, string password, Action<string> callback) { }

	public static void UserInfo(Action<LoggedUserInfo> callback, bool useToken) { }

	public static void ChildAvatarsInfo(Action<ChildAvatarsInfo> callback, bool useToken) { }

	/// <summary>
	/// Lower-case hexadecimal text of the bytes, two digits each.
	/// </summary>
	public static string ToHexString(byte[] bytes)
	{
		StringBuilder sb = new StringBuilder(bytes.Length * 2);
		foreach (byte b in bytes)
			sb.Append(b.ToString("x2"));
		return sb.ToString();
	}
}
