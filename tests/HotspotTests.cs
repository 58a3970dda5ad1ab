using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The hotspot game through the player: creating one in DorriBexHotspotEditor and playing it in DorriBexHotspotPlayer.
/// </summary>
public class HotspotTests
{
	/// <summary>The screen point of a world point under the 2D scenes' main camera (100 pixels a unit, from the centre).</summary>
	public static string At(Vector3 world) { return (512 + world.x * 100f) + "," + (384 + world.y * 100f); }

	/// <summary>Starts the brain app, opens the hotspot editor from the dashboard's new-game tile and lets its intro run.</summary>
	public static Player Editor(params string[] settings)
	{
		Player player = StartTests.Start("brain", settings);
		player.Run(1f);
		player.Do("tap " + Dashboard.instance.GetComponentsInChildren<GameTileInstance>().First(t => t.gameTile.eventToLaunch == "DorriBexEditor").name);
		player.Do("tap 2-Hotspot");
		player.Do("tap MBRadioPopup/ConfirmButton");
		player.Run(4f);
		return player;
	}

	/// <summary>Drops named pins at these points of the picture (relative to its centre).</summary>
	static void Pins(Player player, params string[] names)
	{
		for (int i = 0; i < names.Length; i++)
		{
			player.Do("tap " + At(new Vector3(i % 2 == 0 ? -1.5f : 1.5f, i < 2 ? 1.2f : -0.5f)));
			player.Do("type " + names[i]);
		}
	}

	[Fact]
	public void APictureAndFourNamedPinsAreSavedAsAGameThatPlayOpens()
	{
		Player player = Editor();
		Assert.Equal("DorriBexHotspotEditor", player.Scene);
		player.Do("tap park");
		Pins(player, "Tree", "Bench", "Ball", "Dog");
		player.Do("tap OptionsButton");
		player.Do("tap TitleInput");
		player.Do("type my park");
		player.Do("tap TitlePopUp(Clone)/ConfirmButton");
		string file = Directory.GetFiles(Registry.gamesXMLDir, "MBH_1*.xml").Single();
		string xml = File.ReadAllText(file);
		Assert.Contains("<label>My park</label>", xml);
		Assert.Contains("<image name=\"park\" />", xml);
		Assert.Contains("<hotspot name=\"Dog\" position=\"1.500,-0.855\" />", xml);
		player.Run(2f);
		player.Do("tap PlayButton");
		player.Run(3f);
		Assert.Equal(Path.GetFileName(file), Registry.currGameXMLPath);
		Assert.Equal("DorriBexHotspotPlayer", player.Scene);
		StartTests.Start("brain", "--data", player.settings.data);
		Assert.Equal("My park", Dashboard.instance.GetComponentsInChildren<GameTileInstance>().First(t => t.size != GameTileInstance.Size.empty).tileLabel.text);
	}

	[Fact]
	public void FewerThanFourPinsRefuseTheSave()
	{
		Player player = Editor();
		player.Do("tap park");
		Pins(player, "Tree", "Bench", "Ball");
		player.Do("tap OptionsButton");
		Assert.Equal("Place from 4 to 8 pins on the picture.", Player.Find("PinBoundsPopUp(Clone)/Message").GetComponent<TextMesh>().text);
		Assert.Null(Player.Find("TitlePopUp(Clone)"));
		Assert.Empty(Directory.GetFiles(Registry.gamesXMLDir, "MBH_1*.xml"));
	}

	[Fact]
	public void APinCanBeRenamedAndDeleted()
	{
		Player player = Editor();
		player.Do("tap park");
		Pins(player, "Tree");
		DorriBexHotspotPin pin = Object.FindObjectOfType<DorriBexHotspotPin>();
		player.Do("drag " + At(pin.transform.position) + " to " + At(new Vector3(0f, 0f)));
		Assert.Equal(new Vector2(0f, 0f), (Vector2)pin.transform.position);
		player.Do("tap Hotspot(Clone)/EditIcon");
		player.Do("type Oak");
		Assert.Equal("Oak", pin.textInput.text);
		player.Do("tap " + At(pin.transform.position));
		player.Do("tap Hotspot(Clone)/DeleteIcon");
		Assert.Null(Object.FindObjectOfType<DorriBexHotspotPin>());
	}

	/// <summary>Starts the default game "In the park" from its dashboard tile, or a saved copy of it.</summary>
	static Player Play(bool saved = false)
	{
		string data = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(data, "brain", "games_data"));
		string game = File.ReadAllText(Path.Combine(Engine.resourcesPath, "tile_xml_default", "MBH_0001_default.xml"));
		if (saved) File.WriteAllText(Path.Combine(data, "brain", "games_data", "MBH_1700000000000.xml"), game.Replace("_Default", "").Replace("In the park", "Saved park"));
		Player player = StartTests.Start("brain", "--data", data);
		player.Run(1f);
		player.Do("tap " + Dashboard.instance.GetComponentsInChildren<GameTileInstance>().First(t => t.gameTile.eventToLaunch == (saved ? "DorriBexHotspotPlayer" : "DorriBexHotspotPlayer_Default")).name);
		player.Run(3f);
		return player;
	}

	static ClickListener[] Spots() { return GameObject.FindGameObjectsWithTag("Spot").Select(s => s.GetComponent<ClickListener>()).ToArray(); }

	/// <summary>Taps every spot, then each one named on the card, after one wrong tap first.</summary>
	static void FindAll(Player player)
	{
		foreach (ClickListener spot in Spots()) player.Do("tap " + At(spot.transform.position));
		player.Run(4f);
		bool wrong = true;
		while (Spots().Length > 0)
		{
			string asked = Object.FindObjectsOfType<DorriBexHotspotCard>().Where(c => !c.isDummy).OrderByDescending(c => c.GetInstanceID()).First().label.text;
			ClickListener spot = Spots().First(s => (s.identity == asked) != wrong);
			wrong = false;
			player.Do("tap " + At(spot.transform.position));
			player.Run(0.5f);
		}
		player.Run(6f);
	}

	[Fact]
	public void EverySpotThenTheNamedOnesAreFoundAndAWrongTapCountsAsAnError()
	{
		Player player = Play();
		Assert.Equal("In the park", Player.Find("Title").GetComponent<TextMesh>().text);
		Assert.Equal(4, Spots().Length);
		FindAll(player);
		Assert.Equal("Well done! Mistakes: 1", Player.Find("EndScreen(Clone)/Summary").GetComponent<TextMesh>().text);
		player.Do("tap PlayButton");
		player.Run(3f);
		Assert.Equal(new[] { "DorriBexHotspotPlayer", "DorriBexHotspotPlayer" }, Engine.scenesAsked.Skip(1));
		Assert.Equal(4, Spots().Length);
	}

	[Fact]
	public void DeleteFromTheEndScreenRemovesTheGameAndNewOpensTheEditor()
	{
		Player player = Play(true);
		string file = DorriBexHotspotPlayerControls.lastLoadedPath;
		Assert.EndsWith("MBH_1700000000000.xml", file);
		FindAll(player);
		player.Do("tap DeleteButton");
		player.Run(3f);
		Assert.False(File.Exists(file));
		Assert.Equal("ContainerDashboard", player.Scene);
		player = Play();
		FindAll(player);
		player.Do("tap NewButton");
		player.Run(3f);
		Assert.Equal("DorriBexHotspotEditor", player.Scene);
	}
}
