/*
 * Persistent manager that chooses between guest and avatar profiles by checking, through MKBridge,
 * whether the master app is installed and logged in, and runs the session and login handshakes
 * with APIManager. Each request follows one pattern: it is sent with APICallback or LoginCallback,
 * then WaitForCallback polls APIManager.requesting until a callback clears it or ten seconds pass.
 * CheckSession registers and then starts a session, with up to three tries each, before CheckLogin
 * sends credentials. CheckMKIntegration is the entry point and runs again when the app resumes.
 * Progress and errors reach the user through APIManager.appIsLoaddingContent and popups on
 * UIMKInteraction.instance.
 */
#pragma warning disable 0219
using UnityEngine;
using System.Collections;
using System;

public class LoginManager : MonoBehaviour
{
	//Attributes
	private const float MAX_TIMEOUT = 10;
	/// <summary>
	/// Attempts per step in CheckSession; the shared requestTries counter is reset to 0 after each
	/// loop.
	/// </summary>
	private const int MAX_RETRIES = 3;
	
	public bool fromMasterApp;
	public ProfileMode profileMode;
	
	/// <summary>
	/// LoadProfile sets one of these only when the mode really changes between guest and avatar,
	/// and clears both on any other call.
	/// </summary>
	public bool fromGuestToAvatar;
	public bool fromAvatarToGuest;
	
	/// <summary>
	/// Localization key chosen by LoginCallback from the error code in the reply; CheckLogin shows
	/// it and then resets it to null.
	/// </summary>
	public string requestError;
	private int requestTries;
	
	private bool started = false;
	
	//GODMODE
	public bool forceInstalled = true;
	public bool forceLogged = true;
	
	/// <summary>
	/// LoadLevel starts a load only while this is false; LoadGameScreen sets it false once the new
	/// scene is active.
	/// </summary>
	public bool levelLoading = true;
		
	/// <summary>
	/// Seconds counted by WaitForCallback, reset to 0 at the start of each wait.
	/// </summary>
	private float waitTime;
	
	//Singleton pattern
	private static LoginManager _instance = null;
	/// <summary>
	/// Returns the manager registered in Awake, or creates a persistent [MK_MGR] object when none
	/// exists; OnDestroy clears the reference so the next access builds a new one.
	/// </summary>
	public static LoginManager instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = new GameObject("[MK_MGR]");
				_instance = go.AddComponent<LoginManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	public bool connectionIsAvailable
	{
		// True for carrier data or local network reachability; this reports a route, not whether a
		// server answers.
		get{return ((Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) || (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork));}
	}
	
	#region MonoBehaviour
	// Use this for initialization
	void Awake()
	{
		_instance = this;
	}
	
	void Start()
	{
		// Lets OnApplicationPause run the resume check only after Start has run.
		started = true;
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		// On pause, every UIInput is deselected and the touch keyboard closed so no text field
		// stays focused in the background.
		if(pauseStatus)
		{
			UIInput[] textInputs = FindObjectsOfType<UIInput>(); 
			foreach(UIInput input in textInputs)
			{
				input.OnDeselectEvent ();
			}
			
			if(TextInputManager.keyboard != null)
			{
				TextInputManager.keyboard.active = false;
			}
		}
		
		// On resume the integration check runs again unless ignoreMKCheck is set; ResetCheck
		// clears that flag shortly after through Invoke, so a skip covers only this one resume.
		if(started && !pauseStatus && !MKBridge.ignoreMKCheck)
		{
			CheckMKIntegration(true);
		}
		
		Invoke("ResetCheck", 0.001F);

		//Bug #2254
		if((Screen.orientation != ScreenOrientation.LandscapeLeft) && (Screen.orientation != ScreenOrientation.LandscapeRight))
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		
	}
	#endregion
	
	void Update()
	{
		// The flag is cleared before the renewal call so each raised request triggers only one
		// RenewAuthToken call.
		if(APIManager.checkSession)
		{
			APIManager.checkSession = false;
			MKBridge.instance.RenewAuthToken("MKBridge", "RenewAuthTokenCallback");
		}
	}
		
