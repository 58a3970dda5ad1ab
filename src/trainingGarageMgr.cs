/**************************************************************
* use this file to store statically important information that needs to persist throghout the scenes
**************************************************************/
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Serialization;
using System;
using ArabicSupport;
using Debug = UnityEngine.Debug;

/// <summary>
/// Holds static state shared across scenes: fix counters saved in PlayerPrefs under keys prefixed
/// with the avatar name, the level derived from their sum, the spot tables for each level tier, and
/// a capped list of fixed vehicle ids. The static constructor loads the counters before any member
/// is first used.
/// </summary>
public static class TrainingGarageRegistry{

	/* Grid size */
	public const int GRID_SIZE = 6;
	public const int MINI_GAMES_DIFFICULTY_B = 1;
	public const int MINI_GAMES_DIFFICULTY_C = 4;

	/* Preferences identifiers and thresholds */
	const string PREF_FIXES = "7M12fRm9";
	/// <summary>
	/// Each per-game counter has its own key, and Registry.avatarName is prepended to every key, so
	/// each avatar keeps separate totals.
	/// </summary>
	const string PREF_TFIXES = "lSMnU9Hd";
	const string PREF_CFIXES = "WQHT70Y1";
	const string PREF_RFIXES = "XGoblnlA";
	const string PREF_EFIXES = "TZv0J52C";
	const string PREF_MFIXES = "XbAwJ6aZ";
	const string PREF_LFIXES = "3QbF20gL";
	
	const string PREF_FIXED_VEHICLES_LIST = "Nf1vG6uw";

	/// <summary>
	/// These are the cumulative totFixes values at which each level starts. currentLevelProgress
	/// finds them by name through reflection, so renaming them changes its result.
	/// </summary>
	const int LV_2_FIXES = 2;
	const int LV_3_FIXES = 8;
	const int LV_4_FIXES = 17;
	const int LV_5_FIXES = 29;
	const int LV_6_FIXES = 44;
	const int LV_7_FIXES = 62;
	const int LV_8_FIXES = 83;
	const int LV_9_FIXES = 104;
	const int LV_10_FIXES = 131;

	/* Active car and viable placeholders */
	public static int activeCar = 0;
	/// <summary>
	/// Starts empty, so activeCarPrefab returns null until prefabs are assigned and activeCar is
	/// below their count.
	/// </summary>
	public static TrainingGarageCar[] carPrefabs = new TrainingGarageCar[0];

	/* Data necessary for the camera zooms */
	public static TrainingGarage.Game zoomRoomTarget = TrainingGarage.Game.None;
	public static TrainingGarage.Game zoomOutTarget = TrainingGarage.Game.None;
	
	// Contains the current issues setup.
	public static List<TrainingGarage.Game> troubles = new List<TrainingGarage.Game>();

	// Contains the issues that have been fixed at the current level.
	public static List<TrainingGarage.Game> fixedTroubles = new List<TrainingGarage.Game>();

	// This variable specifies whether it's the first time the tgUI has been loaded. Useful to retrieve the lecture on level start only.
	public static bool firstStart = false;

	/* Manual Pause */
	public static bool gameIsPaused = false;

	/// <summary>
	/// Null means the list has not been loaded yet. The fixedVehicles getter then parses it from
	/// PlayerPrefs, and RefreshSavedData sets it back to null.
	/// </summary>
	static List<int> _fixedVehicles = null;

