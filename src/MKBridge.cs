/*
 * A singleton component that reads state from Android Java classes and calls into them through
 * AndroidJavaClass. The instance getter creates the component on a new persistent GameObject when
 * none exists. Awake registers whichever instance wakes, and OnDestroy clears the reference.
 * Refresh copies the Java-side mini game, avatar id and auth token into fields and pushes the
 * token to APIManager.savedLoginToken. It runs from Start, from IsLogged and from the renewal
 * callback. Log builds a text dump of bridge and APIManager state with the secret-like values
 * masked.
 */
using UnityEngine;

public class MKBridge :MonoBehaviour {
	
	private string _miniGame;
	private string _savedInstallationID;
	private string _savedSecretKey;
	private string _savedSessionID;
	private string _savedUsername;
	private string _savedPwd;
	private string _savedLoginToken;
	private string _savedAvatar;
	
	public string mkPackage = "com.symerex.magickinder";

	public static bool ignoreMKCheck = false;
	
	// Prefixes for Player Preferences
	//
	// for playerprefs, must be similar prefix in all files
	private const string PREFIX_MK = "";

	// names for variables saved in player preferences
	private const string KEY_INSTALLATION_ID 	= "installation_id";
	private const string KEY_SECRET_KEY		 	= "secret_key";
	private const string KEY_SESSION_ID 		= "session_id";
	private const string KEY_USERNAME 			= "saved_username";
	private const string KEY_PWD 				= "saved_password";
	private const string KEY_LOGIN_TOKEN 		= "session_token";
	

	private const string MK_JAVA_PATH 	= "com.symerex.magickinder.xtappreceiver.MKBridge";
	private const string MK_APP_JAVA_PATH 	= "com.symerex.magickinder.xtappreceiver.MKBridgeApplication";
	
	private static MKBridge _instance = null;
	
