using System.Globalization;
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
		// The title is typed while Dog's name is open again, on a device whose decimal mark is a comma, nine hours
		// ahead of UTC.
		player.Do("tap " + At(new Vector3(1.5f, -0.5f)));
		player.Do("tap Hotspot(Clone)/EditIcon");
		CultureInfo culture = CultureInfo.CurrentCulture;
		string zone = System.Environment.GetEnvironmentVariable("TZ");
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		System.Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
		System.TimeZoneInfo.ClearCachedData();
		string file;
		try
		{
			player.Do("tap OptionsButton");
			player.Do("tap TitleInput");
			player.Do("type my park");
			player.Do("tap TitlePopUp(Clone)/ConfirmButton");
			file = Directory.GetFiles(Registry.gamesXMLDir, "MBH_1*.xml").Single();
			string xml = File.ReadAllText(file);
			Assert.Contains("<label>My park</label>", xml);
			Assert.Contains("<image name=\"park\" />", xml);
			Assert.Contains("<hotspot name=\"Dog\" position=\"1.500,-0.855\" />", xml);
			Assert.InRange(long.Parse(xml.Split("<timestamp>")[1].Split('<')[0]) - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -60, 0);
			player.Run(2f);
			player.Do("tap PlayButton");
			player.Run(3f);
		}
		finally { CultureInfo.CurrentCulture = culture; System.Environment.SetEnvironmentVariable("TZ", zone); System.TimeZoneInfo.ClearCachedData(); }
		Assert.Equal(Path.GetFileName(file), Registry.currGameXMLPath);
		Assert.Equal("DorriBexHotspotPlayer", player.Scene);
		Assert.Contains(Spots(), s => s.identity == "Dog" && (Vector2)s.transform.position == new Vector2(1.5f, -0.5f));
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

	[Fact]
	public void ThePhotoStripSkipsAnUnreadablePhotoAndPagesOnPastItsEnd()
	{
		string roll = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName(), "brain", "CameraRoll");
		Directory.CreateDirectory(roll);
		for (int i = 10; i < 20; i++) File.WriteAllBytes(Path.Combine(roll, "PIC_MBH_17000000000" + i + ".jpg"), new Texture2D(312, 234).EncodeToJPG());
		// The newest photo cannot be read: a link to a file that is gone.
		File.CreateSymbolicLink(Path.Combine(roll, "PIC_MBH_1800000000000.jpg"), Path.Combine(roll, "gone.jpg"));
		Player player = Editor("--data", Path.GetDirectoryName(Path.GetDirectoryName(roll)));
		player.Do("tap CameraTool");
		Assert.NotNull(Player.Find("PhotoSlider/Sliding Part/PIC_MBH_1700000000019"));
		// Pulled past its end, the strip loads the older photos and springs back with the oldest on the screen.
		Vector3 at = Player.Find("PhotoSlider/Sliding Part/PIC_MBH_1700000000015").transform.position;
		player.Do("drag " + At(at) + " to " + At(at - new Vector3(8f, 0f)));
		player.Run(1f);
		Assert.InRange(Player.Find("PhotoSlider/Sliding Part/PIC_MBH_1700000000010").transform.position.x, -5f, 5f);
	}

	/// <summary>Starts the default game "In the park" from its dashboard tile, or a saved copy of it that also holds a
	/// nameless pin, as a save made before a pin's name was typed does.</summary>
	static Player Play(bool saved = false)
	{
		string data = Path.Combine(Path.GetTempPath(), "player-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(data, "brain", "games_data"));
		string game = File.ReadAllText(Path.Combine(Engine.resourcesPath, "tile_xml_default", "MBH_0001_default.xml"));
		if (saved) File.WriteAllText(Path.Combine(data, "brain", "games_data", "MBH_1700000000000.xml"), game.Replace("_Default", "").Replace("In the park", "Saved park").Replace("</game_data>", "\t<hotspot name=\"\" position=\"0.000,0.000\" />\n\t</game_data>"));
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
