using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TrainingGarage;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The repairs reached through the zoom room: engine (tilt and drag), vehicle maintenance and light repair.
/// </summary>
public class RepairTests2
{
	/// <summary>Starts the garage, goes on to the car pick, and asks the zoom room for the repair as a tap on its sign
	/// does (the first car, the repair and a tyre repair left); the zoom room opens the repair scene.</summary>
	static Player Open(StringWriter output, Game game, string scene, params string[] settings)
	{
		Player player = StartTests.Start(output, "garage", settings);
		player.Do("tap 512,384");
		player.Run(1f);
		TrainingGarageRegistry.activeCar = 0;
		TrainingGarageRegistry.troubles = new List<Game> { game, Game.TyreRepair };
		TrainingGarageRegistry.fixedTroubles.Clear();
		TrainingGarageRegistry.zoomRoomTarget = game;
		Application.LoadLevel("TrainingGarageZoomRoom");
		player.Run(4f);
		Assert.Equal(scene, player.Scene);
		return player;
	}

	/// <summary>The fix is recorded and the zoom room is back, with the other trouble still to do.</summary>
	static void AssertFixedAndBack(Player player, StringWriter output, Game game)
	{
		Assert.Equal(Game.None, TrainingGarageRegistry.zoomRoomTarget);
		Assert.Equal(new[] { game }, TrainingGarageRegistry.fixedTroubles);
		Assert.Equal(new[] { Game.TyreRepair }, TrainingGarageRegistry.troubles);
		Assert.Equal("TrainingGarageZoomRoom", Engine.scenesAsked.Last());
		Assert.Equal("TrainingGarageZoomRoom", player.Scene);
		Assert.DoesNotContain("error", output.ToString());
	}

