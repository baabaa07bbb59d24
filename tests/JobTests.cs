/*
 * Drives the scene through the same command runner as the example and checks the printed result,
 * covering song browsing, starting a play, feeding the cat, name entry and menu navigation. Each
 * test rebuilds the scene first, and one local game server is started for all of them. Because the
 * scene's objects and each Instance are shared statics, the assembly turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalriro;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests {
	/// <summary>
	/// A different port from the example's 8765, so running the example does not take the tests'
	/// port.
	/// </summary>
	const string Server = "http://127.0.0.1:18765/";

	/// <summary>
	/// The static constructor runs once before the first test, so every test shares this listener.
	/// </summary>
	static JobTests() {
		WebAPI.ServerUrl = Server;
		GameServer.start(Server);
	}

	/// Builds the example's scene, changes gv's data, runs the commands and gives what it last shows.
	static string play(Action<gv> change, params string[] commands) {
		Program.buildScene(Path.Combine(AppContext.BaseDirectory, "example/user.json"));
		change?.Invoke(gv.Instance);
		// ToList makes every command run; Last on the Select alone could evaluate only the final
		// element and skip the earlier commands.
		return commands.Select(Program.run).ToList().Last();
	}

	/// The same with no server listening.
	static string offline(Action<gv> change, params string[] commands) {
		// Nothing listens on 18766, so each request fails to connect and WebAPI reports its fixed
		// message; finally restores the port even when a command throws.
		WebAPI.ServerUrl = "http://127.0.0.1:18766/";
		try { return play(change, commands); } finally { WebAPI.ServerUrl = Server; }
	}

	/// <summary>
	/// Relies on a stage being selected after the user data loads; SelectStage.Value starts as null
	/// otherwise.
	/// </summary>
	static void eventStage(gv g) { g.StageSelector.SelectStage.Value.Selection.Category = UserStageInfo.StageCategory.Event; }
	/// <summary>
	/// Zero stamina is below the first song's cost of 30, forcing the stamina-shortage box.
	/// </summary>
	static void hungry(gv g) { g.My.Stamina = 0; }

	[Fact]
	public void openShowsTheFirstNormalSong() {
		var shown = play(null, "open MusicSelect");
		Assert.Contains("MusicName: ねこのあしあと\nMusicSelect/ArtistName: ねこの合唱団\nMusicSelect/Stamina: x30", shown);
		Assert.Contains("Level3: LevelOn\nMusicSelect/NormalLevelGauge/Level4: LevelOff", shown);
		Assert.Contains("たま\nMusicSelect/Baits\nMusicSelect/Baits/Free\nMusicSelect/FeatherToys\nMusicSelect/FeatherToys/Normal_Feather_Toy\n", shown);
		Assert.Contains("HardNeedStamina: x 40", shown);
		Assert.DoesNotContain("EventRepertoire", shown);
	}

	[Fact]
	public void browsingWrapsRoundTheSortedNormalSongsAndHidesMissingDifficulties() {
		var shown = play(null, "open MusicSelect", "click NextButton");
		Assert.Contains("MusicName: こねこのワルツ", shown);
		Assert.DoesNotContain("HardButton", shown);
		Assert.Contains("MusicName: またたびマーチ", play(null, "open MusicSelect", "click PrevButton"));
		Assert.Contains("MusicName: ねこのあしあと", Program.run("click NextButton"));
	}

	[Fact]
	public void eventStageListsTheRunningEventsSongs() {
		var shown = play(eventStage, "open MusicSelect", "click NextButton");
		Assert.Contains("MusicName: よるのねこ祭り", shown);
		Assert.Contains("EventRepertoire", shown);
		var now = DateTime.Now;
		Assert.False(new EventInfo { StartAt = now.AddDays(-2), EndAt = now.AddDays(-1) }.isNowEvent());
		Assert.False(new EventInfo { StartAt = now.AddDays(1), EndAt = now.AddDays(2) }.isNowEvent());
	}

	[Fact]
	public void playAsksThenStartsTheGame() {
		var shown = play(null, "open MusicSelect", "click NormalButton");
		Assert.Contains("Title: かくにん", shown);
		Assert.Contains("(の〜まる)</color>\nを\n<color=yellow>ふつうのまたたび (10個)</color>\n<color=yellow>ふつうのねこじゃらし", shown);
		Assert.DoesNotContain("無効", shown);
		// No closes the confirmation without starting, so the box drops out of the active objects.
		Assert.DoesNotContain("MessageBox", Program.run("click NoButton"));
		Program.run("click NormalButton");
		// Looked up before Yes, because loading Game removes every object from Engine.objects; the
		// guard is a child, and destroy deactivates only root objects, so its activeSelf still
		// shows the guard was turned on.
		var guard = Engine.objects.Single(g => g.name == "ClickGuard");
		// The output is only the scene line, since the new scene holds no objects.
		Assert.Equal("scene: Game", Program.run("click YesButton"));
		Assert.True(guard.activeSelf);
		Assert.Equal("m001", gv.Instance.CurrentMusicId);
	}

	[Fact]
	public void eventCatmintIsWarnedOnlyOffAnEventStage() {
		// Sets the chosen catmint's id to BaitType.Event, enum value 2; the warning is expected
		// only off an event stage.
		Action<gv> eventCatmint = g => g.ItemSelector.SelectCatmint.Value.Id = (int)gv.BaitType.Event;
		Assert.Contains("※無効なあいてむ", play(eventCatmint, "open MusicSelect", "click EasyButton"));
		Assert.DoesNotContain("※無効", play(eventCatmint + eventStage, "open MusicSelect", "click EasyButton"));
	}

	[Fact]
	public void recoverFeedsTheCatAndStartsTheGame() {
		// The server always answers stamina 100, and the loaded free food of 2 drops to 1 because
		// no limited food is held.
		Assert.Equal("scene: Game", play(hungry, "open MusicSelect", "click EasyButton", "click YesButton"));
		Assert.Equal(GameServer.FullStamina, gv.Instance.My.Stamina);
		Assert.Equal(1, gv.Instance.My.FreeCatFood);
		Assert.Equal("m001", gv.Instance.CurrentMusicId);
		// With one limited entry added to a fresh scene, the feed spends that entry instead, so
		// the list empties and free food stays at the loaded 2.
		play(g => { hungry(g); g.LimitedCatFoodInfo.Add(new Stores.ItemInfo()); }, "open MusicSelect", "click EasyButton", "click YesButton");
		Assert.Empty(gv.Instance.LimitedCatFoodInfo);
		Assert.Equal(2, gv.Instance.My.FreeCatFood);
	}

	[Fact]
	public void failedRecoverShowsTheErrorThenGoesToTitle() {
		// Offline, the feed fails, the error box replaces the loading overlay, and closing it with
		// OK loads Title.
		var shown = offline(hungry, "open MusicSelect", "click EasyButton", "click YesButton");
		Assert.Contains("Message: サーバーにつながりませんでした", shown);
		Assert.DoesNotContain("NowLoading", shown);
		Assert.Equal("scene: Title", Program.run("click OkButton"));
	}

	[Fact]
	public void noFoodAsksToGoToTheShop() {
		Assert.Contains("ショップへいく？", play(g => { hungry(g); g.My.FreeCatFood = 0; }, "open MusicSelect", "click EasyButton"));
		// Yes on the shop box opens FoodShop, which is a child of MenuController.
		Assert.Contains("MenuController/FoodShop", Program.run("click YesButton"));
	}

	[Fact]
	public void rankingAndItemButtonsOpenTheirMenus() {
		Assert.Contains("MenuController/Ranking", play(null, "open MusicSelect", "click RankingButton"));
		Assert.Equal("m001", gv.Instance.CurrentMusicId);
		var shown = play(null, "open MusicSelect", "click FoodSelectButton", "click FeatherToySelectButton");
		// Both popups show together and MusicSelect stays visible, since the popups are set active
		// without going through the menu stack.
		Assert.Contains("BaitSelectPopup\nMenuController/FeatherSelectPopup\nMusicSelect\n", shown);
	}

	[Fact]
	public void backReturnsAndReopeningRefreshes() {
		// OptionsMenu lies beneath MusicSelect on the stack, so back hides MusicSelect and shows
		// OptionsMenu again.
		var shown = play(null, "open OptionsMenu", "open MusicSelect", "click BackButton");
		Assert.Contains("OptionsMenu", shown);
		Assert.DoesNotContain("MusicSelect", shown);
		eventStage(gv.Instance);
		// Switching to an event stage between opens is expected to change the first song shown, so
		// the screen must reload its list on each open.
		Assert.Contains("MusicName: よるのねこ祭り", Program.run("open MusicSelect"));
	}

	[Fact]
	public void staminaTextFollowsGvEveryFrame() {
		play(null, "open MusicSelect");
		// gv is changed directly; the empty command still runs one frame, which is when the
		// stamina text is expected to follow.
		gv.Instance.My.Stamina = 7;
		Assert.Contains("Stamina: x7", Program.run(""));
	}

	[Fact]
	public void nameEntryStoresTheNameTheServerTakes() {
		// With nothing typed, OK is expected to show an error box; after typing a name the server
		// accepts, the scene returns to MainMenu and gv keeps the name.
		Assert.Contains("Title: エラー", play(null, "open NameEntry", "click NameInputOk"));
		Assert.Equal("scene: MainMenu", play(null, "open NameEntry", "type みけ", "click NameInputOk"));
		Assert.Equal("みけ", gv.Instance.My.Name);
	}

	[Theory]
	[InlineData(false, "ながすぎるなまえのねこちゃん", "なまえは10文字までだよ")]
	[InlineData(true, "みけ", "サーバーにつながりませんでした")]
	public void nameEntryErrorsTurnTheOkButtonOnAgain(bool noServer, string name, string error) {
		var commands = new[] { "open NameEntry", "type " + name, "click NameInputOk" };
		var shown = noServer ? offline(null, commands) : play(null, commands);
		Assert.Contains("Message: " + error, shown);
		Assert.DoesNotContain("NowLoading", shown);
		// After either error, OK must be enabled again so the player can retry.
		Assert.True(Engine.objects.Single(g => g.name == "NameInputOk").GetComponent<Button>().enabled);
	}

	[Fact]
	public void optionsButtonsOpenTheirMenusAndCredit() {
		play(null, "open MusicSelect", "open OptionsMenu");
		foreach (var (button, menu) in new[] { ("SettingsButton", "Settings"), ("HelpButton", "Help"), ("SCTButton", "SCT"), ("InputCode", "InputSerialCode") }) {
			Assert.Contains("MenuController/" + menu, Program.run("click " + button));
			// Closing each menu shows OptionsMenu again; click finds only active, enabled buttons,
			// so the next button would otherwise be unreachable.
			MenuController.Instance.popActiveMenu();
		}
		Assert.Contains("MusicSelect", Program.run("click BackButton"));
		// The credit box takes the serialized credit text as its message, and its title is
		// expected to be exactly that text's first line.
		Assert.Contains("Title: クレジット\nMessageBox/Message: クレジット\nおんがく", play(null, "open OptionsMenu", "click CreditButton"));
	}
}
