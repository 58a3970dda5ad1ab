/*
 * Drives the brain app's flashcards through a Player, from a dashboard tile into the editor or the
 * player scene. FromTile starts the app and taps a tile by the event it launches. Do fails the
 * test, with the command as its message, whenever the player cannot carry a command out. Editor
 * and AddCard build a set card by card, while Play, CurrentDescription and CardPath run the
 * matching round of the default set. The asserts read the saved XML, FlashcardsRegistry and
 * FlashcardsPlayerCtrl directly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The flashcards of the brain app through the player: making a set in the editor and playing one.
/// </summary>
public class FlashcardsTests
{
	/// <summary>Starts the brain app and taps the dashboard tile that launches the given event.</summary>
	static Player FromTile(string eventToLaunch)
	{
		Player player = StartTests.Start("brain");
		GameTileInstance tile = Dashboard.instance.GetComponentsInChildren<GameTileInstance>().First(t => t.gameTile.eventToLaunch == eventToLaunch);
		Do(player, "tap " + tile.name);
		return player;
	}

	static void Do(Player player, string command)
	{
		Assert.True(player.Do(command), command);
	}

	/// <summary>Opens the editor through the dashboard's new-game chooser.</summary>
	static Player Editor()
	{
		Player player = FromTile("DorriBexEditor");
		Do(player, "tap 0-Flashcards");
		Do(player, "tap MBRadioPopup/ConfirmButton");
		player.Run(2f);
		Assert.Equal("FlashcardsEditor", player.Scene);
		return player;
	}

	/// <summary>Adds the next card: a picture from a toolbar tab, or typed text (tab "Numbers") flipped by hand; then its description.</summary>
	static void AddCard(Player player, int index, string tab, string text, string description)
	{
		Do(player, "tap AddCard");
		player.Run(0.5f);
		// The Numbers toggle is tapped for every card, but a picture tab only when its toggle is
		// off.
		if (tab == "Numbers" || !Player.Find(tab + "Toggle").GetComponent<UIToggle>().value)
		{
			Do(player, "tap " + tab + "Toggle");
			player.Run(0.5f);
		}
		if (tab == "Numbers")
		{
			Do(player, "type " + text);
			// A typed card is flipped by its own button, found by the index it was added at; for
			// example, the second card is 1_Flashcard.
			Do(player, "tap " + index + "_Flashcard/Card/Edit/FlipButton");
		}
		else Do(player, "tap Images-" + tab + "/Grid/Picture(Clone)");
		player.Run(1f);
		// The description field is always tapped. An empty description leaves it blank, which the
		// rules test uses to make an incomplete card.
		Do(player, "tap " + index + "_Flashcard/Card/DescriptionInput");
		if (description != "") Do(player, "type " + description);
	}

	static bool Shown(string name)
	{
		return Player.Find(name) != null;
	}

	[Fact]
	public void FiveCardsWithATitleAreSavedAndPlayed()
	{
		Player player = Editor();
		AddCard(player, 0, "Animals", "", "Fish");
		AddCard(player, 1, "Numbers", "A", "Apple");
		AddCard(player, 2, "Shapes", "", "Star");
		AddCard(player, 3, "Numbers", "B", "Ball");
		AddCard(player, 4, "Numbers", "C", "Cat");
		Do(player, "tap DoneButton");
		Do(player, "tap SaveButton");
		Do(player, "type My cards");
		Do(player, "tap SaveTitleButton");

		string saved = File.ReadAllText(FlashcardsRegistry.flashcardsToPlayXmlPath);
		Assert.StartsWith("MBF_0000", Path.GetFileName(FlashcardsRegistry.flashcardsToPlayXmlPath));
		Assert.Contains("<label>My cards</label>", saved);
		// Picture cards store the picture's name under their tab's type. Typed cards store their
		// text between $$$ markers, so B is saved as $$$B$$$.
		Assert.Contains("<card type='animals'>\n\t\t\t\t<imagename>fish</imagename>\n\t\t\t\t<description>Fish</description>", saved);
		Assert.Contains("<card type='numbers'>\n\t\t\t\t<imagename>$$$B$$$</imagename>\n\t\t\t\t<description>Ball</description>", saved);
		Assert.Contains("My cards", Player.Find("EndLabel").GetComponent<UILabel>().text);

		Do(player, "tap PlayButton");
		player.Run(2f);
		Assert.Equal("FlashcardsPlayer", player.Scene);
		// The player keeps the cards in the order they were added.
		Assert.Equal(new[] { "Fish", "Apple", "Star", "Ball", "Cat" }, FlashcardsPlayerCtrl.instance.cardsList.Select(c => c.cardDescription));
		Assert.Equal("My cards", FlashcardsPlayerCtrl.instance.fcTitleLabel.text);
	}

	[Theory]
	[InlineData(4, "Ball")]
	[InlineData(5, "")]
	public void FewerThanFiveCompleteCardsShowTheRulesInsteadOfSaving(int cards, string lastDescription)
	{
		Player player = Editor();
		// Gives either four complete cards, or five where the last has an empty description.
		for (int i = 0; i < cards; i++) AddCard(player, i, "Numbers", "X" + i, i == cards - 1 ? lastDescription : "Card " + i);
		Do(player, "tap DoneButton");
		Assert.True(Shown("RulesPopup"));
		Assert.False(Shown("SavePopup"));
	}

	/// <summary>Turns every card once, then waits for the matching round.</summary>
	static Player Play()
	{
		Player player = FromTile("FlashcardsPlayer_Default");
		player.Run(2f);
		Assert.Equal("Letters", FlashcardsPlayerCtrl.instance.fcTitleLabel.text);
		// Each of the five slots is tapped once to turn its card, and the 12 second wait lets the
		// matching round begin.
		for (int i = 1; i <= 5; i++) Do(player, "tap Slot" + i + "/Flashcard(Clone)");
		player.Run(12f);
		return player;
	}

	/// <summary>The description card on top, the one to match now.</summary>
	static string CurrentDescription()
	{
		Transform area = FlashcardsPlayerCtrl.instance.descriptionCardsArea.transform;
		// The last child of the area is drawn on top, so it holds the description to match now.
		return area.GetChild(area.childCount - 1).GetComponent<FlashcardCard>().cardDescription;
	}

	/// <summary>The picture card's place, with or without the given description.</summary>
	static string CardPath(string description, bool matching)
	{
		// With matching false, this picks the first card whose description differs, a wrong
		// answer. The returned path names the slot the card sits in.
		FlashcardCard card = FlashcardsPlayerCtrl.instance.cardsList.First(c => (c.cardDescription == description) == matching);
		return card.transform.parent.name + "/Flashcard(Clone)";
	}

	[Fact]
	public void MatchingEveryDescriptionWinsAndTheEndScreenCountsTheMistake()
	{
		Player player = Play();
		// One wrong tap comes first, then five right ones, so the end screen reports exactly one
		// mistake.
		Do(player, "tap " + CardPath(CurrentDescription(), false));
		player.Run(1.5f);
		for (int i = 0; i < 5; i++)
		{
			Do(player, "tap " + CardPath(CurrentDescription(), true));
			player.Run(2.5f);
		}
		Assert.True(FlashcardsPlayerCtrl.victory);
		player.Run(6f);
		Assert.Equal("Mistakes: 1", Player.Find("MistakesLabel").GetComponent<UILabel>().text);
		Do(player, "tap HomeButton");
		player.Run(1f);
		Assert.Equal("ContainerDashboard", player.Scene);
	}

	[Fact]
	public void AWrongMatchIsCountedAndLeavesTheDescriptionToMatch()
	{
		Player player = Play();
		string current = CurrentDescription();
		Do(player, "tap " + CardPath(current, false));
		// The wrong card's picture is tinted red for a moment.
		Color tint = FlashcardsPlayerCtrl.instance.cardsList.First(c => c.cardDescription != current).cardUITex.color;
		Assert.Equal(new[] { 241, 68, 34 }, new[] { tint.r, tint.g, tint.b }.Select(v => Mathf.RoundToInt(v * 255f)));
		player.Run(1.5f);
		Assert.Equal(1, FlashcardsRegistry.wrongAttemps);
		Assert.Equal(current, CurrentDescription());
		// No match was made, so the counter still reads 0/5.
		Assert.Equal("0/5", FlashcardsPlayerCtrl.instance.dCardsCounterLbl.text);
		Assert.False(FlashcardsPlayerCtrl.victory);
	}
}
