/*
 * Plays the Training Garage scenes through a Player, starting as a guest each time. Garage taps
 * through the slideshow and picks a car, so the level's troubles are drawn and their signs are
 * shown. Fixed writes to TrainingGarageRegistry what a finished repair scene leaves there, then
 * loads a scene so that scene reads the new state. Signs lists the sign buttons in the scene. The
 * registry is static and carries over between tests, so each test starts from StartTests.Start on
 * a new data folder and sets only the fields it needs.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using TrainingGarage;
using UnityEngine;
using Xunit;

/// <summary>
/// Training Garage through the player from a guest's start: the slideshow, the car pick and the entrance, the signs,
/// the zoom room both ways, and the exit's reward.
/// </summary>
public class GarageTests
{
	/// <summary>A guest start, past the slideshow, with a car picked and its troubles shown.</summary>
	static Player Garage(int car = 1)
	{
		Player player = StartTests.Start("garage");
		// Any touch on the slideshow goes on to the car pick, so a tap at a screen point works as
		// well as a tap on a named slide.
		player.Do("tap 512,384");
		player.Run(1f);
		// Pick buttons are numbered from 1, so car 1 taps "PickCar1".
		player.Do("tap PickCar" + car);
		// Five seconds lets the picked car drive in and the troubles be drawn before any test
		// looks at them.
		player.Run(5f);
		return player;
	}

	/// <summary>The repair done as a repair scene records it, then back to the given scene.</summary>
	static void Fixed(Player player, Game game, string scene)
	{
		// The registry is changed before LoadLevel, because the loaded scene decides what to show
		// from these lists when it starts.
		TrainingGarageRegistry.zoomRoomTarget = Game.None;
		TrainingGarageRegistry.troubles.Remove(game);
		TrainingGarageRegistry.fixedTroubles.Add(game);
		Application.LoadLevel(scene);
		player.Run(3f);
	}

	static Game[] Signs()
	{
		// The signs are sorted by enum value, so comparisons do not depend on the order Unity
		// finds the objects in. This is also why the expected arrays list TyreRepair before
		// EngineRepair.
		return Object.FindObjectsOfType<TraininggarageMiniGameButton>().Select(s => s.game).OrderBy(g => g).ToArray();
	}

	[Fact]
	public void TheSlideshowGoesOnToTheCarPickOnATouch()
	{
		Player player = StartTests.Start("garage");
		Assert.Equal("TrainingGarageSlideShow", player.Scene);
		// Do returns false when its target is missing, so this checks that the slide exists as
		// well as tapping it.
		Assert.True(player.Do("tap Slide2"));
		player.Run(1f);
		Assert.Equal("TrainingGarageCarPick", player.Scene);
		Assert.Equal(3, TrainingGarageRegistry.carPrefabs.Length);
		Assert.NotNull(Player.Find("PickCar3"));
	}

	[Fact]
	public void APickedCarDrivesInAndTheLevelsTroublesAreSigned()
	{
		Player player = Garage(2);
		// Picking car 2 stores 1, while the car's ID stays 2.
		Assert.Equal(1, TrainingGarageRegistry.activeCar);
		TrainingGarageCar car = Object.FindObjectsOfType<TrainingGarageCar>().Single();
		Assert.Equal(2, car.ID);
		// Compared to two decimals: once it has driven in, the car stands at the camera's x.
		Assert.Equal(Camera.main.transform.position.x, car.transform.position.x, 2);
		Assert.Null(Player.Find("PickCar1"));
		// Level 1: one tyre and one engine trouble, each with its sign.
		Assert.Equal(new[] { Game.TyreRepair, Game.EngineRepair }, TrainingGarageRegistry.troubles.OrderBy(g => g));
		Assert.Equal(new[] { Game.TyreRepair, Game.EngineRepair }, Signs());
		Assert.Empty(TrainingGarageRegistry.fixedTroubles);
	}

	[Fact]
	public void ASignOpensItsRepairAndTheCarLeaves()
	{
		Player player = Garage();
		float x = Player.Find("Car 1 (Van)(Clone)").transform.position.x;
		Assert.True(player.Do("tap TyreRepairSign"));
		// The repair scene has been asked for, but the player still shows the car pick, because
		// the car drives out before the load.
		Assert.Equal("TrainingGarageTyreRepair", Engine.scenesAsked.Last());
		Assert.Equal("TrainingGarageCarPick", player.Scene);
		player.Run(1.4f);
		// In 1.4 s the leaving car moves 7.5 units to the right of where it stood.
		Assert.Equal(x + 7.5f, Player.Find("Car 1 (Van)(Clone)").transform.position.x, 2);
	}

	[Fact]
	public void TheZoomRoomLeadsToTheEngineAndBackToTheRemainingSigns()
	{
		Player player = Garage();
		player.Do("tap EngineRepairSign");
		// The engine sign goes through the zoom room first. The room records the engine as its
		// target, and after three more seconds it asks for the engine scene.
		player.Run(2f);
		Assert.Equal("TrainingGarageZoomRoom", player.Scene);
		Assert.Equal(Game.EngineRepair, TrainingGarageRegistry.zoomOutTarget);
		player.Run(3f);
		Assert.Equal("TrainingGarageEngineRepair", Engine.scenesAsked.Last());

		// Coming back to the zoom room with the engine done clears its target, and only the tyre
		// sign is left.
		Fixed(player, Game.EngineRepair, "TrainingGarageZoomRoom");
		Assert.Equal(Game.None, TrainingGarageRegistry.zoomOutTarget);
		Assert.Equal(new[] { Game.TyreRepair }, Signs());
		Assert.Equal(new[] { Game.EngineRepair }, TrainingGarageRegistry.fixedTroubles);
	}

	[Fact]
	public void TheZoomRoomGoesToTheExitWhenNothingIsLeft()
	{
		Player player = Garage();
		// Dropping the tyre trouble without recording it as done leaves nothing after the engine,
		// so the zoom room sends the player to the exit.
		TrainingGarageRegistry.troubles.Remove(Game.TyreRepair);
		Fixed(player, Game.EngineRepair, "TrainingGarageZoomRoom");
		Assert.Empty(Signs());
		Assert.Equal("TrainingGarageExit", player.Scene);
	}

	[Fact]
	public void TheExitCountsTheFixesPerAvatarRisesALevelAndGoesBackToTheCarPick()
	{
		Player player = Garage();
		TrainingGarageRegistry.troubles.Remove(Game.TyreRepair);
		// With both troubles recorded as done, the exit counts one per kind: tFixes 1 and eFixes
		// 1.
		TrainingGarageRegistry.fixedTroubles.Add(Game.TyreRepair);
		Fixed(player, Game.EngineRepair, "TrainingGarageExit");
		player.Run(5f);
		Assert.Equal(1, TrainingGarageRegistry.tFixes);
		Assert.Equal(1, TrainingGarageRegistry.eFixes);
		// The count is also saved in PlayerPrefs under the guest name followed by the given
		// suffix.
		Assert.Equal(1, PlayerPrefs.GetInt(Registry.GUEST_NAME + "TZv0J52C"));
		Assert.Equal("2", Player.Find("LevelNumber").GetComponent<TextMesh>().text);
		// With two repairs recorded, the reward popup holds two children and the badge shows level
		// 2.
		Assert.Equal(2, Player.Find("RewardPopup").transform.childCount);

		// A touch closes the reward. Only then does fixes become 1 and the level-up screen appear
		// with the level-2 title.
		player.Do("tap 512,384");
		player.Run(1f);
		Assert.Equal(1, TrainingGarageRegistry.fixes);
		Assert.NotNull(Object.FindObjectOfType<LevelUpUI>());
		Assert.Contains(LocalizationService.GetString("tgTitleLv2", false), Player.Find("LevelUpText").GetComponent<TextMesh>().text);
		player.Run(2f);
		player.Do("tap 512,384");
		player.Run(4f);
		Assert.Equal("TrainingGarageCarPick", player.Scene);
	}

	[Fact]
	public void ASignedInFamilysLevelUpIsSharedToItsDiary()
	{
		// Folder() resolves the path from this source file, so the users file is found whatever
		// the working directory is.
		SignInServer server = new SignInServer(Path.Combine(Folder(), "..", "stubs", "SignInServer", "example-users.json"));
		try
		{
			Player player = Garage();
			// The server address and login token are set before the exit scene runs, because the
			// share it makes on the level-up reads them.
			PlayerPrefs.SetString("server_url", server.url);
			APIManager.savedLoginToken = "family-token";
			Fixed(player, Game.EngineRepair, "TrainingGarageExit");
			TrainingGarageRegistry.tFixes = 1;
			player.Run(5f);
			player.Do("tap 512,384");
			// Polls at most 40 × 0.1 s = 4 s of player time and stops as soon as an entry arrives.
			for (int i = 0; i < 40 && server.diary.Count == 0; i++) player.Run(0.1f);
			// The first line of the entry is tgRiseLevel with $$TITLE$$ replaced by the level-2
			// title.
			Assert.Equal(LocalizationService.GetString("tgRiseLevel", false).Replace("$$TITLE$$", LocalizationService.GetString("tgTitleLv2", false)), server.diary.Single().text.Split('\n')[0]);
			Assert.Equal(Registry.avatarID, server.diary.Single().avatar);

			// With a wrong token, a second share adds nothing, so the diary still holds one entry.
			APIManager.savedLoginToken = "wrong";
			Object.FindObjectOfType<UploadContent>().ShareToFamilyDiary();
			player.Run(1f);
			Assert.Single(server.diary);
		}
		finally
		{
			// Stopped in finally, so a failing assert does not leave the server running into the
			// next test.
			server.Stop();
		}
	}

	/// <summary>
	/// CallerFilePath is filled in at compile time with this file's path.
	/// </summary>
	static string Folder([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }

	[Fact]
	public void WithoutARiseTheExitShowsNoLevelUpAndTheBadgeOpensTheProgress()
	{
		Player player = Garage();
		// The tyre count is set to 2 first, so this repair makes it 3. That brings no level-up,
		// and the touch later shows no LevelUpUI.
		TrainingGarageRegistry.tFixes = 2;
		Fixed(player, Game.TyreRepair, "TrainingGarageExit");
		player.Run(5f);
		Assert.Equal(3, TrainingGarageRegistry.tFixes);
		player.Do("tap LevelBadge");
		Assert.NotNull(Object.FindObjectOfType<TrainingGarageGameProgressUI>());
		Assert.Equal(LocalizationService.GetString("tgTitleLv2", false), Player.Find("Title2").GetComponent<TextMesh>().text);
		player.Do("tap ProgressBack");
		player.Run(0.5f);
		Assert.Null(Object.FindObjectOfType<TrainingGarageGameProgressUI>());
		player.Do("tap 512,384");
		player.Run(1f);
		Assert.Null(Object.FindObjectOfType<LevelUpUI>());
	}

	[Fact]
	public void HigherLevelsDrawThreeTroublesAndACarsMissingPartsAreNeverDrawn()
	{
		Player player = StartTests.Start("garage");
		// rFixes is raised before the car pick, because the troubles are drawn when the car comes
		// in; this gives the level-3 draw.
		TrainingGarageRegistry.rFixes = 8;
		player.Do("tap 512,384");
		player.Run(1f);
		// Index 2 is the third car, the one "PickCar3" picks; its tyre is turned off before the
		// pick.
		TrainingGarageRegistry.carPrefabs[2].enableTyre = false;
		player.Do("tap PickCar3");
		player.Run(5f);
		// Level 3: one of repaint or chassis, the engine and, with the tyre left out, nothing else.
		Assert.Equal(2, TrainingGarageRegistry.troubles.Count);
		Assert.DoesNotContain(Game.TyreRepair, TrainingGarageRegistry.troubles);
		Assert.Contains(Game.EngineRepair, TrainingGarageRegistry.troubles);

		// The exit asks first: cancel stays, confirm quits.
		player.Do("tap ExitButton");
		// The popup's relative path finds its Cancel button; cancelling leaves Engine.quit false.
		Assert.True(player.Do("tap ExitPopUp(Clone)/CancelButton"));
		Assert.False(Engine.quit);
		player.Do("key escape");
		// The escape key also opens the popup, as the successful tap under Main Camera shows;
		// confirming then quits.
		Assert.True(player.Do("tap Main Camera/ExitPopUp(Clone)/ConfirmButton"));
		Assert.True(Engine.quit);
	}
}
