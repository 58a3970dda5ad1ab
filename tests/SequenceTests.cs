/*
 * Plays the sequence game, either launched directly by BucketTests.Launch or reached from the
 * dashboard of the "brain" app. Card finds a player card by its picture or number, and Placed
 * lists the cards sitting in the slots. The tests drag cards by name and check the manager's state
 * and the saved game file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The sequence game through the player, from the dashboard: make one in the editor, and put the cards of one in order.
/// </summary>
public class SequenceTests
{
	static void Do(Player player, params string[] lines)
	{
		// Each line is passed as the assert message, so a failure names the step that failed.
		foreach (string line in lines) Assert.True(player.Do(line), line);
	}

	/// <summary>The name of the player's card showing that picture or number.</summary>
	static string Card(string content)
	{
		// Slots and objects named with "0-" or "1-" are skipped. A card's content is either a
		// Texture2D, matched by its name, or a string; Single fails unless exactly one card
		// matches.
		return Object.FindObjectsOfType<PlayedPicture>().Single(c => !c.name.Contains("Slot") && !c.name.StartsWith("0-") && !c.name.StartsWith("1-")
			&& (c.cardContent is Texture2D t ? t.name : (string)c.cardContent) == content).name;
	}

	static Transform[] Placed(SequencePlayerMgr mgr)
	{
		// The slot objects themselves are also PlayedPicture, so they are filtered out of the
		// slots grid.
		return mgr.cardsSlotsGrid.GetComponentsInChildren<PlayedPicture>().Where(c => !c.name.Contains("Slot")).Select(c => c.transform).ToArray();
	}

	[Fact]
	public void AWrongOrderSendsTheCardsBackAndTheRightOneWins()
	{
		Player player = BucketTests.Launch("SequencePlayer_Default");
		Assert.Equal("SequencePlayer", player.Scene);
		SequencePlayerMgr mgr = Object.FindObjectOfType<SequencePlayerMgr>();
		Do(player, "drag " + Card("4") + " to 2-Card_Slot");
		// One wrong card in a slot is not enough to enable Check.
		Assert.False(mgr.sequenceConfirmBtn.isEnabled);
		Do(player, "drag " + Card("3") + " to 2-Card_Slot");
		// Dropping the "3" on the slot already holding "4" replaces it, so only one card is
		// placed.
		Assert.Single(Placed(mgr));
		Do(player, "drag " + Card("3") + " to 3-Card_Slot", "tap CheckButton", "wait 2");
		Assert.Equal(1, MBSequenceRegistry.wrongAttemps);
		// A wrong order counts one mistake and sends both cards back to the grid of cards to
		// place.
		Assert.Empty(Placed(mgr));
		Assert.Equal(2, mgr.cardsToPlaceGrid.transform.childCount);
		Assert.False(mgr.sequenceConfirmBtn.isEnabled);
		Do(player, "drag " + Card("3") + " to 2-Card_Slot", "drag " + Card("4") + " to 3-Card_Slot", "tap CheckButton", "wait 4");
		Assert.True(SequencePlayerMgr.victory);
		// The one earlier mistake stays on the end screen.
		Assert.Equal("Mistakes: 1", mgr.attempsLabel.text);
		Assert.True(Player.Find("EndScreen").activeSelf);
	}

	[Fact]
	public void PicturesAndANumberAreSavedInTheirOrderAndPlayed()
	{
		Player player = StartTests.Start("brain");
		Do(player, "tap 000000_0BIG-Tile", "tap 3-Sequence", "tap MBRadioPopup/ConfirmButton", "wait 3");
		Assert.Equal("SequenceEditor", player.Scene);
		Do(player, "tap Picture_Slot_0/Add", "wait 1");
		// BucketTests.At turns a gallery picture into something "tap" can reach; the third slot
		// takes a typed number instead.
		Do(player, "tap " + BucketTests.At(Picture("cat")), "tap Picture_Slot_1/Add", "tap " + BucketTests.At(Picture("dog")),
			"tap Picture_Slot_2/Add", "tap NumbersToggle", "type 3", "tap Picture_Slot_3/Add", "tap AnimalsToggle", "wait 1");
		// Done stays disabled until the fourth slot has a picture.
		Assert.False(Player.Find("DoneButton").GetComponent<UIButton>().isEnabled);
		Do(player, "tap " + BucketTests.At(Picture("fish")), "tap DoneButton", "tap SaveButton", "tap TitleInput", "type Morning", "tap SaveTitleButton", "wait 1");
		string xml = File.ReadAllText(Assert.Single(Directory.GetFiles(Registry.gamesXMLDir, "MBS_0000*.xml")));
		Assert.Contains("<label>Morning</label>", xml);
		// The saved XML keeps the slots in order, each with its type, with tab-indented lines.
		Assert.Contains("<picture type='animals'>cat</picture>\n\t\t\t<picture type='animals'>dog</picture>\n\t\t\t<picture type='numbers'>3</picture>\n\t\t\t<picture type='animals'>fish</picture>\n\t\t</sequence>", xml);
		Do(player, "tap PlayButton", "wait 4");
		Assert.Equal("SequencePlayer", player.Scene);
		Do(player, "drag " + Card("3") + " to 2-Card_Slot", "drag " + Card("fish") + " to 3-Card_Slot", "tap CheckButton", "wait 4");
		Assert.True(SequencePlayerMgr.victory);
		Assert.Equal("No mistakes. Well done!", Object.FindObjectOfType<SequencePlayerMgr>().attempsLabel.text);
	}

	[Fact]
	public void ADeletedPhotoLeavesTheGridAndTheCameraRoll()
	{
		Player player = StartTests.Start("brain");
		Do(player, "tap 000000_0BIG-Tile", "tap 3-Sequence", "tap MBRadioPopup/ConfirmButton", "wait 3", "tap Picture_Slot_0/Add",
			"tap CustomPhotosToggle", "tap CameraButton", "tap SnapButton", "wait 1");
		// One snap writes one file; deleting its grid entry removes both the file and the entry.
		Assert.Single(Directory.GetFiles(Registry.cameraRollPath));
		Transform grid = Player.Find("Images-CustomPhotos/Grid").transform;
		Do(player, "tap " + grid.GetChild(0).name + "/DeleteButton", "wait 1");
		Assert.Empty(Directory.GetFiles(Registry.cameraRollPath));
		Assert.Equal(0, grid.childCount);
	}

	static GalleryPicture Picture(string name)
	{
		// Pictures whose texture has not loaded yet are skipped before their names are compared.
		return Object.FindObjectsOfType<GalleryPicture>().First(p => p.picture_UITexture.mainTexture != null && p.picture_UITexture.mainTexture.name == name);
	}
}