	/* Quests are arranged by level and position */
	static TrainingGarage.Game[][] spotGamesT4 = new TrainingGarage.Game[][]{
		new TrainingGarage.Game[] {TrainingGarage.Game.TyreRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.Repaint, TrainingGarage.Game.ChassisRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.VehicleManteinance, TrainingGarage.Game.EngineRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.LightRepair}
	}, spotGamesT3 = new TrainingGarage.Game[][]{
		new TrainingGarage.Game[] {TrainingGarage.Game.TyreRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.Repaint, TrainingGarage.Game.ChassisRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.EngineRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.LightRepair}
	}, spotGamesT2 = new TrainingGarage.Game[][]{
		new TrainingGarage.Game[] {TrainingGarage.Game.TyreRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.Repaint, TrainingGarage.Game.ChassisRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.EngineRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.None}
	}, spotGamesT1 = new TrainingGarage.Game[][]{
		new TrainingGarage.Game[] {TrainingGarage.Game.TyreRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.Repaint},
		new TrainingGarage.Game[] {TrainingGarage.Game.EngineRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.None}
	}, spotGames1 = new TrainingGarage.Game[][]{
		new TrainingGarage.Game[] {TrainingGarage.Game.TyreRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.None},
		new TrainingGarage.Game[] {TrainingGarage.Game.EngineRepair},
		new TrainingGarage.Game[] {TrainingGarage.Game.None}
	};


	/// <summary>
	/// _fixes is saved and loaded like the others but is not part of totFixes, so it does not
	/// affect the level.
	/// </summary>
	private static int _fixes = 0;

	private static int _tFixes = 0;
	private static int _cFixes = 0;
	private static int _rFixes = 0;
	private static int _eFixes = 0;
	private static int _mFixes = 0;
	private static int _lFixes = 0;

	/* Available repaint colors */
	static Color[] _repaintColors = new Color[]{
		new Color(0.6627451f, 0.00784314f, 0.0039215684f),
		new Color(0.23921569f, 0.63529414f, 0.843137f),
		new Color(0.949f, 0.38f, 0f),
		new Color(0f, 0.77647f, 0f),
		new Color(0.3882353f, 0.0471f, 0.556863f),
		new Color(0.92549f, 0.5686274f, 0.89f),
		new Color(0.9294117f, 0.6823529f, 0.21569f),
		new Color(0.552941f, 0.17647f, 0.0235294f),
		new Color(0.898f, 0.898f, 0.898f)
	};

	/// <summary>
	/// The counters are read with whatever avatar name is current at first use. RefreshSavedData
	/// must run again for them to follow a different avatar.
	/// </summary>
	static TrainingGarageRegistry() {
		RefreshSavedData();
	}

	public static Color[] repaintColors {
		get {
			return _repaintColors;
		}
	}
	
	public static TrainingGarageCar activeCarPrefab {
		get {
			if (activeCar >= carPrefabs.Length)
				return null;
			return carPrefabs[activeCar];
		}
	}

	public static int fixes {
		get { return _fixes; }
		// Each setter writes its PlayerPrefs key immediately but does not call PlayerPrefs.Save.
		set { _fixes = value; PlayerPrefs.SetInt(Registry.avatarName + PREF_FIXES, _fixes); }
	}

	public static int totFixes
	{
		get { return _tFixes + _cFixes + _rFixes + _eFixes + _mFixes + _lFixes; }
	}

	public static int tFixes
	{
		get { return _tFixes; }
		set { _tFixes = value; PlayerPrefs.SetInt(Registry.avatarName + PREF_TFIXES, _tFixes);}
	}

	public static int cFixes
	{
		get { return _cFixes; }
		set { _cFixes = value; PlayerPrefs.SetInt(Registry.avatarName + PREF_CFIXES, _cFixes);}
	}

	public static int rFixes
	{
		get { return _rFixes; }
		set { _rFixes = value; PlayerPrefs.SetInt(Registry.avatarName + PREF_RFIXES, _rFixes);}
	}

	public static int eFixes
	{
		get { return _eFixes; }
		set { _eFixes = value; PlayerPrefs.SetInt(Registry.avatarName + PREF_EFIXES, _eFixes);}
	}
	
	public static int mFixes
	{
		get { return _mFixes; }
		set { _mFixes = value; PlayerPrefs.SetInt(Registry.avatarName + PREF_MFIXES, _mFixes);}
	}
	
	public static int lFixes
	{
		get { return _lFixes; }
		set { _lFixes = value; PlayerPrefs.SetInt(Registry.avatarName + PREF_LFIXES, _lFixes);}
	}