	/// <summary>
	/// Drops stored API data, builds a fresh session and logs in again with the credentials
	/// MKBridge saved, then clears renewingTokenIOS so the user info loop in UsersMgr sends
	/// requests again.
	/// </summary>
	public IEnumerator RenewTokenIOS()
	{
		APIManager.FlushAPIData();
		yield return StartCoroutine(CheckSession());

		//CHECK LOGIN RETORNO RENEW TOKEN
		yield return StartCoroutine(CheckLogin(MKBridge.instance.savedUsername, MKBridge.instance.savedPwd));
		
		//librando outras requisicoes
		APIManager.renewingTokenIOS = false;
	}	

	public IEnumerator CheckSession()
	{
		if(connectionIsAvailable)
		{
			//Register new session
			do
			{
				// With MAX_RETRIES at 3 the loop sends at most three registrations: after fail,
				// fail, fail it stops with sessionRegistered still false.
				requestTries++;
				APIManager.SessionRegister(APICallback);
				yield return StartCoroutine(WaitForCallback());
			}
			while(!APIManager.sessionRegistered && requestTries < MAX_RETRIES);
			requestTries = 0;
			// Saves the registration state the loop ended with, whether or not it succeeded.
			APIManager.SaveAPIData();
			
			//Start session
			if(APIManager.sessionRegistered)
			{				
				// The connection is checked again because the registration loop can take up to
				// thirty seconds, three tries of ten seconds each.
				if(connectionIsAvailable)
				{
					do
					{
						requestTries++;
						APIManager.SessionStart(APICallback);
						yield return StartCoroutine(WaitForCallback());
					}
					while(!APIManager.sessionStarted && requestTries < MAX_RETRIES);
					requestTries = 0;
					APIManager.SaveAPIData();
												
					// A failed start flushes the registered session so that a later CheckLogin
					// registers from scratch.
					if(!APIManager.sessionStarted)
					{
						UIMKInteraction.instance.pokePopup.ShowAlert("GenericError");
						ClearSession();
					}
				}
				else
				{
					UIMKInteraction.instance.pokePopup.ShowAlert("_NoConnection");
				}
			}
			else
			{
				UIMKInteraction.instance.pokePopup.ShowAlert("GenericError");
				ClearSession();
			}
		}
		else
		{
			UIMKInteraction.instance.pokePopup.ShowAlert("_NoConnection");
		}
		
		//Release session
		APIManager.renewingSession = false;
	}
	
	/// <summary>
	/// Marks a request as in flight, then yields each frame until a callback clears requesting and
	/// no session renewal is running, or until MAX_TIMEOUT seconds pass, about 600 frames at 60
	/// fps. It then clears requesting itself so that a timed-out request does not hold up the next
	/// one.
	/// </summary>
	public IEnumerator WaitForCallback()
	{	
		APIManager.requesting = true;
		waitTime = 0;
		while((APIManager.requesting || APIManager.renewingSession) && waitTime < MAX_TIMEOUT)
		{
			yield return new WaitForEndOfFrame();
			waitTime += Time.deltaTime;
		}
		APIManager.requesting = false;
		StopCoroutine("WaitForCallback");
	}
	
	/// <summary>
	/// Both overloads only end the wait; callers read the outcome from APIManager's flags, not from
	/// these arguments.
	/// </summary>
	private void APICallback(string sessionID)
	{
		APICallback(sessionID, string.Empty);
	}
	private void APICallback(string installationID, string secretKey)
	{
		APIManager.requesting = false;
	}
	
	public void LoadProfile(ProfileMode mode)
	{
		// Example: a guest asking for Avatar sets fromGuestToAvatar, while Avatar asking for
		// Avatar clears both flags.
		if(profileMode == ProfileMode.Guest && mode == ProfileMode.Avatar)
		{
			fromGuestToAvatar = true;
		}
		else if(profileMode == ProfileMode.Avatar && mode == ProfileMode.Guest)
		{
			fromAvatarToGuest = true;
		}
		else
		{
			fromGuestToAvatar = false;
			fromAvatarToGuest = false;
		}
		
		profileMode = mode;
		switch(profileMode)
		{
		// Guest mode also flushes the session, empties the avatar ID and sets avatarName to a
		// fixed marker string; avatar mode only records the mode.
		case ProfileMode.Guest:
			ClearSession();
			MKBridge.instance.mkAvatarID = string.Empty;
			Registry.avatarName = "###@@@###GUEST_MODE###@@@###";
			break;
		case ProfileMode.Avatar:
			break;
		}
	}
	
