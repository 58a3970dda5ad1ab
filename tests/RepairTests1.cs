using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TrainingGarage;
using UnityEngine;
using Xunit;

/// <summary>
/// The garage's tyre, repaint and chassis repairs through the player, opened as a trouble sign opens them: each
/// records its fix and shows the signs of the troubles left, or goes on to the exit.
/// </summary>
public class RepairTests1
{
	/// <summary>Starts the garage as a guest, sets the car and the troubles as the entrance does, and opens the repair.</summary>
	static Player Open(StringWriter output, string scene, params Game[] troubles)
	{
		Player player = StartTests.Start(output, "garage", "--master", "installed");
		// The slideshow, tapped, goes on to the car pick.
		player.Do("tap 512,384");
		player.Run(3f);
		Assert.Equal("TrainingGarageCarPick", player.Scene);
		TrainingGarageRegistry.carPrefabs = GarageCar.Build();
		TrainingGarageRegistry.activeCar = 0;
		TrainingGarageRegistry.troubles = new List<Game>(troubles);
		TrainingGarageRegistry.fixedTroubles = new List<Game>();
		Application.LoadLevel(scene);
		player.Run(6f);
		Assert.Equal(scene, player.Scene);
		return player;
	}

	static T Private<T>(object o, string field)
	{
		return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	/// <summary>Puts the pump on the leaking tyre and patches its leaks by dragging the patch onto them.</summary>
	static Tyre PumpAndPatch(Player player)
	{
		Tyre tyre = Object.FindObjectOfType<Tyre>();
		Assert.True(player.Do("drag AirGun to " + tyre.name));
		player.Run(0.5f);
		foreach (ParticleSystem leak in tyre.GetComponentsInChildren<ParticleSystem>().Where(l => l.collider2D.enabled))
			Assert.True(player.Do("drag PatchTool to " + tyre.name + "/" + leak.name));
		player.Run(0.5f);
		Assert.True(tyre.allPatchesApplied);
		return tyre;
	}

	[Fact]
	public void ATyrePumpedIntoRangeIsFixedAndTheSignsOfTheOtherTroublesShow()
	{
		StringWriter output = new StringWriter();
		Player player = Open(output, "TrainingGarageTyreRepair", Game.TyreRepair, Game.Repaint);
		Tyre tyre = PumpAndPatch(player);
		while (tyre.pressure < 0.9f) player.Run(0.1f);
		player.Do("tap BlowButton");
		player.Run(3f);
		// The air gun taken again after the win records nothing more.
		Assert.True(player.Do("drag AirGun to 100,100"));
		player.Run(2f);

		Assert.Equal(new[] { Game.TyreRepair }, TrainingGarageRegistry.fixedTroubles);
		Assert.Equal(new[] { Game.Repaint }, TrainingGarageRegistry.troubles);
		Assert.True(player.Do("tap RepaintSign"));
		player.Run(4f);
		Assert.Equal("TrainingGarageRepaint", player.Scene);
		Assert.DoesNotContain("error", output.ToString());
	}

	[Fact]
	public void AnOverPumpedTyreBurstsAndLeaksAgain()
	{
		Player player = Open(new StringWriter(), "TrainingGarageTyreRepair", Game.TyreRepair);
		Tyre tyre = PumpAndPatch(player);
		float start = Private<float>(tyre, "initPressure");
		while (tyre.pressure > start) player.Run(0.5f);

		Assert.False(tyre.allPatchesApplied);
		Assert.Empty(TrainingGarageRegistry.fixedTroubles);
		// Stopped too low, the tyre is not fixed either.
		player.Do("tap BlowButton");
		player.Run(2f);
		Assert.Empty(TrainingGarageRegistry.fixedTroubles);
	}

	[Fact]
	public void ATyreWithOneLeakAndNoDeflatedPictureIsPiercedOnceAndKeepsItsPicture()
	{
		Player player = Open(new StringWriter(), "TrainingGarageTyreRepair", Game.TyreRepair);
		// From the second tyre repair on, both tyres leak; here each has one leak and no deflated picture.
		TrainingGarageRegistry.tFixes = 1;
		foreach (Tyre t in TrainingGarageRegistry.carPrefabs[0].GetComponentsInChildren<Tyre>(true))
		{
			t.deflated = null;
			Object.DestroyImmediate(t.transform.Find("Leak1").gameObject);
			Object.DestroyImmediate(t.transform.Find("Leak2").gameObject);
		}
		UnityEngine.Random.seed = 1;
		Application.LoadLevel("TrainingGarageTyreRepair");
		player.Run(6f);
		Tyre tyre = PumpAndPatch(player);
		Assert.EndsWith("(pierced 1 times)", tyre.name);
		Assert.NotNull(((SpriteRenderer)tyre.tyreSprite.renderer).sprite);
	}

	/// <summary>Sprays across the front stencil, which the first repaint puts on its outline, in the given colour.</summary>
	static string Spray(Player player, TrainingGarageRepaintUIManager manager, int colour, float from = -40f, float to = 50f)
	{
		player.Do("tap Color " + colour);
		Vector2 c = Camera.main.WorldToScreenPoint(manager.stencils[1].transform.position);
		player.Do("drag " + (c.x + from) + "," + c.y + " to " + (c.x + to) + "," + c.y);
		return manager.percent.text;
	}

	[Fact]
	public void ARepaintInTheTargetColourIsFixedAndGoesOnToTheExit()
	{
		StringWriter output = new StringWriter();
		Player player = Open(output, "TrainingGarageRepaint", Game.Repaint);
		TrainingGarageRepaintUIManager manager = Object.FindObjectOfType<TrainingGarageRepaintUIManager>();
		int[] target = Private<int[]>(manager, "targetColors");
		player.Do("tap Palette");
		player.Run(3f);

		Assert.Equal("100 %", Spray(player, manager, target[1]));
		player.Run(12f);
		Assert.Equal(new[] { Game.Repaint }, TrainingGarageRegistry.fixedTroubles);
		Assert.Empty(TrainingGarageRegistry.troubles);
		Assert.NotNull(TrainingGarageCar.frontStencil);
		Assert.Contains("TrainingGarageExit", Engine.scenesAsked);
		// The next visit: the car pick sets the sound back, and the next car comes without this paint.
		for (int i = 0; i < 20 && player.Scene != "TrainingGarageCarPick"; i++)
		{
			player.Do("tap 512,384");
			player.Run(1f);
		}
		Assert.Equal(1f, AudioListener.volume);
		player.Do("tap PickCar2");
		player.Run(5f);
		Assert.Null(Object.FindObjectOfType<TrainingGarageCar>().frontStencilRenderer.sprite);
		Assert.DoesNotContain("error", output.ToString());
	}

	[Fact]
	public void ARepaintInAnotherColourOrLeftPartlyBareIsNotTaken()
	{
		Player player = Open(new StringWriter(), "TrainingGarageRepaint", Game.Repaint);
		TrainingGarageRepaintUIManager manager = Object.FindObjectOfType<TrainingGarageRepaintUIManager>();
		int[] target = Private<int[]>(manager, "targetColors");
		player.Do("tap Palette");
		player.Run(3f);

		Assert.Equal("0 %", Spray(player, manager, (target[1] + 1) % 7));
		string part = Spray(player, manager, target[1], -40f, 0f);
		Assert.NotEqual("0 %", part);
		Assert.NotEqual("100 %", part);
		player.Run(4f);
		Assert.Empty(TrainingGarageRegistry.fixedTroubles);
		Assert.Null(TrainingGarageCar.frontStencil);
	}

	[Fact]
	public void SpongedDirtIsFixedAndTheCarLeavesForTheExit()
	{
		StringWriter output = new StringWriter();
		Player player = Open(output, "TrainingGarageChassisRepair", Game.ChassisRepair);
		for (int n = 0; n < 2; n++)
		{
			TrainingGarageDirtOrScratch dirt = Object.FindObjectsOfType<TrainingGarageDirtOrScratch>().First(d => d.fill > 0f);
			Assert.True(player.Do("drag Sponge to " + dirt.transform.parent.name + "/" + dirt.name));
			// The sponge sits on a spot; scrubbing it takes about a second of moving finger.
			TrainingGarageDirtOrScratch held = Player.Find("Sponge").GetComponentInParent<TrainingGarageDirtOrScratch>();
			Assert.NotNull(held);
			Vector2 c = Camera.main.WorldToScreenPoint(held.transform.position);
			for (int k = 0; k < 4 && held.fill > 0f; k++) player.Do("drag " + c.x + "," + c.y + " to " + (c.x + 30) + "," + (c.y + 10));
			Assert.True(held.fill <= 0f);
			player.Run(1f);
		}
		player.Run(12f);
		Assert.Equal(new[] { Game.ChassisRepair }, TrainingGarageRegistry.fixedTroubles);
		Assert.Contains("TrainingGarageExit", Engine.scenesAsked);
		Assert.DoesNotContain("error", output.ToString());
	}
}