	public static int level {
		get {
			// Thresholds are checked from the highest down and the first match wins: 30 fixes
			// fails 131 through 44, then meets 29 and returns 5.
			if (totFixes >= LV_10_FIXES) return 10;
			if (totFixes >= LV_9_FIXES) return 9;
			if (totFixes >= LV_8_FIXES) return 8;
			if (totFixes >= LV_7_FIXES) return 7;
			if (totFixes >= LV_6_FIXES) return 6;
			if (totFixes >= LV_5_FIXES) return 5;
			if (totFixes >= LV_4_FIXES) return 4;
			if (totFixes >= LV_3_FIXES) return 3;
			if (totFixes >= LV_2_FIXES) return 2;
			return 1;
		}
	}

	public static float currentLevelProgress {
		get {
			// Level 10 has no next threshold, so progress is reported as full.
			if (level >= 10)
				return 1f;
			try {
				// The field names are built from the level, so level 3 reads LV_3_FIXES (8) and
				// LV_4_FIXES (17). Any missing field or failed read drops into the catch, which
				// returns 0.
				var thisLvlField = typeof(TrainingGarageRegistry).GetField("LV_"+(level)+"_FIXES", BindingFlags.NonPublic | BindingFlags.Static);
				var upLvlField = typeof(TrainingGarageRegistry).GetField("LV_"+(level+1)+"_FIXES", BindingFlags.NonPublic | BindingFlags.Static);
				var thisLvl = (int)thisLvlField.GetRawConstantValue();
				var upLvl = (int)upLvlField.GetRawConstantValue();
				return Utils.RangeMapperClamp(totFixes, thisLvl, upLvl, 0, 1);
			} catch {
				return 0f;
			}
		}
	}

	/* Minimum and maximum number of issue for each level */
	public static int minIssues {
		get {
			// Level 1 allows 2 issues and every later level allows 3. minIssues and maxIssues
			// always return the same number.
			return level >= 2 ? 3 : 2;
		}
	}
	public static int maxIssues {
		get { return level >= 2 ? 3 : 2; }
	}

	/* The actual spots table, depending on the level */
	public static TrainingGarage.Game[][] spotGames {
		// Tiers are: level 5 or above uses T4, 4 uses T3, 3 uses T2, 2 uses T1, and 1 uses
		// spotGames1. GamesForLevel repeats this mapping, so both places must change together.
		get {
			int lv = level;
			if (lv >= 5) return spotGamesT4;
			if (lv >= 4) return spotGamesT3;
			if (lv >= 3) return spotGamesT2;
			if (lv >= 2) return spotGamesT1;
			return spotGames1;
		}
	}

	/* The list of vehicles that have been fixed in the past (max 14) */
	public static List<int> fixedVehicles {
		get {

			bool alreadyLoaded = false;

			// Parses a semicolon-separated string. Empty or non-numeric pieces are skipped by the
			// empty catch, so a missing key yields an empty list.
			if (_fixedVehicles == null) {
				// Load
				string s = PlayerPrefs.GetString(Registry.avatarName + PREF_FIXED_VEHICLES_LIST, string.Empty);
				var bits = s.Split(new char[] {';'});
				_fixedVehicles = new List<int>();
				foreach (var bit in bits) {
					try {
						_fixedVehicles.Add(int.Parse(bit));
					} catch {}
				}

			} else {
				// Only a list that was already in memory is written back, so the first load never
				// saves. Changes made through the returned list are therefore saved on a later
				// read.
				alreadyLoaded = true;
			}

			// Apply the 14 elements limit
			_fixedVehicles.Sort();

			// After the ascending sort, removing index 0 drops the smallest ids until 14 remain.
			// For example, 16 ids lose their two lowest.
			while (_fixedVehicles.Count > 14)
				_fixedVehicles.RemoveAt(0);

			if (alreadyLoaded) {
				// Save
				string saveString = string.Empty;
				foreach(var carId in _fixedVehicles)
					saveString += carId + ";";
				// Removes the trailing separator, so ids 3 and 7 are saved as "3;7".
				if (saveString.Length > 1)
					saveString = saveString.Substring(0, saveString.Length-1);
				PlayerPrefs.SetString(Registry.avatarName + PREF_FIXED_VEHICLES_LIST, saveString);
			}

			return _fixedVehicles;
		}
		// The setter only replaces the cached list. A non-null list is saved on the next get, and
		// null makes that get reload from PlayerPrefs.
		set { _fixedVehicles = value; }
	}

