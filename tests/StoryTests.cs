/*
 * Plays the Story Creator from the dashboard of the "story" app. NewStory opens the editor through
 * the editor tile and a choice in its popup. Stories lists saved story files, and Page turns a
 * page's assets into one string, so whole stories can be compared after a save and reload.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Story Creator through the player, from the dashboard: create, guided create, read and edit a story.
/// </summary>
public class StoryTests
{
	static void Do(Player player, params string[] lines)
	{
		foreach (string line in lines) Assert.True(player.Do(line), line);
	}

	/// <summary>The name of the dashboard tile showing that label.</summary>
	static string Tile(string label)
	{
		// Single fails unless exactly one tile carries a label with that text.
		return Object.FindObjectsOfType<GameTileInstance>().Single(t => t.GetComponentsInChildren<UILabel>().Any(l => l.text == label)).name;
	}

	static string[] Stories()
	{
		// Files with "_editor" in their path are left out, so only the story files count.
		return Directory.GetFiles(Registry.gamesXMLDir, "SC_0000*.xml").Where(f => !f.Contains("_editor")).ToArray();
	}

	static string Page(System.Collections.Generic.List<SCAsset> page)
	{
		// Type, picture, position, flip and balloon text of each asset, joined with "; ". Two
		// pages match when these strings are equal.
		return string.Join("; ", page.Select(a => a.type + " " + a.imageName + " " + a.position + " " + a.isFlipped + " " + a.balloonText));
	}

	static Player NewStory(string choice = "0-NewStory")
	{
		Player player = StartTests.Start("story");
		Do(player, "tap " + Tile(LocalizationService.GetString("MainSCEditorTileName")), "tap " + choice, "tap ConfirmButton", "wait 1");
		Assert.Equal("StoryEditor", player.Scene);
		return player;
	}

	[Fact]
	public void ATwoPageStoryIsSavedAndReopensWithItsPagesPositionsAndTexts()
	{
		Player player = NewStory();
		// The title holds <, >, & and quotes, so it must survive the save and reload unchanged.
		string title = "<Best> & \"first\" story";
		// Placed assets get numbered names in order: 000001 fox, 000002 owl, 000003 bear. The bear
		// is removed, and the balloon text goes to the next 000003. Adding a page and then
		// duplicating one gives three pages.
		Do(player, "tap BackgroundsToggle", "tap forest", "tap ElementsToggle", "tap fox", "drag 000001 to 300,500",
			"tap owl", "drag 000002 to 550,560", "tap 000002", "tap 000002/Flip", "tap bear", "tap 000003", "tap 000003/Remove",
			"tap BalloonsToggle", "tap balloon_think", "tap 000003/Text", "type Tom & \"Jerry\" <3 'x'",
			"tap PagesButton", "tap 1-AddPage", "tap PageToolsConfirm", "wait 1", "tap ElementsToggle", "tap rabbit",
			"tap PagesButton", "tap 2-DuplicatePage", "tap PageToolsConfirm", "wait 1");
		Assert.Equal(3, StoryEditor.instance.storyPages.Count);
		// Removing a page, after its extra confirm, leaves two pages for the end and the title.
		Do(player, "tap PagesButton", "tap 3-RemovePage", "tap PageToolsConfirm", "tap RemoveConfirm", "wait 1",
			"tap PagesButton", "tap 4-EndStory", "tap PageToolsConfirm", "wait 1", "tap TitleInput", "type " + title, "tap TitleConfirm", "wait 1");
		string[] saved = StoryEditor.instance.storyPages.Select(Page).ToArray();
		Assert.Equal(2, saved.Length);
		Assert.Contains("Element owl", saved[0]);
		Assert.Contains("True", saved[0]);
		Assert.Contains("Tom & \"Jerry\" <3 'x'", saved[0]);
		Assert.DoesNotContain("bear", saved[0]);
		string file = Assert.Single(Stories());
		Texture2D cover = new Texture2D(2, 2);
		// The cover is the file name with SC_ changed to SC_cover_ and .xml changed to .png, in
		// tilesTexDir; it is 512×386.
		cover.LoadImage(File.ReadAllBytes(Registry.tilesTexDir + Path.GetFileName(file).Replace("SC_", "SC_cover_").Replace(".xml", ".png")));
		Assert.Equal(new[] { 512, 386 }, new[] { cover.width, cover.height });

		Do(player, "tap EndHome", "wait 2");
		// The new story takes the first big tile on the dashboard.
		Assert.Equal("000000_0BIG-Tile", Tile(title));
		Do(player, "tap " + Tile(title), "wait 2");
		Assert.Equal(title, StoryEditor.instance.storyTitleLabel.text);
		Assert.Equal(saved, StoryEditor.instance.storyPages.Select(Page).ToArray());
		Vector3 fox = StoryEditor.instance.storyPages[0][1].position;
		// The asset stored second on page one is placed where its saved position says.
		Assert.Contains(StoryEditor.instance.stickerContainer.GetComponentsInChildren<SCAsset>(), a => a.transform.position == fox);
	}

	[Fact]
	public void TheGuidedStoryWalksTheTutorialStepsAndIsSaved()
	{
		Player player = NewStory("1-NewGuidedStory");
		StoryEditor editor = StoryEditor.instance;
		Assert.Equal(LocalizationService.GetString("SCTutorialTip0"), Player.Find("##TIP_BALLOON##").GetComponentInChildren<UILabel>().text);
		Assert.NotNull(Player.Find("HAND_TIP"));
		// Only the first of the four tutorial buttons starts enabled, and each step brings the
		// next tip.
		Assert.Equal(new[] { true, false, false, false }, editor.tutorialBtns.Select(b => b.GetComponent<UIButton>().isEnabled));
		Do(player, "tap BackgroundsToggle", "tap forest", "wait 0.5");
		Assert.Equal(LocalizationService.GetString("SCTutorialTip1"), Player.Find("##TIP_BALLOON##").GetComponentInChildren<UILabel>().text);
		Do(player, "tap ElementsToggle", "tap fox", "wait 0.5", "tap BalloonsToggle", "tap balloon_think", "wait 0.5", "tap PagesButton", "wait 0.5");
		// Reaching the pages button ends the guided wizard and removes the tip.
		Assert.False(editor.guidedWizard);
		Assert.Null(Player.Find("##TIP_BALLOON##"));
		Do(player, "tap 4-EndStory", "tap PageToolsConfirm", "wait 1", "tap TitleInput", "type Guided", "tap TitleConfirm", "wait 1");
		Assert.Contains("imagename='fox'", File.ReadAllText(Assert.Single(Stories())));
	}

	[Fact]
	public void TheDefaultStoryIsReadToItsEndWithoutEdit()
	{
		Player player = StartTests.Start("story");
		string title = LocalizationService.GetString("FRG_GAM_STC__7_0");
		// Tapping an element of the default story plays its audio, and the story offers no Remove
		// control.
		Do(player, "tap " + Tile(title), "wait 1", "tap Element(Clone)");
		Assert.True(StoryEditor.instance.GetComponent<AudioSource>().isPlaying);
		Assert.Null(Player.Find("Element(Clone)/Remove"));
		Do(player, "tap NextPage", "wait 1", "tap NextPage", "wait 1");
		SCScreenMngr screens = StoryEditor.instance.screenMngr;
		// Two page turns reach the end screen, where editing stays disabled for this story.
		Assert.True(screens.screens[2].activeSelf);
		Assert.Equal(title, screens.storyPlayerTitle.text);
		Assert.False(screens.storyPlayerFinalEditButton.isEnabled);
	}

	[Fact]
	public void AnEditedStoryIsSavedOverItsFileWithItsOwnTitle()
	{
		Player player = NewStory();
		// A tap on the page just above the used thumbnail reaches the page, not the thumbnail.
		Do(player, "tap fox", "tap 262,250");
		Assert.Single(StoryEditor.instance.stickerContainer.GetComponentsInChildren<SCAsset>());
		Do(player, "tap PagesButton", "tap 4-EndStory", "tap PageToolsConfirm", "wait 1",
			"tap TitleInput", "type Questions for Tom", "tap TitleConfirm", "wait 1", "tap EndHome", "wait 2");
		string file = Assert.Single(Stories());
		Do(player, "tap " + Tile("Questions for Tom"), "wait 1", "tap NextPage", "wait 1", "tap EndEdit", "wait 0.5", "tap owl",
			"tap PagesButton", "tap 4-EndStory", "tap PageToolsConfirm", "wait 1", "tap TitleConfirm", "wait 1");
		// Saving the edit writes over the same single file and keeps its title.
		Assert.Equal(file, Assert.Single(Stories()));
		Assert.Contains("imagename='owl'", File.ReadAllText(file));
		Assert.Contains("<label>Questions for Tom</label>", File.ReadAllText(file));
	}

	[Fact]
	public void TheTitleConfirmStaysDisabledForABlankTitle()
	{
		Player player = NewStory();
		// A blank title keeps Confirm disabled and the title screen shown, and nothing is saved;
		// one typed letter enables Confirm.
		Do(player, "tap PagesButton", "tap 4-EndStory", "tap PageToolsConfirm", "wait 1", "tap TitleConfirm", "wait 1");
		SCScreenMngr screens = StoryEditor.instance.screenMngr;
		Assert.False(screens.titleConfirmBtn.isEnabled);
		Assert.True(screens.screens[0].activeSelf);
		Assert.Empty(Stories());
		Do(player, "tap TitleInput", "type A");
		Assert.True(screens.titleConfirmBtn.isEnabled);
	}
}
