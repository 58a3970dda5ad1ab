/*
 * Drives one avatar button in the profile picker and the clone of it that lives on across scenes.
 * Setup fills the avatar from parent (LoggedUserInfo) or child data, marks a child as asleep
 * outside its allowed time range, and starts three image coroutines. Each of these shows a cached
 * PNG from Registry.avatarPath and swaps in the downloaded image when its size differs.
 * ChooseAvatar picks, by profile mode, parent tag and pin, between the integration check, a
 * pin-code prompt, a confirm popup or AvatarChoiceAnim. AvatarChoiceAnim writes the chosen
 * identity into Registry, clones frame and avatar under the "CloneToKill" tag, plays fade and
 * wink, and loads the game scene, after which each scene load lets the clone reposition itself.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

public class UserAvatar : MonoBehaviour
{
	public enum UserType
	{
		Parent,
		Child,
		Undefined
	}

	// Avatar Textures (Original, Eyes closed & Eye opened)
	public UITexture imageUIT;
	public UITexture imageOneEyeUIT;
	public UITexture imageClosedEyeUIT;
		
	// Avatar info
	public LoggedUserInfo userInfo;
	public ChildAvatarsInfo.ChildAvatarInfo childInfo;
	private UserType _userType = UserType.Undefined;
	private string _userName = string.Empty;
	public string pincode; // For parents only

	public UserType usertype
	{
		get
		{
			// Derived on every read: a missing childInfo means Parent even when userInfo is also
			// null, so this getter never yields Undefined.
			_userType = (childInfo == null) ? UserType.Parent : UserType.Child;
			return _userType;
		}
	}
	
	public string userName
	{
		get
		{
			if (string.IsNullOrEmpty(_userName))
			{
				// With no cached name and no info for the current type, guests get the localized
				// welcome label and others an empty string; nothing is cached in that case.
				if ((isParent && userInfo == null) || (!isParent && childInfo == null))
				{
					if (LoginManager.instance.profileMode == ProfileMode.Guest)
					{
						return LocalizationService.GetString("guest_label-welcome");
					}
					else
					{
						return string.Empty;
					}
				}
				else
				{
					// The parent's first name is tried first; if reading it throws, the child's
					// name is taken instead.
					try
					{
						_userName = userInfo.firstname;
					}
					catch
					{
						_userName = childInfo.name;
					}
				}
			}

			return _userName;
		}

		set
		{
			_userName = value;
		}
	}
	
	public string avatarID 
	{
		get { return (usertype == UserType.Parent) ? userInfo.avatar.id : childInfo.id; }
	}

	public bool isParent
	{
		get { return usertype == UserType.Parent; }
	}
    
	public UnityEngine.GameObject pincodePrefab;

	// Sleep Time
	private DateTime startDTime;
	private DateTime endDTime;
	private DateTime nowDTime;
	
	public bool isSleepTime
	{
		get 
		{
			// Only a child with useTimeRange can be asleep: true when the time taken in Setup lies
			// before the start or after the end, e.g. range 07:00 to 20:00 with 21:30 at setup.
			// nowDTime is set only in Setup, so the result does not follow the clock afterwards.
			return (isParent) ? false : ((childInfo.timeSettings.useTimeRange) ? (nowDTime < startDTime || nowDTime > endDTime) : false);
		}
	}
	
	private void Awake()
	{
		if ( imageUIT == null )
			imageUIT = GetComponent<UITexture>();
		
		// Cleared on wake; LoadGameScreen sets it back to true when a scene load starts.
		Registry.checkMouse = false;
	}

	private bool firstLoad = true;
	private void OnLevelWasLoaded( int i )
	{
		// Only objects whose tag contains "kill" in any case, such as the CloneToKill clones,
		// react; stopping before starting keeps a single MainScreenAnimation running.
		if ( gameObject.tag.ToLower().Contains("kill") )
		{
			StopCoroutine("MainScreenAnimation");
			StartCoroutine("MainScreenAnimation");

		    // Destroy Audio Listener
            AudioListener al = transform.parent.GetComponentInChildren<AudioListener>();
		    if ( al != null )
			    Destroy(al);

			// Kinderino Logo
			GameObject kinderino = GameObject.Find("Kinderino");
			if ( kinderino != null )
			{
			    // The logo shows only for non-guest profiles whose user info is missing or has
			    // showKinderino set.
			    kinderino.GetComponent<UISprite>().alpha = (LoginManager.instance.profileMode != ProfileMode.Guest && (userInfo == null || userInfo.showKinderino) ? 1f : 0f);
			}
		}	
	}
	
	
	public void Setup()
	{
		UIMKInteraction.instance.avatarPanel.UpdateAvatarName(LocalizationService.GetString("guest_label-welcome"));
		GetComponent<UIButton>().enabled = true;
	}
	
	/// <summary>
	/// Keeps the parent info before the child setup, since AvatarChoiceAnim builds the game id from
	/// userInfo.email even for a child.
	/// </summary>
	public void Setup(ChildAvatarsInfo.ChildAvatarInfo childInfo, LoggedUserInfo parentInfo)
	{
		userInfo = parentInfo;
		StartCoroutine(Setup(childInfo));
	}
	
	public IEnumerator Setup(System.Object usersInfo)
	{
		// Info Setup and assets (Images) retrieval 
		string avImageUrl = string.Empty;
		string avOneEyeUrl = string.Empty;
		string avCloEyeUrl = string.Empty;
		
		if (usersInfo is LoggedUserInfo)
		{
			userInfo = (LoggedUserInfo) usersInfo;
			userName = userInfo.firstname;
			avImageUrl = userInfo.avatar.image;
			avOneEyeUrl = userInfo.avatar.oneEyeImage;
			avCloEyeUrl = userInfo.avatar.eyeClosedImage;
			pincode = userInfo.pin;
		}
		else
		{
			// Any argument that is not a LoggedUserInfo is cast as a child; the closed-eye layer
			// starts hidden and is shown only for a sleeping child.
			childInfo = (ChildAvatarsInfo.ChildAvatarInfo) usersInfo;
			userName = childInfo.name;
			avImageUrl = childInfo.image;
			avOneEyeUrl = childInfo.onEyeImage;
			avCloEyeUrl = childInfo.eyeClosedImage;
			imageClosedEyeUIT.alpha = 0f;
			
			if (childInfo.timeSettings.useTimeRange)
			{
				// The range strings are parsed and compared with the current time once, here.
				startDTime = DateTime.Parse(childInfo.timeSettings.startTime);
				endDTime = DateTime.Parse(childInfo.timeSettings.endTime);
				nowDTime = DateTime.Now;
				
				if (isSleepTime) 
				{
					imageClosedEyeUIT.alpha = 1f;
				}
			}
		}

		if (isParent)
		{
			// Parent name
			UIMKInteraction.instance.avatarPanel.UpdateAvatarName(userName);
		}

		// Start Coroutines
		StartCoroutine(GetAvatarImage(avImageUrl, imageUIT));
		StartCoroutine(GetAvatarImage(avOneEyeUrl, imageOneEyeUIT));
		StartCoroutine(GetAvatarImage(avCloEyeUrl, imageClosedEyeUIT));
		
		yield return null;
		
		// Waits one frame after starting the downloads, then disables the button and half-fades
		// the texture for a sleeping child.
		GetComponent<UIButton>().enabled = !isSleepTime;
		GetComponent<UITexture>().alpha = ((!isSleepTime) ? 1 : 0.5f); // make it visible for validation proccess
	}
	
	private IEnumerator GetAvatarImage(string imageUrl, UITexture imageUITex)
	{
		string avImagePath = Registry.avatarPath;
		if (usertype == UserType.Parent)
		{
			avImagePath += userInfo.avatar.id;
		}
		else
		{
			avImagePath += childInfo.id;
		}

		// The file suffix comes from the target object's name: "One" gives -oneEye, "Close" gives
		// -closedEyes, otherwise none; e.g. child id 42 and a OneEye texture give
		// Registry.avatarPath + "42-oneEye.png".
		if (imageUITex.gameObject.name.Contains("One"))
		{
			avImagePath += "-oneEye";
		}
		else if (imageUITex.gameObject.name.Contains("Close"))
		{
			avImagePath += "-closedEyes";
		}

		avImagePath += ".png";

		// A 1x1 placeholder that LoadImage resizes to the cached file's dimensions.
		Texture2D avatarImage = new Texture2D (1, 1, TextureFormat.RGBA32, false);
		byte[] avData = null;
		
		// The cached file is shown at once, so an image appears before the download finishes.
		if (File.Exists(avImagePath))
		{
			avData = File.ReadAllBytes(avImagePath);
		    avatarImage.LoadImage(avData);
		    avatarImage.wrapMode = TextureWrapMode.Clamp;
		    avatarImage.filterMode = FilterMode.Bilinear;
			avatarImage.Apply();
			imageUITex.mainTexture = avatarImage;
		}

		// Download the new avatar image
		WWW www = new WWW(imageUrl);
		yield return www;
		// A failed download keeps the cached image and file.
		if (!string.IsNullOrEmpty(www.error))
			yield break;
		
		try 
		{
			byte[] dldData = www.texture.EncodeToPNG();
			
			// The download replaces screen and cache only when no cache existed or the PNG byte
			// length differs; equal lengths count as the same image.
			if (avData == null || avData.Length != dldData.Length)
			{
				imageUITex.mainTexture = www.texture;
			    // Encoding errors are swallowed, so the cached image stays on screen.
			    File.WriteAllBytes(avImagePath, dldData);
			}
		}
		catch { }
	}
   
	public void ChooseAvatar()
	{
		// Taps during a scene load are ignored.
		if ( Application.isLoadingLevel )
			return;
		
		Registry.avatarButtonClicked = true;
		// A guest on the Login scene or before the first start gets the choice animation; tapping
		// a guest clone, whose parent is tagged CloneToKill, runs the integration check instead.
		if ( LoginManager.instance.profileMode == ProfileMode.Guest )
		{	
			Debug.Log("[AVATAR] Choose while GUEST: level name = " + Application.loadedLevelName + ", first start = " + Registry.firstStartCompleted + ", parent tag = " + transform.parent.tag);
			if ( Application.loadedLevelName == "Login" || !Registry.firstStartCompleted )
			{
				StartCoroutine(AvatarChoiceAnim());
			}
			else if ( transform.parent.tag == "CloneToKill" )
			{
				Debug.Log("[AVATAR] ------------> CheckMKIntegration");
				LoginManager.instance.CheckMKIntegration();
			}
			else
			{
				StartCoroutine(AvatarChoiceAnim());
			}
		}
		else if ( transform.parent.tag == "CloneToKill" )
		{
			// Tapping a signed-in clone re-runs the integration check rather than choosing again.
			LoginManager.instance.CheckMKIntegration();
		}	
		else if ( avatarID == Registry.avatarID )
		{
			// Tapping the avatar that is already active only hides the picker panel and frame.
			UIMKInteraction.instance.avatarPanel.transform.localScale = Vector3.zero;
			UIMKInteraction.instance.avatarFrame.alpha = 0f;
		}
		else if ( isParent && !string.IsNullOrEmpty(userInfo.pin) )
		{
			// A parent with a pin must enter it unless autoChoose is set; the PinCode popup goes
			// under the grandparent, centered at unit scale, and receives this avatar.
			if ( Registry.autoChoose )
			{
				StartCoroutine(AvatarChoiceAnim());
			}
			else
			{
				GameObject go = Instantiate(pincodePrefab) as GameObject;
				go.transform.parent = transform.parent.parent;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;

				go.GetComponent<PinCode>().Init(this);
			}
		}
		else if ( Registry.firstStartCompleted )
		{
			// After the first start, a profile change asks for confirmation through a popup
			// attached to this avatar.
			ConfirmPopup cp = Instantiate(UIMKInteraction.instance.confirmPopup) as ConfirmPopup;
			cp.transform.SetParent(transform, false);
			cp.transform.position = Vector3.zero;
		}
		else
		{
			StartCoroutine(AvatarChoiceAnim());
		}
		// Both transition flags are cleared whichever branch ran.
		LoginManager.instance.fromGuestToAvatar = false;
		LoginManager.instance.fromAvatarToGuest = false;
		
		if (gameObject.GetComponentInChildren<ConfirmPopup>() != null) 
		{
			Registry.checkMouse = false;
		}
	}

	public void StartAnimation(bool forced = false)
	{
		StartCoroutine(AvatarChoiceAnim(forced));
	}
	
	public IEnumerator AvatarChoiceAnim(bool forced = false)
	{
		// Waits frame by frame until APIManager stops loading content; at least one frame always
		// passes.
		do 
		{
			yield return new WaitForEndOfFrame();
		}
		while (APIManager.appIsLoaddingContent);

		// Disable lock & clear confirm popups
		Registry.autoChoose = false;
		Registry.firstStartCompleted = true; // after autologin, present confirm popup for profile change due to this flag
		ConfirmPopup[] popups = FindObjectsOfType<ConfirmPopup>();
		for (int i = 0; i < popups.Length; i++)
		{
			if (popups[i] != null)
			{
				Destroy(popups[i].gameObject);
			}
		}
		
		if (LoginManager.instance.profileMode == ProfileMode.Guest)
		{
			// Guests get a fixed marker name instead of an identity.
			Registry.avatarName = "###@@@###GUEST_MODE###@@@###";
		}
		else
		{
			Registry.avatarID = ((isParent) ? userInfo.avatar.id : childInfo.id);
			Registry.avatarNameText = userName;
			// The game id is the parent's email with every "@" and "." replaced by "-", plus
			// "_child" and the child id for a child, e.g. child id 7 appends "_child7".
			string userGameID = userInfo.email.Replace("@", "-").Replace(".", "-");
			userGameID += ((childInfo != null) ? "_child" + childInfo.id : string.Empty);
			
			Registry.avatarName = userGameID;
		}
		// Called only once Registry holds the new avatar name.
		TrainingGarageRegistry.RefreshSavedData();
		
		// Clones from an earlier choice are removed at once, before the new frame and avatar take
		// the same tag.
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("CloneToKill"))
		{
			DestroyImmediate(go);
		}
		
		// The frame is cloned beside the original, which is then made invisible while the clone
		// stays on screen.
		UIPanel frameClone = Instantiate(UIMKInteraction.instance.avatarFrame) as UIPanel;
		frameClone.transform.SetParent(UIMKInteraction.instance.avatarFrame.transform.parent);
		frameClone.transform.localScale = Vector3.one;
		frameClone.transform.localPosition = Vector3.zero;
		frameClone.gameObject.tag = "CloneToKill";

		ChosenAvatarFrame frameComp = frameClone.GetComponentInChildren<ChosenAvatarFrame>();
		// Guests get the frame without its name panel.
		frameComp.framePanel.alpha = (LoginManager.instance.profileMode == ProfileMode.Guest) ? 0 : 1;
		frameComp.tweenAlpha.PlayReverse();	
		frameClone.GetComponent<UIPanel>().alpha = 1f;
		UIMKInteraction.instance.avatarFrame.alpha = 0f;

		// Framed Avatar Clonning
		UserAvatar avClone = Instantiate(this) as UserAvatar;
		avClone.gameObject.tag = "CloneToKill";
		avClone.transform.SetParent(frameClone.transform, false);
		avClone.transform.localPosition = Vector3.zero;
		avClone.transform.localScale = Vector3.one * 1.05f;
		avClone.GetComponent<UIButton>().isEnabled = false;
		avClone.gameObject.AddComponent<UIPanel>().depth = 115;
		avClone.gameObject.layer = 16;
		Destroy(avClone.GetComponent<UIDragScrollView>());
		avClone.GetComponent<UIPanel>().alpha = 1f;
		
		// Scale Origins
		UIMKInteraction.instance.avatarPanel.transform.localScale = Vector3.zero;
			
		// trigger Loading state
		SendMessageUpwards("IsLoading", true, SendMessageOptions.DontRequireReceiver);
		
		//Transitions
		TweenAlpha whiteBgTA = GameObject.Find("White-Background").GetComponent<TweenAlpha>();
		whiteBgTA.transform.localScale = Vector3.one;
		whiteBgTA.ResetToBeginning();
		whiteBgTA.PlayForward();

		// Waits for the white fade plus a small margin before the wink starts.
		yield return new WaitForSeconds(whiteBgTA.duration + 0.01f);

		// Wink Animation
		yield return avClone.StartCoroutine(avClone.Wink());
		
		// The main game screen is the default; for DorriBex an unrecognised mini-game keeps it.
		string gameScreen = Registry.gameMainScreenName;
		if (Registry.game == Registry.GameName.DorriBex)
		{
			string miniGameEditor = string.Empty;
			switch (MKBridge.instance.miniGame)
			{
				case "hotspots": 	 miniGameEditor = "DorriBexHotspotEditor"; 	break;
				case "buckets": 	 miniGameEditor = "BucketEditor"; 				break;
				case "flashcards":	 miniGameEditor = "FlashcardsEditor"; 			break;
				case "sequences":	 miniGameEditor = "SequenceEditor";				break;
			}

			if (!string.IsNullOrEmpty(miniGameEditor))
			{
				// A recognised DorriBex mini-game loads its editor scene instead of the main game screen.
				gameScreen = miniGameEditor;
			}
		}
		// LoadGameScreen comes from the clone, so a Login target destroys the clone rather than
		// this avatar.
		yield return StartCoroutine(avClone.LoadGameScreen(gameScreen));

		UIMKInteraction.instance.avatarPanel.ClearAvatarGrid();
		avClone.transform.localScale = Vector3.one * 1.05f;
	}
	
	// Main Screen Balloons Animations
	public IEnumerator LoadAnimation(Vector3 moveDestination, Vector3 finalScale, float duration)
	{
		// The move and scale tweens run on their own, so this coroutine returns after one frame
		// without waiting for them.
		iTween.MoveTo(transform.parent.gameObject, moveDestination, duration);
		
		TweenScale ts = transform.parent.GetComponent<TweenScale>();
		if (ts != null)
		{
			ts.from = transform.parent.localScale;		
			ts.to = finalScale;
			ts.duration = duration;
			ts.ResetToBeginning();
			ts.PlayForward();
		}

		yield return null;
	}

	/// <summary>
	/// Shows the Balloon-tagged object and re-enables the button; for non-guests the name frame
	/// starts 3700 units up and replays its alpha and position tweens from the beginning.
	/// </summary>
	private void UsernameAnim()
	{
		GameObject lblName = GameObject.FindWithTag("Balloon");
		lblName.transform.localScale = Vector3.one;
		GetComponent<UIButton>().isEnabled = true;
		if (LoginManager.instance.profileMode == ProfileMode.Guest)
		{
			return;
		}

		UIPanel panelFrame = GetComponentInParent<ChosenAvatarFrame>().framePanel;
		panelFrame.transform.localPosition = Vector2.up * 3700f;
		panelFrame.transform.localScale = Vector3.one;
		TweenAlpha nameFrameTA = panelFrame.GetComponent<TweenAlpha>();
		nameFrameTA.ResetToBeginning();
		nameFrameTA.PlayForward();
		
		TweenPosition nameFrameTP = panelFrame.GetComponent<TweenPosition>();
		nameFrameTP.ResetToBeginning();
		nameFrameTP.PlayForward();
	}
	
	// Wink Animation

	public IEnumerator Wink()
	{
		// Plays the one-eye fade forward and back, waiting the tween duration plus 0.05 s each
		// way, so a caller yielding on it resumes after the full wink.
		TweenAlpha taOE = imageOneEyeUIT.GetComponent<TweenAlpha>();
		taOE.PlayForward();
		yield return new WaitForSeconds(taOE.duration + 0.05f);
		taOE.PlayReverse();
		yield return new WaitForSeconds(taOE.duration + 0.05f);
	}

	private IEnumerator MainScreenAnimation()
	{
		// Set true before any check, so each branch below takes its first-load path.
		firstLoad = true;

		// On slideshow and carpick scenes the clone is placed 10 units up at full size and the
		// white background collapsed.
		if ( Application.loadedLevelName.ToLower().Contains("slideshow") || Application.loadedLevelName.ToLower().Contains("carpick") )
		{
			transform.parent.position = Vector2.up * 10f;
			GameObject.Find ("White-Background").transform.localScale = Vector2.zero;
			transform.parent.localScale = Vector2.one;
		}

		if ( Application.loadedLevelName.ToLower().Contains("carpick") )
		{
			// On carpick the clone then moves to 5.8 up at 0.6 scale almost at once (0.01 s).
			yield return StartCoroutine(LoadAnimation(Vector3.up * 5.8f, Vector3.one * 0.6f, 0.01f));
			if ( firstLoad )
			{
				UsernameAnim();
			}
		}
		else if ( Application.loadedLevelName == "ContainerDashboard" )
		{
			if ( firstLoad )
			{
				// On the dashboard the name label is hidden, the white background fades out and
				// the clone glides over 1 s to 5.75 up at 0.6 scale before the name appears.
				UIPanel nameLabel_Panel = GetComponentInParent<ChosenAvatarFrame>().framePanel;
				nameLabel_Panel.transform.localScale = Vector3.zero;
				GameObject.Find("White-Background").GetComponent<TweenAlpha>().PlayReverse();
				yield return StartCoroutine(LoadAnimation(Vector3.up * 5.75f, Vector3.one * 0.6f, 1f));
				UsernameAnim();
			}
			else
			{
				transform.parent.localScale = Vector3.one * 0.6f;
			}
		}
		else if ( Application.loadedLevelName == "Login" )
		{
		    // Back on Login the whole UI root holding the clone is destroyed.
		    Destroy(GetComponentInParent<UIRoot>().gameObject);
		}
		else
		{
			// Any other scene hides the clone by scaling its parent to zero.
			transform.parent.localScale = Vector3.zero;
		}

		yield return null;

	}

	public IEnumerator LoadGameScreen(string levelName)
	{
		Registry.checkMouse = true;
		AsyncOperation load = Application.LoadLevelAsync(levelName);
		// Activation is held until progress reaches 0.9, where Unity stops while
		// allowSceneActivation is false.
		load.allowSceneActivation = false;
		
		while (load.progress < 0.9f)
		{
			yield return new WaitForEndOfFrame();
		}
		
		load.allowSceneActivation = true;
		
		// Then waits until the activated scene has finished loading.
		while (Application.isLoadingLevel)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Returning to Login also removes this avatar object.
		if ( levelName == "Login" )
		{
			Destroy(gameObject);
		}
	}
}
