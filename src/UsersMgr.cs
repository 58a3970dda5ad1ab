#pragma warning disable 0219
using UnityEngine;
using System.Collections;

#if UNITY_IOS
#endif

public class UsersMgr : MonoBehaviour
{
	private const int MAX_TRIES = 3;
	private const float MAX_TIMEOUT = 10;	
	
	public AvatarPanel avatarPanel;
	
	//Singleton pattern
	private static UsersMgr _instance;
	public static UsersMgr instance
	{
		get
		{
			if(_instance == null)
			{				
				_instance = new GameObject("[USERS_MGR]").AddComponent<UsersMgr>();
				_instance.avatarPanel = FindObjectOfType<AvatarPanel>();
			}
			return _instance;
		}
	}
		
	void Awake()
	{
		_instance = this;
		avatarPanel = UIMKInteraction.instance.avatarPanel;
	}
		
	void OnDestroy()
	{
		_instance = null;
	}
	
	private LoggedUserInfo _loggedUserInfos;
	private ChildAvatarsInfo _childAvatarsInfo;
	
	private int infoRequestsTries;
	
	public static string logtext = string.Empty;
	
	public void LoadUsers(LoggedUserInfo loggedUserInfo, ChildAvatarsInfo childAvatarsInfo)
	{
		_loggedUserInfos = loggedUserInfo;
		_childAvatarsInfo = childAvatarsInfo;
	}
	
	public void LoadUsers()
	{
		avatarPanel.ClearAvatarGrid();
		
		if(LoginManager.instance.profileMode == ProfileMode.Avatar)
		{
			StopCoroutine("GetUsers");
			StartCoroutine("GetUsers");
		}
		else
		{
			avatarPanel.ShowAvatarPanel(true);
			avatarPanel.AddGuestAvatar();
			APIManager.appIsLoaddingContent = false;
		}
	}
	
	private IEnumerator GetUsers()
	{
		APIManager.requesting = true;
		
		//User
		yield return StartCoroutine(GetUserInfos());
		
		if(_loggedUserInfos != null)
		{
			avatarPanel.ClearAvatarGrid();
			UIMKInteraction.instance.avatarPanel.ShowAvatarPanel(true);
			
			if(!Registry.firstStartCompleted)
			{
				UIMKInteraction.instance.avatarPanel.Hide();
			}
			
			yield return avatarPanel.StartCoroutine(avatarPanel.AddUserAvatar(_loggedUserInfos, false));
			
			//Childs
			yield return StartCoroutine(GetChildsInfos());
			
			if(_childAvatarsInfo != null)
			{
				yield return avatarPanel.StartCoroutine(avatarPanel.AddUserAvatar(_childAvatarsInfo, false));
			}
			else
			{
				APIManager.appIsLoaddingContent = false;
				UIMKInteraction.instance.avatarPanel.ShowAvatarPanel(false);
				UIMKInteraction.instance.pokePopup.ShowAlert("GenericError");
			}
		}
		else	
		{
			APIManager.appIsLoaddingContent = false;
			UIMKInteraction.instance.avatarPanel.ShowAvatarPanel(false);
			UIMKInteraction.instance.pokePopup.ShowAlert("GenericError");
		}
		
		APIManager.requesting = false;
	}
	
	#region UserInfos
	private IEnumerator GetUserInfos()
	{
		KeychainWrapper.Log ("> Start GetUserInfos: ");
		
		//Start session request loop
		infoRequestsTries = 0;
		_loggedUserInfos = null;
		
		do
		{
			if(!APIManager.renewingTokenIOS)
			{
				infoRequestsTries++;
				if(LoginManager.instance.connectionIsAvailable)
				{
					APIManager.UserInfo(UserInfoCallback, true);
					yield return StartCoroutine(LoginManager.instance.WaitForCallback());
				}
				else
				{
					_loggedUserInfos = null;
					yield return null;
					UIMKInteraction.instance.pokePopup.ShowAlert("_NoConnection");
					break;
				}
			}
			yield return new WaitForEndOfFrame();
		}
		while(!string.IsNullOrEmpty(APIManager._loginToken) && (_loggedUserInfos == null && infoRequestsTries < MAX_TRIES));
	}
	
	private void UserInfoCallback(LoggedUserInfo loggedUserInfo)
	{
		if(loggedUserInfo != null)
		{
			_loggedUserInfos = loggedUserInfo;
		}
		APIManager.requesting = false;
	}
	#endregion
	
	#region ChildInfos
	private IEnumerator GetChildsInfos()
	{
		//Start session request loop
		infoRequestsTries = 0;
		_childAvatarsInfo = null;
		
		do
		{
			infoRequestsTries++;
			if(LoginManager.instance.connectionIsAvailable)
			{
				APIManager.ChildAvatarsInfo(ChildsInfoCallback, true);
				yield return StartCoroutine(LoginManager.instance.WaitForCallback());
			}
			else
			{
				_childAvatarsInfo = null;
				yield return null;
				UIMKInteraction.instance.pokePopup.ShowAlert("_NoConnection");
				break;
			}
		}
		while(!string.IsNullOrEmpty(APIManager._loginToken) && (_childAvatarsInfo == null && infoRequestsTries < MAX_TRIES));
	}
	
	private void ChildsInfoCallback(ChildAvatarsInfo childAvatarsInfo)
	{
		APIManager.requesting = false;
		
		if(childAvatarsInfo != null)
		{
			_childAvatarsInfo = childAvatarsInfo;
		}
		
		APIManager.appIsLoaddingContent = false;
	}
	#endregion
}
