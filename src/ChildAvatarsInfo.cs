/*
 * Turns JSON about child avatars into read-only objects. The json comes from the argument, or from
 * PlayerPrefs "childsInfo" when the argument is null. The outer constructor deserializes the text
 * with MiniJSON, walks result.avatars_settings and builds one ChildAvatarInfo per entry. Each
 * entry reads its text fields, its lock and generic-settings flags, and two optional nested
 * structs for content and time settings. Array properties return fresh copies, so callers cannot
 * change the stored lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class ChildAvatarsInfo
{
	public class ChildAvatarInfo
	{
		public struct ContentSettings
		{
			private bool _ageControlEnabled;
			private List<string> _contentsLocked;

			public ContentSettings(IDictionary json)
			{
				_contentsLocked 	= new List<string>();

				// A missing key or a value of another type makes the cast or the Count call throw
				// out of the constructor.
				_ageControlEnabled 	= (bool)json["age_content_control_enabled"];
				IList contentLocked	= json["contents_locked"] as IList;
				for(int i = 0; i < contentLocked.Count; i++) {
					_contentsLocked.Add(contentLocked[i] as string);
				}
			}

			/// <summary>
			/// Builds settings directly from values, copying the given array into a new list.
			/// </summary>
			public ContentSettings(bool ageControlEnabled, string[] contentsLocked)
			{
				_ageControlEnabled = ageControlEnabled;
				_contentsLocked = new List<string>(contentsLocked);
			}

			public bool ageControlEnabled {
				get { return _ageControlEnabled; }
			}

			/// <summary>
			/// ToArray makes a new array on each call.
			/// </summary>
			public string[] contentsLocked {
				get { return _contentsLocked.ToArray(); }
			}
		}

		public struct TimeSettings
		{
			private int		_hoursPerDay;
			private string	_startTime;
			private string	_endTime;
			private bool	_useTimeRange;

			public TimeSettings(IDictionary json)
			{
				// MiniJSON gives whole numbers as long, so the value is unboxed to long before it
				// is narrowed to int.
				_hoursPerDay 	 = (int)(long)json["hours_per_day"];
				_useTimeRange	 = (bool)json["time_range"];	

				// If time_range_period is missing, range is null and the next line throws; the
				// caller at 359 catches that.
				IDictionary range = json["time_range_period"] as IDictionary;
				this._startTime	  = range["start_time"] as string;
				this._endTime	  = range["end_time"] as string;
			}

			public int hoursPerDay {
				get { return _hoursPerDay; }
			}

			public string startTime {
				get { return _startTime; }
			}

			public string endTime {
				get { return _endTime; }
			}

			public bool useTimeRange {
				get { return _useTimeRange; }
			}
		}

		private string _id;
		private string _name;
		private string _image;
		private string _oneEyeImage;
		private string _eyeClosedImage;
		private string _gender;
		private string _birthDate;
		private string _skin;
		private string _type;

		private bool	_avatarLocked;
		private ContentSettings		_contentSettings;
		private TimeSettings		_timeSettings;
		/// <summary>
		/// These defaults apply when a key is absent: generic settings on, repeat time 1.
		/// </summary>
		private bool				_useGenericSettings = true;
		private bool				_showPhysicalActivity;
		private int					_physicalActivityRepeatTime = 1;

		public ChildAvatarInfo(IDictionary json)
		{
			// Missing or non-string values become empty strings rather than null.
			_id 			= json["id"] as string ?? string.Empty;
			_name 			= json["name"] as string ?? string.Empty;
			_image			= json["image"] as string ?? string.Empty;
			_oneEyeImage 	= json["one_eye_image"] as string ?? string.Empty;
			_eyeClosedImage	= json["eye_closed_image"] as string ?? string.Empty;
			_gender	 		= json["gender"] as string ?? string.Empty;
			_birthDate	 	= json["date_of_birth"] as string ?? string.Empty;
			_skin	 		= json["skin"] as string ?? string.Empty;
			_type	 		= json["type"] as string ?? string.Empty;

			// The flags may arrive as booleans or as strings.
			if(json["avatar_locked"] != null) {
				this._avatarLocked	= System.Convert.ToBoolean(json["avatar_locked"]); 
			}

			if(json["use_generics_settings"] != null) {
				this._useGenericSettings	= System.Convert.ToBoolean(json["use_generics_settings"]);
			}

			// Read only when the value is a dictionary; otherwise the struct keeps its default
			// value.
			if(json["content_settings"] is IDictionary) {
				this._contentSettings	= new ContentSettings(json["content_settings"] as IDictionary); 
			}
			
			// the remaining settings are read only if time settings are present
			if((json["parental_control"] as IDictionary) == null || (json["parental_control"] as IDictionary)["time_settings"] == null) {
				// Returning here leaves showPhysicalActivity false and the repeat time at 1.
				return;
			}

			// A malformed time_settings leaves _timeSettings at its default (zero hours, null
			// times, false), and the physical activity fields below are still read.
			try {
				this._timeSettings = new TimeSettings((json["parental_control"] as IDictionary)["time_settings"] as IDictionary); 
			}
			catch(System.Exception) {
			}

			this._showPhysicalActivity = false;
			// Only string values are parsed, so a JSON boolean here reads as null and is skipped.
			// Text other than true or false makes bool.Parse throw out of the constructor.
			if(!string.IsNullOrEmpty(json["show_physical_activity"] as string)) {
				this._showPhysicalActivity	= bool.Parse(json["show_physical_activity"] as string);
			}
			
			if(!string.IsNullOrEmpty(json["physical_activity_repeat_time"] as string)) {
				// For example "3" gives 3; text that is not a number throws FormatException.
				this._physicalActivityRepeatTime	= int.Parse(json["physical_activity_repeat_time"] as string);
			}
		}

		public string		id 		  { get { return _id; } }
		public string 		name 	  { get { return _name; } }
		public string 		image 	  { get { return _image; } }
		public string 		onEyeImage { get { return _oneEyeImage; } }
		public string 		eyeClosedImage { get { return _eyeClosedImage; } }
		public string 		gender 	  { get { return _gender; } }
		public string 		birthDate { get { return _birthDate; } }
		public string 		skin 	  { get { return _skin; } }
		public string 		type 	  { get { return _type; } }

		public ContentSettings	contentSettings	{ get { return _contentSettings; } }
		public TimeSettings		timeSettings	{ get { return _timeSettings; } }
		public bool				useGenericSettings{ get { return _useGenericSettings; } }
		public bool				showPhysicalActivity { get { return _showPhysicalActivity; } }
		public bool				avatarLocked	{ get { return _avatarLocked; } }
		public int				physicalActivityRepeatTime { get { return _physicalActivityRepeatTime; } }
	}

	private List<ChildAvatarInfo> _avatars = new List<ChildAvatarInfo>();

	public ChildAvatarsInfo(string json)
	{
		// A null argument falls back to the saved copy, and the constructor throws when there is
		// none.
		if(json == null) {
			if(PlayerPrefs.HasKey("childsInfo")) {
				json = PlayerPrefs.GetString("childsInfo");
			}
			else {
				throw new System.Exception("No CHILDREN saved data");
			}
		}

		// A missing result or avatars_settings ends in a NullReferenceException.
		IDictionary root = Json.Deserialize(json) as IDictionary;
		IDictionary result = root["result"] as IDictionary;
		
		IList avatars = result["avatars_settings"] as IList;
		for(int i = 0; i < avatars.Count; i++) {

			// Avatars keep their JSON order.
			this._avatars.Add(new ChildAvatarInfo(avatars[i] as IDictionary));
		}
	}

	public ChildAvatarInfo[] avatars {
		get { return _avatars.ToArray(); }
	}
}
