/*
 * Holds app-wide static state: OS, device, language, screen size and the audio and mobile-data
 * settings are read once in the static constructor, the first time any member is used. The path
 * getters sit under Application.persistentDataPath and create their folders on demand. networkMode
 * changes only when Poke is called. The current game is inferred from the data path.
 */
using UnityEngine;
using System;
using System.IO;

public static class Registry
{
	public enum GameName
	{
		TrainingGarage,
		StoryCreator,
		DorriBex
	}

	public const string PREF_DOWNLOAD_ON_MOBILE_DATA = "P7KWyywwmp";
	public const string PREF_USE_AUDIO = "Iknas7ASD9";

	public static GameObject sharePopupPrefab = null;
	public static bool firstStartCompleted = false;
	public static bool autoChoose = false;

	private static string _osName = string.Empty;
	private static string _osVersion = string.Empty;
	private static string _deviceVendor = string.Empty;
	private static string _deviceModel = string.Empty;
	private static string _udid = string.Empty;
	private static string _locale = string.Empty;
	private static string _networkMode = "unknown";

	private static string _currGameXMLPath = "MBH_1405675884606.xml";
	private static string _cameraRollPath = Application.persistentDataPath + "/CameraRoll/";
	private static string _avatarID = string.Empty;
	private static string _avatarName = string.Empty;
	private static string _avatarPath = Application.persistentDataPath + "/Avatars/";
	
	private static int _screenWidth = 0;
	private static int _screenHeigth = 0;
	
	private static bool _downloadWithCarrierDataConnection = false;
	private static bool _useAudio = false;
	private static bool _checkMouse = false;
	private static bool _connectionError = false;
	
	private static Texture2D _avatarImage = null;
	private static SystemLanguage _applicationLanguage = SystemLanguage.Unknown;

	public const string REGISTRATION_URL = "http://app.learning-games.example/registration";
	public const float TOUCH_SLIDE_TO_TAP_TOLLERANCE = .1f;
	public const int MAX_FILE_PRELOAD = 12;
	public const string GUEST_NAME = "###@@@###GUEST_MODE###@@@###";

	/// <summary>
	/// if not empty, it shows up in the new avatar info popup to give some status feedback
	/// </summary>
	public static string avatarNameText = string.Empty; 
	
	/// <summary>
	/// Splits SystemInfo text by plain searching. For "Name OS 7.1/build", osName becomes "Name"
	/// and osVersion "7.1". Without " OS " followed later by "/", osVersion keeps the whole string,
	/// and without " OS", osName does too.
	/// </summary>
	static Registry()
	{
		_osName = SystemInfo.operatingSystem;
		_osName = (_osName.IndexOf(" OS") > -1) ? _osName.Substring(0, _osName.IndexOf(" OS")) : _osName;

		_osVersion = SystemInfo.operatingSystem;
		_osVersion = (_osVersion.IndexOf(" OS ") > -1 && _osVersion.IndexOf("/") > _osVersion.IndexOf(" OS ")) ? _osVersion.Substring(_osVersion.IndexOf(" OS ") + 4, _osVersion.IndexOf("/") - (_osVersion.IndexOf(" OS ") + 4)) : _osVersion;
		
		// The vendor is the text before the first space and the model is the rest, starting at
		// that space. So "Vendor Model 5" gives "Vendor" and " Model 5", leading space kept. Text
		// with no space is used whole for both.
		_deviceVendor = SystemInfo.deviceModel;
		if (_deviceVendor.IndexOf(" ") > -1)
		{
			_deviceVendor = _deviceVendor.Substring(0, _deviceVendor.IndexOf(" "));
		}
		
		_deviceModel = SystemInfo.deviceModel;
		if (_deviceModel.IndexOf(" ") > -1)
		{
			_deviceModel = _deviceModel.Substring(_deviceModel.IndexOf(" "));
		}
		
		_applicationLanguage = Application.systemLanguage;
		_locale = _applicationLanguage.ToString();
		
		_udid = SystemInfo.deviceUniqueIdentifier;

		// Captured once, so later resolution or orientation changes are not reflected by
		// screenWidth and screenHeight.
		_screenWidth = Screen.width;
		_screenHeigth = Screen.height;
		
		// A missing mobile-data preference reads as 0 (off), while a missing audio preference
		// reads as 1, so audio starts on. Assigning through the useAudio property also sets the
		// listener volume at startup.
		_downloadWithCarrierDataConnection = (PlayerPrefs.GetInt(PREF_DOWNLOAD_ON_MOBILE_DATA, 0) == 0) ? false : true;
		useAudio = (PlayerPrefs.GetInt(PREF_USE_AUDIO, 1) == 0) ? false : true;

		_avatarButtonClicked = false;
	}

	public static string udid
	{
		get { return _udid; }
	}

	public static string osName
	{
		get { return _osName; }
	}
	
	public static string osVersion
	{
		get { return _osVersion; }
	}
	
	public static string deviceVendor
	{
		get { return _deviceVendor; }
	}
	
	public static string deviceModel
	{
		get { return _deviceModel; }
	}
	
	public static string locale
	{
		get { return _locale; }
	}
	
	public static string networkMode
	{
		get { return _networkMode; }
	}
	