	public static MKBridge instance {
		get {
			// Unity's null check also treats a destroyed instance as null. AddComponent runs Awake
			// right away, which sets _instance and renames the object.
			if(_instance == null) {
				_instance = new GameObject(" ").AddComponent<MKBridge>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	public string miniGame {
		get {
			return _miniGame;
		}
	}
	
	public string savedInstallationID {
		get {
			return _savedInstallationID;
		}
		set {
			_savedInstallationID = value;
		}
		
	}
	
	public string savedSecretKey {
		get {
			return _savedSecretKey;
		}
		set {
			_savedSecretKey = value;
		}
	}
	
	public string savedSessionID {
		get {
			return _savedSessionID;
		}
		set {
			_savedSessionID = value;
		}
	}
	
	
	public string savedUsername {
		get {
			return _savedUsername;
		}
		set {
			_savedUsername = value;
		}
	}
	
	public string savedPwd {
		get {
			return _savedPwd;
		}
		set {
			_savedPwd = value;
		}
	}
	
	public string savedLoginToken {
		get {
			return _savedLoginToken;
		}
		set {
			_savedLoginToken = value;
		}
	}
	
	public string mkAvatarID {
		get {
			return _savedAvatar;
		}
		set {
			_savedAvatar = value;
		}
	}



	void Awake () {
		// A later instance replaces the stored reference.
		_instance = this;
		gameObject.name = "MKBridge";
	}
	
	// Use this for initialization
	void Start () {
		Refresh ();
	}
	
	void OnDestroy() {
		_instance = null;
	}
	
	public void Refresh() {
		
		// Each read creates a new AndroidJavaClass. The installation id, secret key and session id
		// are reset to null here and are not read from Java.
		_miniGame = new AndroidJavaClass(MK_JAVA_PATH).GetStatic<string>("miniGame");
		_savedAvatar = new AndroidJavaClass(MK_JAVA_PATH).GetStatic<string>("AVATAR_ID");
		_savedInstallationID = null;
		_savedSecretKey = null;
		_savedSessionID = null;
		_savedLoginToken = new AndroidJavaClass(MK_JAVA_PATH).GetStatic<string>("authToken");
		APIManager.savedLoginToken = savedLoginToken;
	}
	
	
	public bool IsMasterAppInstalled()
	{
		bool result = false;
		result = new AndroidJavaClass (MK_APP_JAVA_PATH).CallStatic<bool> ("IsMasterAppInstalled");
		return result;
	}
	

	public bool IsAppInstalled(string packageName)
	{
		bool result = false;
		// On success, the package name is remembered in mkPackage.
		result = new AndroidJavaClass (MK_APP_JAVA_PATH).CallStatic<bool> ("IsAppInstalled", packageName);
		if(result) {
			mkPackage = packageName;
		}
		return result;
	}
	
	
	public bool IsLogged() {
		Refresh();
		bool result = false;
		// A token counts only if it is non-empty and does not contain "error", so "error:expired"
		// gives false.
		result = !string.IsNullOrEmpty(_savedLoginToken) && !_savedLoginToken.Contains("error");
		if (result) {
			APIManager.savedLoginToken = savedLoginToken;
		}
		return result; 
	}
	
	public void OpenStore () {
		Application.OpenURL("market://details?id=com.symerex.magickinder.tablet");
	}
	
	
	public void OpenMagicKinderApp ()
	{
		OpenMagicKinderAppLogin ();
	}
	
	
	//opens master app in login mode
	public void OpenMagicKinderAppLogin (){
		
		string packageName = "magickinder";

		bool result = false; 
		packageName+="mb";
		result = new AndroidJavaClass (MK_APP_JAVA_PATH).CallStatic<bool> ("OpenMasterApp");
		if(!result) {
			// Tried only when OpenMasterApp returns false, and it opens the app by an action
			// string instead.
			result = new AndroidJavaClass (MK_APP_JAVA_PATH).CallStatic<bool> ("OpenApp", "com.symerex.magickinder.OPEN_MK_APP");
		}
		
	}

	public void SetAuthToken(string token) {
		// One chained assignment updates both the local token and APIManager.
		APIManager.savedLoginToken = savedLoginToken = token;
	}
	
	/// <summary>
	/// The names of a GameObject and a method are passed to the Java RenewToken call instead of a
	/// value being returned.
	/// </summary>
	public void RenewAuthToken(string callbackGO, string callbackMethodName) {
		new AndroidJavaClass (MK_JAVA_PATH).CallStatic("RenewToken", callbackGO, callbackMethodName);
	}
	
	public void GetAuthTokenCallback() {
		// Rereads only the token, while RenewAuthTokenCallback reruns the whole Refresh.
		_savedLoginToken = new AndroidJavaClass (MK_JAVA_PATH).GetStatic<string>("authToken");
		APIManager.savedLoginToken = savedLoginToken;
	}
	
	public void RenewAuthTokenCallback() {
		Refresh();
	}

	private static string MaskSecret(string value) {
		// Shows only whether a value is set: "***" when it is, empty otherwise, so the dump never
		// holds the value itself.
		return string.IsNullOrEmpty(value) ? string.Empty : "***";
	}

	/// <summary>
	/// Unmasked values are printed as they are; LoginManager.instance must be reachable for the
	/// last lines.
	/// </summary>
	public string Log() {
		string _text = string.Empty;
		_text += "Minigame (" + _miniGame + ")\n";
		_text += "Saved_Avatar (" + _savedAvatar + ")\n";
		_text += "_MKsavedInstallationID (" + _savedInstallationID + ")\n";
		_text += "_APIsavedInstallationID (" + APIManager._installationID + ")\n";
		_text += " _MKsavedSecretKey (" + MaskSecret(_savedSecretKey) + ")\n";
		_text += " _APIsavedSecretKey (" + MaskSecret(APIManager._secretKey) + ")\n";
		_text += " _MKsavedSessionID (" + _savedSessionID + ")\n";
		_text += " _APIsavedSessionID (" + APIManager._sessionID + ")\n";
		_text += " _MKsavedLoginToken (" + MaskSecret(_savedLoginToken) + ")\n";
		_text += " _APIsavedLoginToken (" + MaskSecret(APIManager.savedLoginToken) + ")\n";
		_text += " _MKsavedUsername (" + _savedUsername + ")\n";
		_text += " _APIsavedUsername (" + APIManager._loginUsername + ")\n";
		_text += " _MKsavedPwd (" + MaskSecret(_savedPwd) + ")\n";
		_text += " _APIsavedPwd (" + MaskSecret(APIManager.loginPwd) + ")\n";
		_text += "PROFILE MODE:" + LoginManager.instance.profileMode + "\n";
		_text += "PLAYER NAME:" + Registry.avatarName + "\n";
		_text += "MOUSE CHECK:" + Registry.checkMouse + "\n";
		_text += "FROM AVATAR TO GUEST: " + LoginManager.instance.fromAvatarToGuest + "\n";
		_text += "FROM GUEST TO AVATAR: " + LoginManager.instance.fromGuestToAvatar;
		
		return _text;
	}
}
