using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The bucket game through the player, from the dashboard: make one in the editor, and sort the cards of one.
/// </summary>
public class BucketTests
{
	static void Do(Player player, params string[] lines)
	{
		foreach (string line in lines) Assert.True(player.Do(line), line);
	}

	/// <summary>Where an object is on the screen, as "x,y" (cards and pictures share names, so a person points at them).</summary>
	internal static string At(Component c)
	{
		return Point(Camera.main.WorldToScreenPoint(c.transform.position));
	}

	static string Point(Vector2 p)
	{
		return p.x.ToString("0.#", CultureInfo.InvariantCulture) + "," + p.y.ToString("0.#", CultureInfo.InvariantCulture);
	}

	/// <summary>A point of the card that no other card covers (the cards lie scattered, some over others), as "x,y"; null if none.</summary>
	static string Grab(Component card)
	{
		MethodInfo raycast = typeof(UICamera).GetMethod("Raycast", BindingFlags.NonPublic | BindingFlags.Static);
		Vector3 c = Camera.main.WorldToScreenPoint(card.transform.position);
		foreach (int r in new[] { 0, 30, 60 })
			foreach (Vector2 d in new[] { Vector2.zero, new Vector2(r, 0f), new Vector2(-r, 0f), new Vector2(0f, r), new Vector2(0f, -r), new Vector2(r, r), new Vector2(-r, r), new Vector2(r, -r), new Vector2(-r, -r) })
			{
				Vector2 p = new Vector2(c.x + d.x, c.y + d.y);
				if ((GameObject)raycast.Invoke(null, new object[] { p }) == card.gameObject) return Point(p);
			}
		return null;
	}

	/// <summary>Starts the brain app and taps the dashboard tile that launches that event.</summary>
	internal static Player Launch(string eventToLaunch, StringWriter output = null)
	{
		Player player = StartTests.Start(output ?? new StringWriter(), "brain");
		GameTileInstance tile = Object.FindObjectsOfType<GameTileInstance>().First(t => t.gameTile != null && t.gameTile.eventToLaunch == eventToLaunch);
		Do(player, "tap " + tile.name, "wait 3");
		return player;
	}

	static BucketPlayer Bucket(string name)
	{
		return BucketPlayerCtrl.instance.buckets.First(b => b.bucketName == name);
	}

	[Fact]
	public void EachCardDroppedIntoItsBucketWinsWithNoMistakes()
	{
		StringWriter output = new StringWriter();
		Player player = Launch("BucketPlayer_Default", output);
		Assert.Equal("BucketPlayer", player.Scene);
		Assert.Equal("Colours", BucketPlayerCtrl.instance.bucketTitleLabel.text);
		Do(player, "list");
		Assert.Contains("Picture [apple]", output.ToString());
		Assert.Contains("Checked [#FF0000]", output.ToString());
		// Each time a card that shows (the one on top of a pile first) goes into its bucket: red fruit, yellow things.
		for (int n = 0; n < 4; n++)
		{
			BucketCard card = Object.FindObjectsOfType<BucketCard>().First(c => c.CompareTag("Character") && Grab(c) != null);
			string bucket = card.picTexture.name == "apple" || card.picTexture.name == "strawberry" ? "Red" : "Yellow";
			Do(player, "drag " + Grab(card) + " to " + At(Bucket(bucket).bucketToggle), "wait 1");
		}
		Assert.Equal(2, Bucket("Red").bucketAddedCards.Count);
		Do(player, "wait 4");
		Assert.DoesNotContain("error", output.ToString());
		Assert.True(BucketPlayerCtrl.instance.victory);
		Assert.Equal(LocalizationService.GetString("MBBNoError"), BucketPlayerCtrl.instance.attempsLabel.text);
		Assert.True(Player.Find("EndScreen").activeSelf);
		Do(player, "tap HomeButton", "wait 1");
		Assert.Equal("ContainerDashboard", player.Scene);
	}