	/// <summary>
	/// Each read tries to create the folder and swallows any failure, so the returned path may not
	/// exist.
	/// </summary>
	public static string cameraRollPath
	{
		get
		{
			try
			{
				if (!Directory.Exists(_cameraRollPath))
				{
					Directory.CreateDirectory(_cameraRollPath);
				}
			}
			catch {}
			return _cameraRollPath;
		}
	}
	
	public static string avatarID
	{
		get { return _avatarID; }
		set
		{
			_avatarID = value;
		}
	}

	public static string avatarName
	{
		get { return _avatarName; }
		set
		{
			_avatarName = value;
		}
	}
	
	/// <summary>
	/// Same create-on-read rule as cameraRollPath, with errors ignored.
	/// </summary>
	public static string avatarPath
	{
		get
		{
			try
			{
				if (!Directory.Exists(_avatarPath))
				{
					Directory.CreateDirectory(_avatarPath);
				}
			}
			catch {}
			return _avatarPath;
		}
	}

	public static int screenWidth
	{
		get { return _screenWidth; }
	}
	
	public static int screenHeight
	{
		get { return _screenHeigth; }
	}

	/// <summary>
	/// The setter stores 1 or 0 under PREF_DOWNLOAD_ON_MOBILE_DATA, which the static constructor
	/// reads back on the next launch.
	/// </summary>
	public static bool downloadWithCarrierDataConnection
	{
		get { return _downloadWithCarrierDataConnection; }
		set
		{
			_downloadWithCarrierDataConnection = value;
			PlayerPrefs.SetInt(PREF_DOWNLOAD_ON_MOBILE_DATA, _downloadWithCarrierDataConnection ? 1 : 0);
		}
	}

	/// <summary>
	/// Setting it mutes or unmutes all sound through the global AudioListener volume, 0 or 1.
	/// </summary>
	public static bool useAudio
	{
		get { return _useAudio; }
		set
		{
			_useAudio = value;
			AudioListener.volume = _useAudio ? 1.0f : 0.0f;
		}
	}

	public static bool checkMouse
	{
		get { return _checkMouse; }
		set
		{
			_checkMouse = value;
		}
	}
	
	public static bool connectionError
	{
		get { return _connectionError; }
		set
		{
			_connectionError = value;
		}
	}

	/// <summary>
	/// Every read and write passes the value to KeychainWrapper.Log.
	/// </summary>
	public static string currGameXMLPath
	{
		get
		{
			string val = _currGameXMLPath;
			KeychainWrapper.Log("GET=" + val);
			return val;
		}
		set
		{
			_currGameXMLPath = value;
			KeychainWrapper.Log("SET=" + _currGameXMLPath);
		}
	}

	/// <summary>
	/// Unlike cameraRollPath, a failure to create this folder is not caught and reaches the caller.
	/// </summary>
	public static string gamesXMLDir
	{
		get
		{
			string dir = Application.persistentDataPath + "/games_data/";
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			return dir;
		}
	}

	/// <summary>
	/// Same behaviour as gamesXMLDir, for the tile_textures folder.
	/// </summary>
	public static string tilesTexDir
	{
		get
		{
			string dir = Application.persistentDataPath + "/tile_textures/";
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			return dir;
		}
	}

	public static Texture2D avatarImage
	{
		get { return _avatarImage; }
	}

	public static SystemLanguage applicationLanguage
	{
		get { return _applicationLanguage; }
	}

	/// <summary>
	/// Decided on every read from the lower-cased data path. "story" wins over "brain" when both
	/// appear, and a path with neither gives TrainingGarage.
	/// </summary>
	public static GameName game
	{
		get
		{
			string gameName = Application.persistentDataPath.ToLower();
			if (gameName.Contains("story")) { return GameName.StoryCreator; }
			if (gameName.Contains("brain")) { return GameName.DorriBex; }
			return GameName.TrainingGarage;
		}
	}

	/// <summary>
	/// Only TrainingGarage depends on the scene: while the loaded scene's name contains "login" it
	/// returns the slideshow, otherwise the car pick. Other games get the dashboard.
	/// </summary>
	public static string gameMainScreenName
	{
		get
		{
			if (game == GameName.TrainingGarage)
			{
				if (Application.loadedLevelName.ToLower().Contains("login"))
					return "TrainingGarageSlideShow";
				return "TrainingGarageCarPick";
			}
			return "ContainerDashboard";
		}
	}

	private static bool _avatarButtonClicked;
	public static bool avatarButtonClicked
	{
		get { return _avatarButtonClicked; }
		set { _avatarButtonClicked = value; }
	}

	/// <summary>
	/// Call this before reading networkMode, which otherwise keeps its last value or "unknown".
	/// </summary>
	public static void Poke()
	{
		switch (Application.internetReachability)
		{
			case NetworkReachability.ReachableViaCarrierDataNetwork : _networkMode = "wwan"; break;
			case NetworkReachability.ReachableViaLocalAreaNetwork : _networkMode = "wifi"; break;
			default : _networkMode = "unknown"; break;
		}
	}

	///the deprecated dateTime function
	///calculates the number of milliseconds passed since 1970
	///returns the timestamp
	public static long GetTimestamp()
	{
		// Uses UtcNow so the device time zone does not matter; the cast drops fractional
		// milliseconds.
		TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
		long timestamp = (long)(ts).TotalMilliseconds;
		return timestamp;
	}
}