	/// <summary>
	/// Asks MKBridge about the master app first, then checks two package identifiers in turn; the
	/// first positive answer decides.
	/// </summary>
	public bool IsMasterAppInstalled()
	{		
		bool installed = false;
		
		installed =  MKBridge.instance.IsMasterAppInstalled();
		if(!installed)
		{
			installed =  MKBridge.instance.IsAppInstalled("com.symerex.magickinder.tablet");
			if(!installed)
			{
				installed =  MKBridge.instance.IsAppInstalled("com.symerex.magickinder.smartphone");
			}
		}
		return installed;
	}
	
	public bool IsLogged()
	{
		return MKBridge.instance.IsLogged();
	}
	
	public void CheckMK()
	{
		CheckMKIntegration(true);
	}
	
	public void CheckMKIntegration(bool fromPause = false)
	{	
		//Clear share popup
		UIMKInteraction.instance.pokePopup.Hide();
		
		//Start content load
		APIManager.appIsLoaddingContent = true;
		
		// Without a connection the spinner stops at once, and connectionError stays true until a
		// later check finds a network.
		if(connectionIsAvailable)
		{
			Debug.Log("[AVATAR] ------------> CheckMKIntegration CONNECTION AVAILABLE");
			StartCoroutine(CheckMKIntegrationCoroutine(fromPause));
			
			Registry.connectionError = false;
		}
		else
		{
			Registry.connectionError = true;
		
			UIMKInteraction.instance.pokePopup.ShowAlert("_NoConnection");
				
			APIManager.appIsLoaddingContent = false;
		}
	}
	
	IEnumerator CheckMKIntegrationCoroutine(bool fromPause = false)
	{
		
		//Check MK App installed
		if(IsMasterAppInstalled())
		{
			//Check logon
			CheckMKSession(fromPause);
		}
		else
		{
			Debug.Log("[AVATAR] ------------> CheckMKIntegration MASTER APP NOT INSTALLED, avatarButton = " + Registry.avatarButtonClicked + ", first start = " + Registry.firstStartCompleted);
			APIManager.appIsLoaddingContent = false;
			
			// If the avatar button was never pressed, the profile falls back to guest without a
			// popup; otherwise the install popup is shown and mouse checks pause until its second
			// action runs.
			if(!Registry.avatarButtonClicked)
			{
				LoadProfile(ProfileMode.Guest);
				UsersMgr.instance.LoadUsers();
			}
			else
			{
				Registry.checkMouse = false;
				UIMKInteraction.instance.pokePopup.Show(MissingPopupType.MasterAppNotInstalled, MKBridge.instance.OpenStore, delegate()
				{
					// Guest is loaded again only on the login scene, when a non-guest profile is
					// active, during a switch to guest, or before the first start has completed;
					// otherwise the current guest view is kept.
					if(Application.loadedLevelName.ToLower().Contains("login") || (profileMode != ProfileMode.Guest) || fromAvatarToGuest || !Registry.firstStartCompleted)
					{
						LoadProfile(ProfileMode.Guest);
						UsersMgr.instance.LoadUsers();
					}

					// Both transition flags are cleared whatever the condition above decided.
					instance.fromGuestToAvatar = false;
					instance.fromAvatarToGuest = false;
					Registry.checkMouse = true;
				});
			}
		}
		
		yield return null;
	}
	
	public void CheckMKSession(bool fromPause = false)
	{
		StartCoroutine(CheckMKSessionCoroutine(fromPause));
	}
	
