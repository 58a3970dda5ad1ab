/*
 * Starts the player on a new data folder, and checks the first screen each app reaches. Every
 * other test class starts through Start. Tests read static state such as Registry and
 * Engine.scenesAsked, so the assembly attribute runs them one at a time.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The app's start through the player, from the Login scene.
/// </summary>
public class StartTests
{
	/// <summary>Starts the player on a new data folder and runs a few seconds.</summary>
	public static Player Start(string app, params string[] settings)
	{
		// The log goes into a StringWriter nobody reads; the overload below takes the writer for
		// callers that check the log.
		return Start(new StringWriter(), app, settings);
	}

	public static Player Start(StringWriter output, string app, params string[] settings)
	{
		// A new random folder each time, so saved files and prefs from earlier tests are not seen.
		string data = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		// "--app" and "--data" come first, followed by the caller's settings.
		Player player = new Player(Settings.Parse(new[] { "--app", app, "--data", data }.Concat(settings).ToArray()), output);
		player.Run(3f);
		return player;
	}

	[Theory]
	[InlineData("story", "ContainerDashboard")]
	[InlineData("garage", "TrainingGarageSlideShow")]
	public void AGuestStartChoosesTheGuestAndGoesOnToTheMainScreen(string app, string mainScreen)
	{
		StringWriter output = new StringWriter();
		Start(output, app, "--master", "installed");
		// The start's log must not contain the word "error".
		Assert.DoesNotContain("error", output.ToString());
		Assert.Equal(mainScreen, Engine.scenesAsked.First());
		// The main screen is the first scene asked for, and it is asked for only once.
		Assert.Single(Engine.scenesAsked, mainScreen);
		Assert.Equal(Registry.GUEST_NAME, Registry.avatarName);
		Assert.Equal(ProfileMode.Guest, LoginManager.instance.profileMode);
		// Exactly one avatar copy is tagged CloneToKill.
		Assert.Single(GameObject.FindGameObjectsWithTag("CloneToKill"), go => go.GetComponent<UserAvatar>() != null);
		// The first scene's log viewer is kept across the scene load.
		Assert.Equal(mainScreen, Application.loadedLevelName);
		Assert.NotNull(Player.Find("Reporter").GetComponent<ReporterGUI>());
	}

	[Fact]
	public void TheMasterAppsMiniGameStartsOnItsEditorAndStaysThere()
	{
		Player player = Start("brain", "--minigame", "buckets");
		player.Run(3f);
		Assert.Equal(new[] { "BucketEditor" }, Engine.scenesAsked);
		Assert.Equal("BucketEditor", player.Scene);
	}

	[Fact]
	public void OfflineTheStartStopsAtTheNoConnectionAlert()
	{
		Start("brain", "--network", "none");
		// Offline, no scene is asked for, and the NoConnection alert stays shown.
		Assert.Empty(Engine.scenesAsked);
		Assert.Equal(LocalizationService.GetString("_NoConnection"), UIMKInteraction.instance.pokePopup.messageLabel.text);
		Assert.True(UIMKInteraction.instance.pokePopup.gameObject.activeSelf);
	}
}
