// The player's settings, from its command line or the environment (PLAYER_<NAME>); no fixed address is ever called.
using System;
using System.IO;
using UnityEngine;

public class Settings
{
	public const string Usage = "usage: player --app story|brain|garage [--data DIR] [--network wifi|carrier|none] [--lang English]\n"
		+ "  [--master none|installed|logged] [--token T] [--avatar ID] [--minigame NAME] [--server URL] [--users FILE] [--hires URL] [--album DIR] [--engine tilt|drag] [--log]";

	public string app = "story";
	public string data = "data";
	public NetworkReachability network = NetworkReachability.ReachableViaLocalAreaNetwork;
	public SystemLanguage language = SystemLanguage.English;
	public string master = "none";
	public string token = "", avatar = "", miniGame = "";
	public string server = "", hires = "";
	/// <summary>A users file: the sign-in stand-in is started on it, and the server defaults to it.</summary>
	public string users = "";
	/// <summary>The device's photo album: a folder of pictures.</summary>
	public string album = "";
	/// <summary>Which engine repair the garage has: the tilt one or the drag one.</summary>
	public string engine = "tilt";
	public bool log;

	/// <summary>The data folder as a device would name it: its path holds the app's word.</summary>
	public string DataFolder { get { return Path.GetFullPath(Path.Combine(data, app)); } }

	public static Settings Parse(string[] args)
	{
		Settings s = new Settings();
		foreach (string name in new[] { "app", "data", "network", "lang", "master", "token", "avatar", "minigame", "server", "users", "hires", "album", "engine" })
		{
			string env = Environment.GetEnvironmentVariable("PLAYER_" + name.ToUpperInvariant());
			if (!string.IsNullOrEmpty(env) && !s.Set(name, env)) return null;
		}
		for (int i = 0; i < args.Length; i++)
		{
			string name = args[i].TrimStart('-');
			if (name == "log") s.log = true;
			else if (i + 1 >= args.Length || !s.Set(name, args[++i])) return null;
		}
		return s.app == "story" || s.app == "brain" || s.app == "garage" ? s : null;
	}

	bool Set(string name, string value)
	{
		switch (name)
		{
			case "app": app = value; break;
			case "data": data = value; break;
			case "network":
				if (value == "wifi") network = NetworkReachability.ReachableViaLocalAreaNetwork;
				else if (value == "carrier") network = NetworkReachability.ReachableViaCarrierDataNetwork;
				else if (value == "none") network = NetworkReachability.NotReachable;
				else return false;
				break;
			case "lang": return Enum.TryParse(value, out language);
			case "master": master = value; return value == "none" || value == "installed" || value == "logged";
			case "token": token = value; break;
			case "avatar": avatar = value; break;
			case "minigame": miniGame = value; break;
			case "server": server = value; break;
			case "users": users = value; break;
			case "hires": hires = value; break;
			case "album": album = value; break;
			case "engine": engine = value; return value == "tilt" || value == "drag";
			default: return false;
		}
		return true;
	}
}