	static string F(float v) { return v.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture); }

	[Fact]
	public void TiltingThePartsIntoTheirSlotsRepairsTheEngine()
	{
		// A fixed draw of the parts: steering by the slot's direction can wedge a part on some boards.
		UnityEngine.Random.seed = 1;
		StringWriter output = new StringWriter();
		Player player = Open(output, Game.EngineRepair, "TrainingGarageEngineRepair");
		// First repair: two parts to place, four already in.
		Assert.Equal(2, Object.FindObjectsOfType<TrainingGarageEngineRepairShapeAccelerometer>().Count(s => !s.rigidbody2D.isKinematic));
		for (int i = 0; i < 200; i++)
		{
			TrainingGarageEngineRepairShapeAccelerometer part = Object.FindObjectsOfType<TrainingGarageEngineRepairShapeAccelerometer>().FirstOrDefault(s => !s.rigidbody2D.isKinematic);
			if (part == null)
				break;
			Transform slot = GameObject.FindGameObjectsWithTag(part.tag).First(g => g.GetComponent<TrainingGarageEngineRepairSlot>() != null).transform;
			Vector2 d = ((Vector2)(slot.position - part.transform.position)).normalized;
			player.Do("tilt " + F(d.x) + " " + F(d.y));
		}
		player.Do("tilt 0 0");
		player.Run(6f);
		AssertFixedAndBack(player, output, Game.EngineRepair);
	}

	[Fact]
	public void DraggingThePartsIntoTheirSlotsRepairsTheEngine()
	{
		StringWriter output = new StringWriter();
		Player player = Open(output, Game.EngineRepair, "TrainingGarageEngineRepair", "--engine", "drag");
		player.Run(1f);
		// The spotlight's mesh, rebuilt as it closes at the end, is not left behind.
		Mesh spot = Object.FindObjectOfType<SpotLightSimulator>().GetComponent<MeshFilter>().sharedMesh;
		TrainingGarageEngineRepairShape[] docked = Object.FindObjectsOfType<TrainingGarageEngineRepairShape>().Where(s => s.transform.parent.name.StartsWith("Dock")).ToArray();
		Assert.Equal(2, docked.Length);
		foreach (TrainingGarageEngineRepairShape part in docked)
		{
			// A placed part dropped on its slot again counts no more: the engine waits for the last part.
			Assert.Equal("TrainingGarageEngineRepair", Engine.scenesAsked.Last());
			for (int i = 0; i < 2; i++)
			{
				Assert.True(player.Do("drag " + part.name + " to " + part.name.Replace("Part", "Slot")));
				player.Run(1f);
			}
		}
		player.Run(6f);
		Assert.True(spot == null);
		AssertFixedAndBack(player, output, Game.EngineRepair);
	}

	[Fact]
	public void SeatingThePistonsAndFillingTheOilLetsTheKeyStartTheEngine()
	{
		StringWriter output = new StringWriter();
		Player player = Open(output, Game.VehicleManteinance, "TrainingGarageVehicleManteinance");
		// Too early: the key only makes the unfinished parts' lights blink.
		player.Do("tap Ignition Key");
		player.Run(1f);
		Assert.True(Player.Find("Oil Led KO").GetComponent<SpriteRenderer>().enabled);
		Assert.Empty(TrainingGarageRegistry.fixedTroubles);

		foreach (string piston in new[] { "L1", "L2", "R1", "R2" })
			player.Do("drag Piston " + piston + " to Cylinder " + piston + " Base");
		Assert.True(Player.Find("Left Pistons Led OK").GetComponent<SpriteRenderer>().enabled);
		Assert.True(Player.Find("Right Pistons Led OK").GetComponent<SpriteRenderer>().enabled);
		player.Do("drag Oil Bottle to Oil Tank 4");
		Assert.True(Player.Find("Oil Led OK").GetComponent<SpriteRenderer>().enabled);
		player.Do("tap Ignition Key");
		player.Run(5f);
		AssertFixedAndBack(player, output, Game.VehicleManteinance);
	}

	[Fact]
	public void APistonWhosePartnerComesTooLateGoesBackUpAndCostsOil()
	{
		Player player = Open(new StringWriter(), Game.VehicleManteinance, "TrainingGarageVehicleManteinance");
		player.Do("drag Oil Bottle to Oil Tank 4");
		Transform piston = Player.Find("Piston L1").transform;
		player.Do("drag Piston L1 to Cylinder L1 Base");
		Assert.Equal(0f, piston.localPosition.y);
		player.Run(2.5f);
		Assert.Equal(1f, piston.localPosition.y, 3);
		Assert.True(Player.Find("Oil Led KO").GetComponent<SpriteRenderer>().enabled);
		Assert.False(Player.Find("Oil Led OK").GetComponent<SpriteRenderer>().enabled);
		Assert.True(Player.Find("Left Pistons Led KO").GetComponent<SpriteRenderer>().enabled);
	}

	/// <summary>Turns of the tile (clockwise taps) that open it to both directions, from its current turn; -1 if none.</summary>
	static int TapsToOpen(WireTile tile, Vector2 a, Vector2 b)
	{
		int angle = Mathf.RoundToInt(tile.transform.eulerAngles.z / 90f) * 90;
		for (int taps = 0; taps < 4; taps++)
		{
			int turn = (((angle - 90 * taps) % 360) + 360) % 360;
			Vector2[] open = turn == 0 ? tile.o0 : turn == 90 ? tile.o90 : turn == 180 ? tile.o180 : tile.o270;
			if (open.Contains(a) && open.Contains(b))
				return taps;
		}
		return -1;
	}

	/// <summary>A way from the battery to the lamp over the board's tiles, as (tile, taps) for each tile between.</summary>
	static List<(WireTile, int)> Solve()
	{
		WireTile[] tiles = Object.FindObjectsOfType<WireTile>();
		WireTile battery = tiles.Single(t => t.type == TileType.Source);
		Func<int, int, WireTile> at = (r, c) => tiles.FirstOrDefault(t => t.row == r && t.column == c);
		List<(WireTile, int)> way = new List<(WireTile, int)>();
		HashSet<WireTile> seen = new HashSet<WireTile> { battery };
		Func<WireTile, Vector2, bool> walk = null;
		walk = (tile, from) =>
		{
			if (tile.type == TileType.Target)
				return tile.o0.Contains(from);
			foreach (Vector2 d in new[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 1) })
			{
				WireTile next = at(tile.row + (int)d.x, tile.column + (int)d.y);
				int taps = TapsToOpen(tile, from, d);
				if (next == null || d == from || taps < 0 || !seen.Add(next))
					continue;
				way.Add((tile, taps));
				if (walk(next, -d))
					return true;
				way.RemoveAt(way.Count - 1);
				seen.Remove(next);
			}
			return false;
		};
		Vector2 lead = battery.links[0];
		Assert.True(walk(at(battery.row + (int)lead.x, battery.column + (int)lead.y), -lead));
		return way;
	}

	[Fact]
	public void TurningTheWiresToJoinBatteryAndLampLightsItUp()
	{
		StringWriter output = new StringWriter();
		Player player = Open(output, Game.LightRepair, "TrainingGarageLightRepair");
		foreach ((WireTile tile, int taps) in Solve())
			for (int i = 0; i < taps; i++)
			{
				player.Do("tap " + ZoomRoomRepairScenes.CellName(tile.row, tile.column));
				player.Run(0.6f);
			}
		player.Do("tap Battery Switch");
		player.Run(1f);
		Assert.True(Player.Find("Lamp Light").GetComponent<SpriteRenderer>().enabled);
		player.Run(4f);
		AssertFixedAndBack(player, output, Game.LightRepair);
	}

	[Fact]
	public void AShortCircuitFlickersSparksAndResetsTheSwitch()
	{
		Player player = Open(new StringWriter(), Game.LightRepair, "TrainingGarageLightRepair");
		// The circuit is opened for sure: the tile beside the battery (or, if it joins every way, the one beside the
		// lamp) is turned until it no longer opens to it.
		WireTile[] tiles = Object.FindObjectsOfType<WireTile>();
		WireTile end = tiles.Single(t => t.type == TileType.Source);
		if (tiles.First(t => t.row == end.row + (int)end.links[0].x && t.column == end.column + (int)end.links[0].y).o0.Length == 4)
			end = tiles.Single(t => t.type == TileType.Target);
		Vector2 lead = end.links[0];
		WireTile next = tiles.First(t => t.row == end.row + (int)lead.x && t.column == end.column + (int)lead.y);
		Assert.True(next.o0.Length < 4);
		while (next.links.Contains(-lead))
		{
			player.Do("tap " + ZoomRoomRepairScenes.CellName(next.row, next.column));
			player.Run(0.6f);
		}
		// A swipe down from the switch throws it.
		Vector2 at = Camera.main.WorldToScreenPoint(Player.Find("Battery Switch").transform.position);
		player.Do("drag Battery Switch to " + F(at.x) + "," + F(at.y - 120f));
		Assert.Equal(Color.green, Player.Find("Switch Fill").GetComponent<SpriteRenderer>().color);
		player.Run(1.5f);
		Assert.Equal(Color.red, Player.Find("Switch Fill").GetComponent<SpriteRenderer>().color);
		Assert.False(Player.Find("Lamp Light").GetComponent<SpriteRenderer>().enabled);
		Assert.NotNull(Player.Find("Sparks(Clone)"));
		Assert.DoesNotContain(Object.FindObjectsOfType<WireTile>(), t => t.type != TileType.Source && t.isON);
		Assert.False(Player.Find("Blocking Screen").GetComponent<Collider2D>().enabled);
		Assert.Equal("TrainingGarageLightRepair", Engine.scenesAsked.Last());
		Assert.Equal(Game.LightRepair, TrainingGarageRegistry.zoomRoomTarget);
	}
}
