/*
 * Builds and manages the scrolling grid of avatar choices. AddUserAvatar takes either one logged
 * user or a list of child avatars. It creates one grid entry per avatar through InstantiateAvatar,
 * repositions the grid, centers it on the entry whose id matches the current avatar, and then
 * shows that entry's name. The shared field userToCenterOn_T carries the match from
 * InstantiateAvatar back to AddUserAvatar, so it is cleared before each build.
 */
using UnityEngine;
using System.Collections;

public class AvatarPanel : MonoBehaviour {
	
	public GameObject avatarPrefab;
	public GameObject guestPrefab;

	public UIGrid avatarsGrid;
	
	public UILabel	 avatarNameLabel;
	
	public TweenAlpha avNameLabelTA;
	public TweenAlpha mkLogoTA;
    public TweenAlpha whiteFadeTA;
	public TweenAlpha ta;
	
	public UIPanel currentAvatar_P;
	public UIPanel nameLabel;
	
	public UIButton closeButton;

    private LoggedUserInfo loggedU;

    private Transform userToCenterOn_T = null;
	
	void Awake()
	{
		// The panel starts hidden: the fade plays in reverse, checkMouse is turned on and the
		// avatar frame's alpha drops to 0.
		ShowAvatarPanel(false);
	}
	
	public void ShowAvatarPanel(bool show)
	{
        // Mouse checking is off while the panel is visible and back on when it hides.
        Registry.checkMouse = !show;
		transform.localScale = Vector3.one;
		// The fade is forced to a 0-to-1 range and reset before it plays, so showing runs it
		// forward and hiding runs it backward over the same range.
		ta.from = 0;
		ta.to = 1;
		ta.ResetToBeginning();

		if (show)
		{
			
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);	
			}
			ta.PlayForward();
			closeButton.gameObject.SetActive(false);
		}
		else
		{
			ta.PlayReverse();
		}

		UIMKInteraction.instance.avatarFrame.alpha = (show) ? 1 : 0;
	}
	
	public void Hide()
	{
		ShowAvatarPanel(false);
	}
	
	public IEnumerator AddUserAvatar(object usersInfo, bool isGuest = false)
	{
        userToCenterOn_T = null;

	    // The name label fades out while entries are built and fades back in at the end, once the
	    // centered entry is known.
	    ShowAvatarName(false);

        if (usersInfo is LoggedUserInfo)
        {
            loggedU = (LoggedUserInfo)usersInfo;
            // A logged user yields a single entry. Its record is kept in loggedU, which child
            // entries later receive in Setup.
            yield return StartCoroutine(InstantiateAvatar(loggedU));
        }
        else
		{
            ChildAvatarsInfo.ChildAvatarInfo[] childrenInfos = ((ChildAvatarsInfo)usersInfo).avatars;
			foreach (ChildAvatarsInfo.ChildAvatarInfo childInfo in childrenInfos)
			{
				// This call is not awaited, but each one still runs InstantiateAvatar up to its
				// only yield, at its end, before StartCoroutine returns. So every entry exists and
				// userToCenterOn_T is set before the grid is repositioned below.
				StartCoroutine(InstantiateAvatar(childInfo));
        	}			
		}

				
		avatarsGrid.repositionNow = true;
		avatarsGrid.Reposition();

		// When no entry matched, a child list shown before the first start completes opens the
		// panel so a choice can be made. A logged user with no match leaves the panel as it is.
		if (userToCenterOn_T != null)
		{
			avatarsGrid.GetComponentInParent<UICenterOnChild>().CenterOn(userToCenterOn_T);
		}
        else if (!Registry.firstStartCompleted && usersInfo is ChildAvatarsInfo)
		{
			UIMKInteraction.instance.avatarPanel.ShowAvatarPanel(true);
		}

        ShowAvatarName(true);

        yield return null;
	}

    public void AddGuestAvatar()
    {
        userToCenterOn_T = null;

        StartCoroutine(InstantiateAvatar(null));
    }
	
	public IEnumerator InstantiateAvatar(object usersInfo)
	{
		// The prefab depends only on LoginManager's profile mode: guestPrefab in Guest mode,
		// avatarPrefab otherwise.
		GameObject avatar = Instantiate(
            (LoginManager.instance.profileMode == ProfileMode.Guest) ? guestPrefab : avatarPrefab,
			Vector3.zero,
			Quaternion.identity) as GameObject;
		
		// Assigning transform.parent keeps the world position, so the local position and scale are
		// set again afterwards, relative to the grid.
		avatar.transform.parent = avatarsGrid.transform;
		avatar.transform.localScale = Vector3.one * 1.05f;
		avatar.transform.localPosition = Vector3.zero;

        UIButton avButton = avatar.GetComponent<UIButton>();
        // The button stays disabled until ShowAvatarName enables it on whichever entry ends up
        // centered.
        avButton.enabled = false;
		// Avatar's gameobject setup
		UserAvatar userAvatar = avatar.GetComponent<UserAvatar>();

		if (LoginManager.instance.profileMode == ProfileMode.Guest)
		{
			userAvatar.Setup();
		    if (!Registry.firstStartCompleted)
		    {
		        userAvatar.ChooseAvatar();
		    }
		}
		else if (usersInfo is LoggedUserInfo)
		{
            LoggedUserInfo pInfo = (LoggedUserInfo)usersInfo;

            StartCoroutine(userAvatar.Setup(pInfo));

            // A match marks this entry as the one to center on. Before the first start completes,
            // it also sets autoChoose so ShowAvatarName picks the entry automatically.
            if (ImTheRealAvatarBagai(pInfo.avatar.id))
			{
                if (!Registry.firstStartCompleted) Registry.autoChoose = true;
                userToCenterOn_T = avatar.transform;
			}
		}
        else
        {
            ChildAvatarsInfo.ChildAvatarInfo cInfo = (ChildAvatarsInfo.ChildAvatarInfo)usersInfo;
            userAvatar.Setup(cInfo, loggedU);

            if (ImTheRealAvatarBagai(cInfo.id))
            {
                if (!Registry.firstStartCompleted) Registry.autoChoose = true;
                userToCenterOn_T = avatar.transform;
            }
        }
		
		yield return null;
	}

    private bool ImTheRealAvatarBagai(string myID)
    {
        // In a scene whose name contains "login" in any case, or before the first start completes,
        // ids are compared with the bridge's mkAvatarID; otherwise they are compared with
        // Registry.avatarID.
        if (Application.loadedLevelName.ToLower().Contains("login") || !Registry.firstStartCompleted)
            return (myID == MKBridge.instance.mkAvatarID);
        else
            return (myID == Registry.avatarID);
    }
	
	public void ClearAvatarGrid()
	{
        Registry.checkMouse = true;
		if (avatarsGrid != null)
		{
			// Destroy on a GameObject takes effect after the current frame's update, so the
			// children can still be enumerated while being destroyed.
			foreach (Transform avatar in avatarsGrid.transform)
			{
				Destroy(avatar.gameObject);
			    // This is checked once per child, so an empty grid never reloads the profile. When
			    // the branch runs, it clears fromGuestToAvatar.
			    if (LoginManager.instance.fromGuestToAvatar &&
                    LoginManager.instance.profileMode == ProfileMode.Avatar)
			    {
                    if (!Application.loadedLevelName.ToLower().Contains("login") || !Registry.firstStartCompleted)
			        {
			            LoginManager.instance.LoadProfile(ProfileMode.Guest);
                        LoginManager.instance.fromGuestToAvatar = false;
			            LoginManager.instance.fromAvatarToGuest = false;
			        }
			    }
			}


			// reset grid position
			avatarsGrid.transform.localPosition = Vector3.zero;
		}
	}

	public void ShowAvatarName(bool show)
	{
		if (avatarNameLabel == null)
		{
			GameObject go = GameObject.FindGameObjectWithTag("AvatarName");
			if (go != null)
			{
				avatarNameLabel = go.GetComponent<UILabel>();
			}
		}

		if (show)
		{
			// The centered entry is read from the UICenterOnChild among this panel's children; it
			// is null until something has been centered.
			GameObject currentAvatar = GetComponentInChildren<UICenterOnChild>().centeredObject;
			
			if (currentAvatar != null)
			{
				string avName  = currentAvatar.GetComponent<UserAvatar>().userName;
				avatarNameLabel.text = (avName != null) ? avName : "NO USERNAME";
				
				// enable ChooseAvatar
				currentAvatar.GetComponent<UIButton>().enabled = true;
			}

			// broadcast message to all avatarar
			if (currentAvatar != null && Registry.autoChoose)
			{
				// autoChoose is set only when InstantiateAvatar matched the current id before the
				// first start completed.
				currentAvatar.BroadcastMessage("ChooseAvatar", SendMessageOptions.DontRequireReceiver);
			}	
			
			avNameLabelTA.PlayForward();
		}
        else
		{
			avNameLabelTA.PlayReverse();
		}
	}
	
	public void UpdateAvatarName(string name)
	{
		avatarNameLabel.text = name;
	}
}
