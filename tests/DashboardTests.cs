/*
 * Drives the dashboard of the story and brain apps through a Player. Start seeds a fresh temporary
 * data folder with saved story XML files and one cover, launches the app on it and runs it for one
 * second before returning. Tiles reads the non-empty tiles in their shown order, and Tile picks
 * one by the event it launches. The tests then tap or hold tiles by name and check labels, files
 * on disk, the scenes asked for and registry state. Starting again with --data on the same folder
 * checks what lasts across a restart.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The dashboard of the story and brain apps through the player: tiles, launching, the new-game chooser, deleting, language.
/// </summary>
public class DashboardTests
{
	/// <summary>Starts the app on a data folder that already holds the given saved stories (by timestamp), the later one with a cover.</summary>
	static Player Start(string app, params int[] savedStories)
	{
		// A random folder under the temp path gives each test its own empty data, so one test's
		// saved files do not turn up as another's tiles.
		string data = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		string games = Path.Combine(data, app, "games_data"), covers = Path.Combine(data, app, "tile_textures");
		Directory.CreateDirectory(games);
		Directory.CreateDirectory(covers);
		// Each file name and label carries the timestamp. For example, 1700000100 gives
		// SC_00001700000100.xml labelled Story 1700000100, with image_url SC_cover_1700000100.png.
		foreach (int time in savedStories)
			File.WriteAllText(Path.Combine(games, "SC_0000" + time + ".xml"), "<tile><tile_data><game>StoryCreator</game><type>Content</type><label>Story " + time
				+ "</label><image_url>SC_cover_" + time + ".png</image_url><timestamp>" + time + "</timestamp><startscounter>1</startscounter>"
				+ "<event>StoryCreatorContent</event></tile_data><game_data><story title='Story'><page number='0'><stickerslist/></page></story></game_data></tile>");
		// Only the latest timestamp gets a cover file, an 8 by 6 texture. This lets a test tell a
		// tile showing its cover from one without.
		if (savedStories.Length > 0)
			File.WriteAllBytes(Path.Combine(covers, "SC_cover_" + savedStories.Max() + ".png"), new Texture2D(8, 6).EncodeToPNG());
		Player player = StartTests.Start(app, "--data", data);
		player.Run(1f);
		return player;
	}

	/// <summary>The shown tiles, in the dashboard's order.</summary>
	static GameTileInstance[] Tiles()
	{
		return Dashboard.instance.GetComponentsInChildren<GameTileInstance>().Where(t => t.size != GameTileInstance.Size.empty).ToArray();
	}

	static GameTileInstance Tile(string eventToLaunch)
	{
		return Tiles().First(t => t.gameTile.eventToLaunch == eventToLaunch);
	}

	[Fact]
	public void SavedGamesShowNewestFirstBeforeTheDefaultsWithTheirCovers()
	{
		Player player = Start("story", 1700000000, 1700000100);
		GameTileInstance[] tiles = Tiles();
		string[] labels = { "Story 1700000100", "Story 1700000000", "New story", "The Joke" };
		Assert.Equal(labels, tiles.Select(t => t.tileLabel.text));
		// Width 8 shows the newest tile uses the cover written by Start; the older tile has no
		// cover file and shows the sceditor image.
		Assert.Equal(8, tiles[0].textureComp.mainTexture.width);
		Assert.Equal("sceditor", tiles[1].gameTile.imageName);
		Assert.True(File.Exists(Path.Combine(Registry.gamesXMLDir, "SC_0001_default.xml")));
		// A file without tile data, or one cut short, hides no other tile.
		File.WriteAllText(Path.Combine(Registry.gamesXMLDir, "SC_list.xml"), "<tile><game_data/></tile>");
		File.WriteAllText(Path.Combine(Registry.gamesXMLDir, "SC_00001700000200.xml"), "<tile><tile_data><label>Story");
		StartTests.Start("story", "--data", player.settings.data);
		Assert.Equal(labels, Tiles().Select(t => t.tileLabel.text));
	}

	[Theory]
	[InlineData("story", "RadioPopup", "1-NewGuidedStory", "StoryEditor")]
	[InlineData("brain", "MBRadioPopup", "2-Hotspot", "DorriBexHotspotEditor")]
	public void TheEditorTileOpensTheChooserWhoseChoiceLoadsItsEditor(string app, string chooser, string choice, string scene)
	{
		Player player = Start(app);
		// With no saved stories, the first tile is the editor tile that opens the chooser.
		player.Do("tap " + Tiles()[0].name);
		Assert.True(Player.Find(chooser).activeSelf);
		player.Do("tap " + choice);
		player.Do("tap " + chooser + "/ConfirmButton");
		player.Run(0.5f);
		Assert.Equal(scene, Engine.scenesAsked.Last());
		// For the story app, the choice also turns the guided wizard on and player mode off.
		Assert.True(app != "story" || SCRegistry.guidedWizard && !SCRegistry.playerMode);
	}

	[Theory]
	[InlineData("story", "StoryCreatorContent_Default", "StoryEditor", true)]
	[InlineData("brain", "BucketPlayer_Default", "BucketPlayer", true)]
	[InlineData("brain", "DorriBexHotspotPlayer_Default", "DorriBexHotspotPlayer", false)]
	public void AContentTileLoadsItsPlayerWithItsFile(string app, string eventToLaunch, string scene, bool fullPath)
	{
		Player player = Start(app);
		GameTileInstance tile = Tile(eventToLaunch);
		player.Do("tap " + tile.name);
		// As fullPath says, the story and bucket players get the tile's full path, while the
		// hotspot player gets only its file name.
		Assert.Equal(fullPath ? tile.xmlPath : Path.GetFileName(tile.xmlPath), Registry.currGameXMLPath);
		player.Run(0.5f);
		Assert.Equal(scene, player.Scene);
	}

	[Fact]
	public void ALongPressStartsDeleteModeAndConfirmDeletesTheChosenTile()
	{
		Player player = Start("story", 1700000000, 1700000100);
		GameTileInstance newest = Tiles()[0];
		string deleted = newest.xmlPath;
		player.Do("hold " + newest.name);
		Assert.True(Dashboard.instance._deleteMode);
		Assert.Equal("1 game selected to remove", Dashboard.instance.tileSelectedLabel.text);
		player.Do("tap SelectionBanner/ConfirmButton");
		player.Run(0.5f);
		Assert.False(File.Exists(deleted));
		Assert.Equal(new[] { "Story 1700000000", "New story", "The Joke" }, Tiles().Select(t => t.tileLabel.text));
	}

	[Fact]
	public void TheLanguageListSwitchesTheStringsShownFromThenOnAndAfterARestart()
	{
		Player player = Start("story", 1700000000);
		player.Do("tap LanguageSelection");
		player.Do("tap Italian");
		Assert.Equal("Italian", Localization.language);
		player.Do("hold " + Tiles()[0].name);
		Assert.Equal("1 gioco da eliminare", Dashboard.instance.tileSelectedLabel.text);
		// After the restart, Tiles()[1] is the New story default, because the one saved story
		// comes first.
		StartTests.Start("story", "--data", player.settings.data);
		Assert.Equal("Nuova storia", Tiles()[1].tileLabel.text);
	}

	[Fact]
	public void CancelLeavesTheFilesAndEndsDeleteMode()
	{
		Player player = Start("story", 1700000000, 1700000100);
		player.Do("hold " + Tiles()[0].name);
		// Once delete mode is on, a tap on another tile adds it to the selection, which brings the
		// count to 2.
		player.Do("tap " + Tiles()[1].name);
		Assert.Equal("2 games selected to remove", Dashboard.instance.tileSelectedLabel.text);
		player.Do("tap SelectionBanner/CancelButton");
		Assert.False(Dashboard.instance._deleteMode);
		Assert.Equal(0, Dashboard.instance.GetComponentsInChildren<UIToggle>().Count(t => t.value));
		// Both saved files still match SC_00001700*, so nothing was deleted.
		Assert.Equal(2, Directory.GetFiles(Registry.gamesXMLDir, "SC_00001700*").Length);
	}

	[Fact]
	public void ALongPressOnADefaultTileLaunchesItInsteadOfDeleting()
	{
		Player player = Start("brain");
		// The path is read before the hold, so the file can be checked for after the launch.
		string file = Tile("SequencePlayer_Default").xmlPath;
		player.Do("hold " + Tile("SequencePlayer_Default").name);
		player.Run(0.5f);
		Assert.Equal("SequencePlayer", player.Scene);
		Assert.True(File.Exists(file));
	}

	[Fact]
	public void TheChooserConfirmsNothingUntilAChoiceIsMade()
	{
		Player player = Start("brain");
		player.Do("tap " + Tiles()[0].name);
		player.Do("tap MBRadioPopup/ConfirmButton");
		// The first confirm, with nothing chosen, does nothing. The second tap on 1-Bucket takes
		// the choice back, so the second confirm loads nothing either and the chooser stays open.
		player.Do("tap 1-Bucket");
		player.Do("tap 1-Bucket");
		player.Do("tap MBRadioPopup/ConfirmButton");
		player.Run(0.5f);
		Assert.Equal(new[] { "ContainerDashboard" }, Engine.scenesAsked);
		Assert.True(Player.Find("MBRadioPopup").activeSelf);
	}
}
