/*
 * Persistent UI root that callers reach through instance, which instantiates a resource prefab
 * when none exists. Each frame it fades the loading overlay in and spins its icon while
 * APIManager.appIsLoaddingContent is true, and fades the overlay out otherwise. On start and after
 * every scene load it removes the audio source and listener from its UI camera.
 */
#pragma warning disable 0219
using UnityEngine;

public class UIMKInteraction : MonoBehaviour 
{
	public Camera uiCamera;
	
	public TweenAlpha loadingTA;
	public UISprite loadingIcon;
	
	public GameObject sharePopupPrefab;
	public InstallLoginPopup pokePopup;
	
	public AvatarPanel avatarPanel;
	
	public UIPanel avatarFrame;
	
	public ConfirmPopup confirmPopup;
	
	public bool isLoading;
	
	//Singleton pattern
	private static UIMKInteraction _instance = null;
	public static UIMKInteraction instance
	{
		get
		{
			if(_instance == null)
			{
				//Load Resource
				_instance = Instantiate(Resources.Load<UIMKInteraction>("ui/UI Root - UI_MGR")) as UIMKInteraction;
				
				//Make it unkillable
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		_instance = this;
		
		// Only the first root that wakes stores its share prefab in Registry.
		if(Registry.sharePopupPrefab == null)
		{
			Registry.sharePopupPrefab = sharePopupPrefab;
		}
	}
	
	void Start()
	{
		//Remove warnings
		CheckUselessListener();
	}
	
	void OnLevelWasLoaded(int levelNumber)
	{
		//Remove warnings
		CheckUselessListener();
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	void Update()
	{
		//Load Handling
		if(APIManager.appIsLoaddingContent)
		{
			if(!isLoading)
			{
				isLoading = true;
			}
			
			// The tween is played only when it is not already at its end value, so it does not
			// restart every frame.
			if(loadingTA.value != loadingTA.to)
			{
				loadingTA.PlayForward();
			}
			
			// Turns 360 degrees per second, scaled by frame time.
			loadingIcon.transform.Rotate(Vector3.forward * 360 * Time.deltaTime);
			
		}
		else 
		{
			if(isLoading)
			{
				isLoading = false;
			}
			
			if(loadingTA.value != loadingTA.from)
			{
				loadingTA.PlayReverse();
			}
		}
	}
	
	private void CheckUselessListener()
	{
		//Bug #1735
		if(uiCamera != null)
		{
			AudioSource uiSource = uiCamera.GetComponent<AudioSource>();
			if(uiSource != null)
			{
				Destroy(uiSource);
			}
			
			AudioListener uiListener = uiCamera.GetComponent<AudioListener>();
			if(uiListener != null)
			{
				Destroy(uiListener);
			}
		}
	}
}
