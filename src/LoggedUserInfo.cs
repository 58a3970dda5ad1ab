/*
 * Reads the logged user's profile from JSON given as an argument, or from PlayerPrefs "userInfo"
 * when the argument is null, and keeps the raw text. The constructor deserializes it with MiniJSON
 * and copies fields from result, including a nested AvatarSettings, into read-only properties.
 * Save writes the kept text back under "userInfo", so saving a profile that was just read from
 * PlayerPrefs stores the same text again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class LoggedUserInfo
{
	public class AvatarSettings
	{
		private string _id;
		private string _name;
		private string _image;
		private string _oneEyeImage;
		private string _eyeClosedImage;

		public AvatarSettings(IDictionary json)
		{

			// Missing or non-string values become null here.
			_id 			= json["id"] as string;
			_name 			= json["name"] as string;
			_image			= json["image"] as string;
			_oneEyeImage 	= json["one_eye_image"] as string;
			_eyeClosedImage	= json["eye_closed_image"] as string;
		}

		public string		id 		  { get { return _id; } }
		public string 		name 	  { get { return _name; } }
		public string 		image 	  { get { return _image; } }
		public string 		oneEyeImage 	  { get { return _oneEyeImage; } }
		public string 		eyeClosedImage 	  { get { return _eyeClosedImage; } }
	}

	private AvatarSettings  _avatar;
	private string			_email;
	private string			_firstName;
	private string			_lastName;
	private string			_gender;
	private string			_birthDate;
	private string			_country;
	private string			_city;
	private string			_pin;
	private string			_familyRole;
	private int				_childrenCount;
	private bool			_showKinderino;
	
	private string 			originalJson;
	
	public LoggedUserInfo(string json)
	{
		// A null json reads the copy under "userInfo"; either is kept for Save.
		if(json == null) {
			if(PlayerPrefs.HasKey("userInfo")) {
				json = this.originalJson = PlayerPrefs.GetString("userInfo");
			}
			else {
				throw new System.Exception("No saved data");
			}
		}
		else {
			this.originalJson = json;
		}

		// A missing result ends in a NullReferenceException on the next lines.
		IDictionary root 	= Json.Deserialize(json) as IDictionary;
		IDictionary result 	= root["result"] as IDictionary;
		
		// A missing avatar_settings passes null, and the AvatarSettings constructor throws when it
		// indexes it.
		this._avatar = new AvatarSettings(result["avatar_settings"] as IDictionary); ;
		this._email	 = result["email"] as string;
		this._firstName = result["firstname"] as string;
		this._lastName = result["lastname"] as string;
		this._gender = result["gender"] as string;
		this._birthDate = result["date_of_birth"] as string;
		this._country = result["country"] as string;
		this._city= result["city"] as string;
		this._pin = result["pincode"] as string;
		this._familyRole = result["family_role"] as string;
		// Going through ToString accepts both a number and numeric text: MiniJSON's long 3 becomes
		// "3" and then 3. A missing key throws NullReferenceException, and non-numeric text throws
		// FormatException.
		this._childrenCount	= int.Parse(result["childs_number"].ToString());

		
		// Only a string value is parsed; when it is absent or empty the flag stays false. Text
		// other than true or false throws.
		string kindeRinoGame = result["isKinderino"] as string;
		if (!string.IsNullOrEmpty (kindeRinoGame)) {
			this._showKinderino = bool.Parse (kindeRinoGame);
		} 

	}

	public AvatarSettings	avatar	 			{ get { return _avatar; } }
	public string 			email 				{ get { return _email; } }
	public string 			firstname 			{ get { return _firstName; } }
	public string 			lastName 			{ get { return _lastName; } }
	public string 			gender 				{ get { return _gender; } }
	public string 			birthDate			{ get { return _birthDate; } }
	public string 			country 			{ get { return _country; } }
	public string 			city 				{ get { return _city; } }
	public string 			pin 				{ get { return _pin; } }
	public string 			familyRole			{ get { return _familyRole; } }
	public int			childrenCount		{ get { return _childrenCount; } }
	public bool			showKinderino		{ get { return _showKinderino; } }

	
	/// <summary>
	/// Stores the json this info was read from under "userInfo".
	/// </summary>
	public void Save()
	{
		PlayerPrefs.SetString("userInfo", this.originalJson);
	}
}
