/*
 * Plays signing in with the "story" app, mostly started as a family logged in to the master app
 * with a token and the example users file. Family waits until the avatar pictures are downloaded,
 * and Users writes a changed copy of the users file for error cases. Tap taps an avatar at its
 * screen position, because avatars have no name a tap could use. Alert reads the poke popup's
 * text, or null when the popup is hidden.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Signing in through the master app and the email form, against the sign-in stand-in on the README's example users:
/// Anna (parent, PIN 1234), Leo, and Mia (outside her allowed hours).
/// </summary>
public class SignInTests
{
	/// <summary>
	/// Resolved from this source file's folder, so it works from any working directory.
	/// </summary>
	static readonly string users = Path.Combine(Folder(), "..", "stubs", "SignInServer", "example-users.json");

	static string Folder([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }

	/// <summary>Starts a family signed in to the master app, waiting until its avatars' pictures have come.</summary>
	static Player Family()
	{
		Player player = StartTests.Start("story", "--master", "logged", "--token", "family-token", "--users", users);
		// Waits until nine avatar files exist, at most 40 rounds of 50 ms real time and 0.1 s
		// player time. The real sleep lets downloads that run on wall-clock time finish.
		for (int i = 0; i < 40 && Directory.GetFiles(Registry.avatarPath).Length < 9; i++)
		{
			Thread.Sleep(50);
			player.Run(0.1f);
		}
		return player;
	}

	/// <summary>A copy of the example users file with one text replaced.</summary>
	static string Users(string text, string by)
	{
		string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		// Replace changes every match in the copy; the original file is left unchanged.
		File.WriteAllText(file, File.ReadAllText(users).Replace(text, by));
		return file;
	}

	static UserAvatar Avatar(string name)
	{
		// The avatar tagged CloneToKill is the copy kept across scenes, so it is skipped; Single
		// fails if two avatars still share a name.
		return UnityEngine.Object.FindObjectsOfType<UserAvatar>().Single(a => a.userName == name && a.tag != "CloneToKill");
	}

	/// <summary>Taps an avatar where it is shown (they have no names of their own).</summary>
	static void Tap(Player player, string name)
	{
		Vector3 p = UIMKInteraction.instance.uiCamera.WorldToScreenPoint(Avatar(name).transform.position);
		// InvariantCulture keeps '.' as the decimal point in the coordinates, e.g. "tap
		// 512.5,384", whatever the machine's locale.
		Assert.True(player.Do(string.Format(CultureInfo.InvariantCulture, "tap {0},{1}", p.x, p.y)));
	}

	static void Type(Player player, string field, string text)
	{
		player.Do("tap " + field);
		player.Do("type " + text);
	}

	static string Alert { get { InstallLoginPopup popup = UIMKInteraction.instance.pokePopup; return popup.gameObject.activeSelf ? popup.messageLabel.text : null; } }

	[Fact]
	public void AFamilyStartListsTheAvatarsWithTheirPicturesAndTheSleepingChildGreyed()
	{
		Player player = Family();
		// The panel lists the three users in this order.
		Assert.Equal(new[] { "Anna", "Leo", "Mia" }, UIMKInteraction.instance.avatarPanel.avatarsGrid.GetComponentsInChildren<UserAvatar>().Select(a => a.userName));
		Assert.True(File.Exists(Path.Combine(Registry.avatarPath, "c2-closedEyes.png")));
		// The child outside her allowed hours is shown at half alpha with closed eyes. Tapping her
		// asks for no scene, while tapping the other child opens the dashboard as c1.
		Assert.Equal(0.5f, Avatar("Mia").imageUIT.alpha);
		Assert.Equal(1f, Avatar("Mia").imageClosedEyeUIT.alpha);
		Tap(player, "Mia");
		Assert.Empty(Engine.scenesAsked);
		Tap(player, "Leo");
		player.Run(3f);
		Assert.Equal(new[] { "ContainerDashboard" }, Engine.scenesAsked);
		Assert.Equal("c1", Registry.avatarID);
		Assert.Equal("anna-example-com_childc1", Registry.avatarName);
	}

	[Fact]
	public void AChildsFlagsMayComeAsTextAndAFailedPictureDownloadKeepsTheSavedPicture()
	{
		string data = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		byte[] saved = new Texture2D(8, 8).EncodeToPNG();
		Directory.CreateDirectory(Path.Combine(data, "story", "Avatars"));
		File.WriteAllBytes(Path.Combine(data, "story", "Avatars", "c1.png"), saved);
		StartTests.Start("story", "--data", data, "--master", "logged", "--token", "family-token", "--users",
			Users("\"image\": \"/avatars/c1.png\"", "\"image\": \"/avatars/c1.gif\", \"avatar_locked\": \"true\", \"use_generics_settings\": \"false\""));
		Assert.Equal(8, Avatar("Leo").imageUIT.mainTexture.width);
		Assert.Equal(saved, File.ReadAllBytes(Path.Combine(Registry.avatarPath, "c1.png")));
	}

	[Fact]
	public void AParentMustTypeHerPin()
	{
		Player player = Family();
		Tap(player, "Anna");
		// A wrong PIN keeps Confirm disabled; closing the popup and tapping the avatar again
		// brings a fresh PIN entry.
		Type(player, "PinInput", "1111");
		Assert.False(Player.Find("ConfirmButton").GetComponent<UIButton>().isEnabled);
		player.Do("tap CloseButton");
		player.Run(1f);
		Tap(player, "Anna");
		Type(player, "PinInput", "1234");
		player.Do("tap ConfirmButton");
		player.Run(3f);
		Assert.Equal(new[] { "ContainerDashboard" }, Engine.scenesAsked);
		Assert.Equal("p1", Registry.avatarID);
	}

	/// <summary>The three numbers the parental gate asks for, in words: the end of its text.</summary>
	static string[] Asked() { return Player.Find("Subtitle").GetComponent<UILabel>().text.Split(' ').TakeLast(3).ToArray(); }

	[Fact]
	public void TheParentalGateAsksForTheNumbersInWordsBeforeOpeningTheMasterApp()
	{
		Player player = Family();
		player.Do("tap MasterAppLinkButton");
		// words[d] is the localized word for digit d, taken from the PARENTAL_GATE_NUMBER_ keys.
		string[] words = Enumerable.Range(0, 10).Select(d => Localization.Get("PARENTAL_GATE_NUMBER_" + "ZERO ONE TWO THREE FOUR FIVE SIX SEVEN EIGHT NINE".Split(' ')[d])).ToArray();
		// Each digit is shifted by one, e.g. THREE → 4 and NINE → 0, so the answer is wrong and
		// Confirm stays disabled.
		Type(player, "PinInput", string.Concat(Asked().Select(w => (Array.IndexOf(words, w) + 1) % 10)));
		Assert.False(Player.Find("ConfirmButton").GetComponent<UIButton>().isEnabled);
		player.Do("tap CloseButton");
		player.Run(1f);
		Assert.Null(Player.Find("ParentalGate(Clone)"));
		player.Do("tap MasterAppLinkButton");
		// The exact digits open the master app once.
		Type(player, "PinInput", string.Concat(Asked().Select(w => Array.IndexOf(words, w))));
		player.Do("tap ConfirmButton");
		Assert.Equal(1, MasterApp.opened);
	}

	[Fact]
	public void TheMasterAppsAvatarIsChosenWithoutItsPinAndItsFrameStillOpensThePanel()
	{
		// "--avatar p1" chooses the master app's avatar without asking its PIN.
		Player player = StartTests.Start("story", "--master", "logged", "--token", "family-token", "--users", users, "--avatar", "p1");
		player.Run(2f);
		Assert.Equal(new[] { "ContainerDashboard" }, Engine.scenesAsked);
		Assert.Equal("p1", Registry.avatarID);
		// Tapping the avatar frame reopens the panel, and a tapped child then asks for
		// confirmation.
		player.Do("tap Avatar(Clone)(Clone)");
		player.Run(2f);
		Tap(player, "Leo");
		Assert.NotNull(Player.Find("ConfirmPopup(Clone)"));
	}

	[Fact]
	public void TappingTheChosenAvatarSwitchesProfileAfterConfirming()
	{
		Player player = Family();
		Tap(player, "Leo");
		player.Run(3f);
		player.Do("tap Avatar(Clone)(Clone)");
		player.Run(2f);
		Tap(player, "Anna");
		Type(player, "PinInput", "1234");
		player.Do("tap ConfirmButton");
		player.Run(3f);
		Assert.Equal("p1", Registry.avatarID);
		player.Do("tap Avatar(Clone)(Clone)");
		player.Run(2f);
		Tap(player, "Leo");
		// The confirm popup sits under the tapped avatar, whose avatarID is c1.
		Assert.Equal("c1", Player.Find("ConfirmPopup(Clone)").GetComponentInParent<UserAvatar>().avatarID);
		player.Do("tap ConfirmPopup(Clone)/ConfirmButton");
		player.Run(3f);
		Assert.Equal("c1", Registry.avatarID);
	}

	[Fact]
	public void WhenTheChildrenFailToComeOnALaterLoadTheErrorShowsInsteadOfTheOldChildren()
	{
		Player player = Family();
		Tap(player, "Leo");
		player.Run(3f);
		player.Do("tap Avatar(Clone)(Clone)");
		player.Run(2f);
		// Renaming the "children" key leaves the reloaded response without its children list.
		SignInServer server = new SignInServer(Users("\"children\"", "\"others\""));
		try
		{
			PlayerPrefs.SetString("server_url", server.url);
			player.Do("tap Avatar(Clone)(Clone)");
			player.Run(2f);
			Assert.Equal(LocalizationService.GetString("GenericError"), Alert);
			// The error is shown, and the child from the earlier load is no longer in the grid.
			Assert.DoesNotContain(UIMKInteraction.instance.avatarPanel.avatarsGrid.GetComponentsInChildren<UserAvatar>(), a => a.userName == "Leo");
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void SignedOutOfTheMasterAppTheAvatarFrameOffersItsLoginAndCancelKeepsTheGuest()
	{
		// "installed" without a token starts as the guest, so the guest frame reports NotLogged.
		Player player = StartTests.Start("story", "--master", "installed", "--users", users);
		player.Do("tap Guest(Clone)(Clone)");
		Assert.Equal(LocalizationService.GetString("NotLogged"), Alert);
		// Ok on the alert opens the master app once.
		player.Do("tap OkButton");
		Assert.Equal(1, MasterApp.opened);
		player.Do("tap Guest(Clone)(Clone)");
		player.Do("tap PokePopup/CancelButton");
		Assert.Null(Alert);
		// Cancel closes the alert and keeps the guest, with mouse checks back on.
		Assert.True(Registry.checkMouse);
		Assert.Equal(Registry.GUEST_NAME, Registry.avatarName);
	}

	[Fact]
	public void OnResumeTheSessionIsCheckedAgain()
	{
		Player player = Family();
		Tap(player, "Leo");
		player.Run(3f);
		player.Do("pause");
		// Emptying the bridge token while paused makes the resume check fail: one renewal is tried
		// and NotLogged is shown.
		MasterApp.bridge.authToken = "";
		player.Do("resume");
		Assert.Equal(1, MasterApp.renewals);
		Assert.Equal(LocalizationService.GetString("NotLogged"), Alert);
	}

	[Fact]
	public void ThePauseOverlayStopsAGameAndResumesIt()
	{
		Player player = StartTests.Start("garage");
		player.Do("pause");
		// Pausing a game stops time and sets the garage's pause flag; the Resume button restores
		// both.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(TrainingGarageRegistry.gameIsPaused);
		player.Do("resume");
		player.Do("tap ResumeButton");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(TrainingGarageRegistry.gameIsPaused);
	}

	[Fact]
	public void TheEmailFormSignsInOnlyWithTheRightPassword()
	{
		Player player = Family();
		// Without ".com" the address leaves Login disabled; adding ".com" enables it.
		Type(player, "EmailInput", "anna@example");
		Type(player, "PasswordInput", "wrong");
		Assert.False(Player.Find("LoginButton").GetComponent<UIButton>().isEnabled);
		Type(player, "EmailInput", ".com");
		player.Do("tap LoginButton");
		player.Run(1f);
		// The wrong password gives the loginError465 alert and leaves the app logged out.
		Assert.Equal(LocalizationService.GetString("loginError465"), Alert);
		Assert.False(APIManager.logged);
		player.Do("tap OkButton");
		// Five backspaces remove "wrong" before "secret" is typed.
		Type(player, "PasswordInput", "\b\b\b\b\bsecret");
		player.Do("tap LoginButton");
		player.Run(1f);
		Assert.Null(Alert);
		Assert.True(APIManager.logged);
		// A good login saves the family token as session_token.
		Assert.Equal("family-token", PlayerPrefs.GetString("session_token"));
	}
}