	[Fact]
	public void ACardDroppedIntoTheWrongBucketIsCountedAndGoesBack()
	{
		Player player = Launch("BucketPlayer_Default");
		BucketCard card = Object.FindObjectsOfType<BucketCard>().First(c => Grab(c) != null);
		BucketCard other = Object.FindObjectsOfType<BucketCard>().First(c => c != card && Grab(c) != null);
		BucketPlayer right = BucketPlayerCtrl.instance.buckets.Single(b => b.bucketContents.Contains(card.picTexture));
		BucketPlayer wrong = BucketPlayerCtrl.instance.buckets.Single(b => b != right);
		// With a bucket selected, a card dropped on another card stays where it lies, neither counted nor put into a bucket.
		Do(player, "tap " + At(right.bucketToggle), "drag " + Grab(card) + " to " + Grab(other), "wait 2");
		Assert.Equal(0, BucketRegistry.wrongAttemps);
		Assert.Empty(right.bucketAddedCards);
		Vector3 from = card.transform.position;
		Do(player, "drag " + Grab(card) + " to " + At(wrong.bucketToggle), "wait 2");
		Assert.Equal(1, BucketRegistry.wrongAttemps);
		Assert.Equal(from, card.transform.position);
		Assert.Empty(wrong.bucketAddedCards);
		Do(player, "drag " + Grab(card) + " to " + At(right.bucketToggle), "wait 1");
		Assert.Equal(new[] { card }, right.bucketAddedCards);
		Assert.Equal(1, BucketRegistry.wrongAttemps);
	}

	[Fact]
	public void TwoFilledBucketsAreSavedWithTheirPicturesAndPlayed()
	{
		// On a device whose numbers take a decimal comma, the colours are still written and read with a dot.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { SaveAndPlayTwoBuckets(); }
		finally { CultureInfo.CurrentCulture = culture; }
	}

	static void SaveAndPlayTwoBuckets()
	{
		Player player = StartTests.Start("brain");
		Do(player, "tap 000000_0BIG-Tile", "tap 1-Bucket", "tap MBRadioPopup/ConfirmButton", "wait 1");
		Assert.Equal("BucketEditor", player.Scene);
		Do(player, "tap Bucket0/AddButton", "type Pets", "tap ColorRed", "tap BucketPopup/BucketButtons/ConfirmButton", "wait 1");
		Do(player, "tap Images-Animals/Grid/cat", "wait 1", "tap Bucket1/AddButton", "type Pets", "tap ColorOrange", "tap BucketPopup/BucketButtons/ConfirmButton");
		Assert.Equal(1f, MBBPopupMgr.instance.bucketNameWarning.alpha);
		Do(player, "tap BucketNameInput", "type \b\b\b\bSea", "tap BucketPopup/BucketButtons/ConfirmButton", "wait 1");
		Do(player, "drag Images-Animals/Grid/dog to Images-Animals/Grid/fish", "wait 1",
			"drag Images-Animals/Grid/fish to Bucket1/TheBucket/Toggle", "wait 1", "tap DoneButton");
		Assert.True(Player.Find("SavePopup").activeSelf);
		Do(player, "tap SaveButton", "type My pets", "tap SaveTitleButton", "wait 1");
		string xml = File.ReadAllText(Assert.Single(Directory.GetFiles(Registry.gamesXMLDir, "MBB_0000*.xml"), f => !f.Contains("default")));
		Assert.Contains("<label>My pets</label>", xml);
		Assert.Contains("<name>Pets</name>\n\t\t\t<color>1#0#0</color>\n\t\t\t<contents>\n\t\t\t\t<image type='animals'>cat</image>", xml);
		Assert.Contains("<name>Sea</name>\n\t\t\t<color>1#0.5#0</color>\n\t\t\t<contents>\n\t\t\t\t<image type='animals'>fish</image>", xml);
		Assert.DoesNotContain("dog", xml);
		Do(player, "tap PlayButton", "wait 3");
		Assert.Equal("BucketPlayer", player.Scene);
		Assert.Equal(new[] { "Pets", "Sea" }, BucketPlayerCtrl.instance.buckets.Select(b => b.bucketName));
		Assert.Equal("fish", BucketPlayerCtrl.instance.buckets[1].bucketContents.Single().name);
		Assert.Equal(new Color(1f, 0.5f, 0f), BucketPlayerCtrl.instance.buckets[1].bucketChecked.color);
	}
}