	IEnumerator CheckMKSessionCoroutine(bool fromPause = false)
	{
		if(IsLogged())
		{
			// When logged in, a guest moves to the avatar profile; an avatar profile reloads its
			// users, except on resume, where only the spinner stops.
			if(profileMode == ProfileMode.Guest)
			{
				LoadProfile(ProfileMode.Avatar);
				UsersMgr.instance.LoadUsers();
			}
			else
			{
				//CHECK TOKEN
				if(fromPause)
				{
					APIManager.appIsLoaddingContent = false;
				}
				else
				{
					LoadProfile(ProfileMode.Avatar);
					UsersMgr.instance.LoadUsers();
				}
			}
		}
		else
		{
			// When not logged in on resume, RenewAuthToken is called with this object's name and
			// its CheckMK method name, then the check runs again with fromPause false so that a
			// login still missing falls through to the branch below.
			if(fromPause)
			{
				APIManager.appIsLoaddingContent = false;
				
				MKBridge.instance.RenewAuthToken("[MK_MGR]", "CheckMK");
				
				CheckMKIntegration(false);
			}
			else
			{
				APIManager.appIsLoaddingContent = false;
				if(!Registry.avatarButtonClicked)
				{
					LoadProfile(ProfileMode.Guest);
					UsersMgr.instance.LoadUsers();
				}
				else
				{
					Registry.checkMouse = false;
					UIMKInteraction.instance.pokePopup.Show(MissingPopupType.NotLogged, 
						MKBridge.instance.OpenMagicKinderAppLogin,
						delegate
						{
							if(Application.loadedLevelName.ToLower().Contains("login") || (profileMode != ProfileMode.Guest) || fromAvatarToGuest || !Registry.firstStartCompleted)
							{									
								LoadProfile(ProfileMode.Guest);
								UsersMgr.instance.LoadUsers();
							}
							Registry.checkMouse = true;
						});
				}
			}
		}
		
		yield return null;
	}
	
	public IEnumerator CheckLogin(string user, string pwd)
	{
		// Already logged in: nothing is done.
		if(APIManager.logged)
		{
		}
		else
		{
			//Checks session just if it wasn't registered before
			if(!APIManager.sessionRegistered || !APIManager.sessionStarted)
			{
				yield return StartCoroutine(CheckSession());
			}
			
			if(APIManager.sessionRegistered && APIManager.sessionStarted)
			{
				if(connectionIsAvailable)
				{
					APIManager.UserLogin(user, pwd, LoginCallback);
					yield return StartCoroutine(WaitForCallback());
					APIManager.SaveAPIData();
					
					if(!APIManager.logged)
					{
						// A missing code or code 475 shows the generic alert; any other key set by
						// LoginCallback is shown as it is.
						if(!string.IsNullOrEmpty(requestError) && !requestError.Contains("475"))
						{
							UIMKInteraction.instance.pokePopup.ShowAlert(requestError);
						}
						else
						{
							UIMKInteraction.instance.pokePopup.ShowAlert("GenericError");
						}
						requestError = null;
						requestTries = 0;
						
						ClearSession();
					}
				}
				else
				{
					UIMKInteraction.instance.pokePopup.ShowAlert("_NoConnection");
				}
			}
		}
	}
	
	public void ResetCheck()
	{
		MKBridge.ignoreMKCheck = false;
	}
	
	private void LoginCallback(string loginToken)
	{
		// A reply without the text x-reply-token is treated as an error: the status code in
		// parentheses picks a localization key, and an unknown code leaves requestError unchanged.
		if(!loginToken.ToLower().Contains("x-reply-token"))
		{
			if(loginToken.Contains("(465)"))
			{
				requestError = "loginError465";
			}
			else if(loginToken.Contains("(403)"))
			{
				requestError = "loginError403";
			}
			else if(loginToken.Contains("(475)"))
			{
				requestError = "loginError475";
			}
		}
		
		APIManager.requesting = false;
	}
	
	private void ClearSession()
	{
		APIManager.FlushAPIData();
	}
	
	private void LoadLevel(string levelName)
	{
		if(!levelLoading)
		{	
			StartCoroutine(LoadGameScreen(levelName));
		}
	}
	
	//Loading
	public IEnumerator LoadGameScreen(string levelName)
	{	
		Registry.checkMouse = true;
		AsyncOperation load = Application.LoadLevelAsync(levelName);
		// Activation is held back so the loop can wait for progress 0.9, where Unity has finished
		// loading and waits only for activation.
		load.allowSceneActivation = false;
		
		while(load.progress < 0.9f)
		{
			yield return new WaitForEndOfFrame(); 
		}
		load.allowSceneActivation = true;
		
		while(Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		
		levelLoading = false;
		// Loading the Login scene destroys this manager, so the instance property builds a new one
		// the next time it is used.
		if(levelName == "Login")
		{
			Destroy(this.gameObject);
		}
	}
}