	public static void RefreshSavedData() {
		// Every counter defaults to 0 when its key does not exist for the current avatar.
		_fixes = PlayerPrefs.GetInt(Registry.avatarName + PREF_FIXES, 0);
		_tFixes = PlayerPrefs.GetInt(Registry.avatarName + PREF_TFIXES, 0);
		_cFixes = PlayerPrefs.GetInt(Registry.avatarName + PREF_CFIXES, 0);
		_rFixes = PlayerPrefs.GetInt(Registry.avatarName + PREF_RFIXES, 0);
		_eFixes = PlayerPrefs.GetInt(Registry.avatarName + PREF_EFIXES, 0);
		_mFixes = PlayerPrefs.GetInt(Registry.avatarName + PREF_MFIXES, 0);
		_lFixes = PlayerPrefs.GetInt(Registry.avatarName + PREF_LFIXES, 0);
		// The fixed vehicles list is read again for this avatar on its next use.
		_fixedVehicles = null;
	}

	/// <summary>
	/// Flattens the tier's rows in order and removes None placeholders. Level 3 gives TyreRepair,
	/// Repaint, ChassisRepair, EngineRepair, and levels 5 and above give all six games.
	/// </summary>
	public static List<TrainingGarage.Game> GamesForLevel(int lv) {

		TrainingGarage.Game[][] lvGames;

		if (lv >= 5) lvGames = spotGamesT4;
		else if (lv >= 4) lvGames = spotGamesT3;
		else if (lv >= 3) lvGames = spotGamesT2;
		else if (lv >= 2) lvGames = spotGamesT1;
		else lvGames = spotGames1;

		List<TrainingGarage.Game> result = new List<TrainingGarage.Game>();
		foreach (var row in lvGames)
			result.AddRange(row);
		
		result.RemoveAll((g) => g == TrainingGarage.Game.None);

		return result;
	}
}

/*
 * Contains various common static functions for the TrainingGarage.
 */
public static class TrainingGarageUtils {

	/*
	 * Allocates a new breadboard of GRID_SIZE rows and runs the path search on a new light board graph.
	 */
	public static TilePlaceholder[][] GenerateBreadboard() {
		var breadboard = new TilePlaceholder[TrainingGarageRegistry.GRID_SIZE][];
		TilePlaceholder tilePlaceholder;
		tilePlaceholder.orientation = TrainingGarage.TileOrientation.Up;
		tilePlaceholder.type = TrainingGarage.TileType.NotWalkable;

		LightBoardGraph graph = new LightBoardGraph();

		graph.FindPath();

		return breadboard;
	}

	// Checks whether the coords passed identify one of the 4 corner slots (i.e. not available for placing games)
	static bool IsCornerSlot(int[] coords) {
		// A one-element array is checked as (x, x), so it counts as a corner only when x is 0 or
		// GRID_SIZE-1.
		return IsCornerSlot(coords[0], coords.Length>1?coords[1]:coords[0]);
	}
	/// <summary>
	/// With GRID_SIZE 6, the corners are (0,0), (5,5), (0,5) and (5,0).
	/// </summary>
	static bool IsCornerSlot(int x, int y) {
		// corners
		if ((x == 0 && y == 0) || (x == TrainingGarageRegistry.GRID_SIZE-1 && y == TrainingGarageRegistry.GRID_SIZE-1) || (x == 0 && y == TrainingGarageRegistry.GRID_SIZE-1) || (x == TrainingGarageRegistry.GRID_SIZE-1 && y == 0))
			return true;
		return false;
	}


    public struct TilePlaceholder
    {
        public TrainingGarage.TileType type;
        public TrainingGarage.TileOrientation orientation;
    }
}
