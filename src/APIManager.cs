using UnityEngine;
using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MiniJSON;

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
	/// <summary>
	/// The sign-in server's address is a setting, kept under this PlayerPrefs key.
	/// </summary>
	private const string KEY_SERVER_URL = "server_url";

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

	/// <summary>
	/// Asks for a new installation id and its secret key; sessionRegistered tells whether they came.
	/// </summary>
	public static void SessionRegister(APICallback callback)
	{
		Post("session/register", "device_id=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier), delegate(string reply, WebHeaderCollection headers, string error)
		{
			if (error == null)
			{
				IDictionary json = Json.Deserialize(reply) as IDictionary;
				_installationID = json["installation_id"] as string;
				_secretKey = json["secret_key"] as string;
				sessionRegistered = true;
			}
			callback(_installationID, _secretKey);
		});
	}

	/// <summary>
	/// Starts a session for the installation, signed with its secret key; sessionStarted tells whether it began.
	/// </summary>
	public static void SessionStart(Action<string> callback)
	{
		string data = "installation_id=" + Uri.EscapeDataString(_installationID) + "&signature=" + Uri.EscapeDataString(Utils.HMACSHA1_Hash(_installationID, _secretKey));
		Post("session/start", data, delegate(string reply, WebHeaderCollection headers, string error)
		{
			if (error == null)
			{
				_sessionID = (Json.Deserialize(reply) as IDictionary)["session_id"] as string;
				sessionStarted = true;
			}
			callback(_sessionID);
		});
	}

	/// <summary>
	/// Signs in with an email and password in the started session. The callback gets the reply's headers, holding
	/// the x-reply-token (the login token) on success, or the error text holding its HTTP code, such as "(465)".
	/// </summary>
	public static void UserLogin(string username, string password, Action<string> callback)
	{
		string data = "session_id=" + Uri.EscapeDataString(_sessionID) + "&email=" + Uri.EscapeDataString(username) + "&password=" + Uri.EscapeDataString(password);
		Post("user/login", data, delegate(string reply, WebHeaderCollection headers, string error)
		{
			if (error == null && !string.IsNullOrEmpty(headers["X-Reply-Token"]))
			{
				_loginToken = headers["X-Reply-Token"];
				_loginUsername = username;
				loginPwd = password;
				logged = true;
			}
			callback(error ?? headers.ToString());
		});
	}

	/// <summary>
	/// The signed-in user, asked with the login token (or else the session id); null on a failure. A refused token
	/// sets checkSession, so that the token is renewed.
	/// </summary>
	public static void UserInfo(Action<LoggedUserInfo> callback, bool useToken)
	{
		Get("user/info", useToken, delegate(string reply)
		{
			callback(reply == null ? null : new LoggedUserInfo(reply));
		});
	}

	/// <summary>
	/// The signed-in family's children, asked as UserInfo asks; null on a failure.
	/// </summary>
	public static void ChildAvatarsInfo(Action<ChildAvatarsInfo> callback, bool useToken)
	{
		Get("user/children", useToken, delegate(string reply)
		{
			callback(reply == null ? null : new ChildAvatarsInfo(reply));
		});
	}

	/// <summary>
	/// Posts a text to the family diary for the avatar, with the login token; the callback tells whether it was taken.
	/// </summary>
	public static void DiaryShare(string avatarID, string text, Action<bool> callback)
	{
		string data = "token=" + Uri.EscapeDataString(_loginToken ?? string.Empty) + "&avatar_id=" + Uri.EscapeDataString(avatarID) + "&text=" + Uri.EscapeDataString(text);
		Post("diary/share", data, delegate(string reply, WebHeaderCollection headers, string error)
		{
			callback(error == null);
		});
	}

	private static void Post(string path, string data, Action<string, WebHeaderCollection, string> answer)
	{
		string url = PlayerPrefs.GetString(KEY_SERVER_URL) + path;
		WebHeaderCollection headers = null;
		Request(delegate { return Utils.HTTPPOSTData(url, data, out headers); }, delegate(string reply, string error)
		{
			answer(reply, headers, error);
		});
	}

	private static void Get(string path, bool useToken, Action<string> answer)
	{
		string url = PlayerPrefs.GetString(KEY_SERVER_URL) + path;
		string auth = (useToken ? _loginToken : _sessionID) ?? string.Empty;
		Request(delegate { return Utils.HTTPGET(url, Utils.NameValuePairs("X-Auth-Token", auth)); }, delegate(string reply, string error)
		{
			if (error != null && error.Contains("(401)"))
			{
				checkSession = true;
			}
			answer(reply);
		});
	}

	/// <summary>
	/// Runs the call on a background task and gives its answer (the reply, or the error text) on a later frame, on
	/// the main thread, clearing requesting.
	/// </summary>
	private static void Request(Func<string> call, Action<string, string> answer)
	{
		requesting = true;
		runner.StartCoroutine(WaitForAnswer(Task.Run(call), answer));
	}

	private static IEnumerator WaitForAnswer(Task<string> task, Action<string, string> answer)
	{
		do
		{
			yield return null;
		}
		while (!task.IsCompleted);

		requesting = false;
		if (task.IsFaulted)
		{
			answer(null, task.Exception.InnerException.Message);
		}
		else
		{
			answer(task.Result, null);
		}
	}

	/// <summary>
	/// The persistent object whose coroutines wait for the answers.
	/// </summary>
	private class APIRunner : MonoBehaviour
	{
	}

	private static APIRunner _runner;
	private static APIRunner runner
	{
		get
		{
			if (_runner == null)
			{
				GameObject go = new GameObject("[API_MGR]");
				_runner = go.AddComponent<APIRunner>();
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
			return _runner;
		}
	}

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
