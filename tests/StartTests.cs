// The start's jobs: start-up and loading, the intro comic, the first launch, saving, back and quit;
// each driven through the host's scenes and commands as a player would, asserting what the game computed.
using Host;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Tests in one xUnit collection run one after another, which matters because they all read the
	/// game's static state (Global, PrefsManager and the data singletons).
	/// </summary>
	[Collection("Engine")]
	public class StartTests
	{
		/// <summary>
		/// The parameter row that the comic test sets to "True" in a fresh folder before starting.
		/// </summary>
		const int ComicsRow = 75;

		[Fact]
		public void StartUpLoadsTheTablesWaitsForConsentThenOpensTheMenu()
		{
			Game.Start();
			// Eight seconds give the loader time to bring in the tables and prefs before anything
			// is asserted.
			Game.Run("wait 8");

			// The tables are in, the prefs loaded, but without consent the Loader keeps the first scene.
			Assert.True(Global.prefsLoaded);
			Assert.True(SwrveController.IsReady());
			Assert.Equal(11, CarsData.instance.cars.Length);
			Assert.True(TracksData.instance.initialized);
			Assert.Equal(1000, GameParameters.instance.softStartAmount);
			Assert.True(StoreData.instance.initialized);
			Assert.Equal("Loader", Engine.CurrentScene);
			Assert.False(Global.loaderDone);
			Assert.True(Game.Active("Loader.Privacy"));

			// Only this consent lets the Loader leave its first scene, so the menu wait after it
			// has a ten second limit.
			Game.Run("consent");
			Game.Until(Game.InMenu, 10f, "the loader to finish in NewMainMenu");
			Assert.False(Game.Active("Loader.Privacy"));
			Game.Run("wait 1");
			Assert.Null(Engine.Find("Loader", false));
			Assert.NotNull(Engine.Find("Data", false));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void TheIntroComicTurnsAPageATapAndGoesThroughTheLoaderSceneToTheMenu()
		{
			string folder = Game.NewFolder();
			// The row must be written before Game.Start, since the start reads the tables from
			// this folder.
			Game.SetParameter(folder, ComicsRow, "True");
			Game.Start(folder);
			Game.Run("consent");
			Game.Until(() => Global.loaderDone, 10f, "the loader to finish");
			Assert.Equal("Intro", Engine.CurrentScene);
			Game.Run("wait 0.5");

			// One tap fewer than ComicPages, so the final tap can be held by hand below and the
			// scene change watched.
			for (int page = 1; page < Scenes.ComicPages; page++) Game.Run("tap Comic");
			Animator comic = Engine.Find("Comic", true).GetComponent<Animator>();
			// "Start" fires on entering the comic, then each tap adds the next ComicState trigger
			// in order.
			Assert.Equal(new[] { "Start", "ComicState01", "ComicState02", "ComicState03", "ComicState04", "ComicState05", "ComicState06", "ComicState07" }, comic.triggers);
			Assert.Equal("Intro", Engine.CurrentScene);

			// The last page's tap leaves through loader_scene.
			Vector3 point = Engine.ScreenPointOf(Engine.Find("Comic", true));
			// The touch stays down until loader_scene is current, then is released.
			HostInput.TouchDown(new Vector2(point.x, point.y));
			Game.Until(() => Engine.CurrentScene == "loader_scene", 1f, "loader_scene");
			HostInput.TouchUp();
			// loader_scene is only a way station; Global.sceneToLoad names where it goes next.
			Assert.Equal("NewMainMenu", Global.sceneToLoad);
			Game.Until(() => Engine.CurrentScene == "NewMainMenu", 1f, "NewMainMenu");
		}

		[Fact]
		public void AFirstLaunchCreditsTheStartingMoneyAndSavesTheChosenAvatar()
		{
			Game.ToMenu();
			// A first launch credits both start amounts straight into the saved prefs.
			Assert.Equal(GameParameters.instance.softStartAmount, PrefsManager.prefsContainer.moneyBalance);
			Assert.Equal(GameParameters.instance.hardStartAmount, PrefsManager.prefsContainer.premiumBalance);
			Assert.True(Game.Active("FirstScreen.Pane"));
			Assert.False(Game.Active("Map"));

			Game.Run("tap FirstScreen.Avatar3\ntap FirstScreen.Select\nwait 1");

			// Tapping Avatar3 stores 2 in the prefs.
			Assert.Equal(2, PrefsManager.prefsContainer.avatar);
			Assert.Equal(1, PrefsManager.prefsContainer.start);
			Assert.False(Game.Active("FirstScreen.Pane"));
			Assert.True(Game.Active("Map"));
			string shown = Game.Printed("show");
			Assert.Contains("UpperBelt.Money: " + Game.Text("UpperBelt.Money"), shown);
			// With softStartAmount at 1000 the belt shows "1 000", with a space between the
			// thousands.
			Assert.Contains("1 000", Game.Text("UpperBelt.Money"));
			Assert.Contains("UpperBelt.Gold: 10", shown);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void TheNextLaunchFindsTheSavedProgress()
		{
			string folder = Game.ToMap();
			int money = PrefsManager.prefsContainer.moneyBalance;
			int gold = PrefsManager.prefsContainer.premiumBalance;
			// Stopping the session lets the same folder be started again as a second launch.
			Commands.Stop();

			// Consent is remembered: the second launch goes on by itself.
			Game.Start(folder);
			Game.Until(Game.InMenu, 10f, "the second launch to reach the menu");
			// The extra wait gives the menu time to open its first pane before the checks.
			Game.Run("wait 4");

			Assert.Equal(1, PrefsManager.prefsContainer.start);
			Assert.Equal(2, PrefsManager.prefsContainer.avatar);
			Assert.Equal(money, PrefsManager.prefsContainer.moneyBalance);
			Assert.Equal(gold, PrefsManager.prefsContainer.premiumBalance);
			Assert.False(Game.Active("FirstScreen.Pane"));
			// Not the first session any more: the day's reward wheel opens first.
			Assert.True(Game.Active("Daily.Pane"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void UntilAnAvatarIsConfirmedEveryLaunchCreditsTheStartingMoneyAgain()
		{
			// The relaunch happens without confirming an avatar, so start stays 0 and the money is
			// credited again: 1000 + 1000 = 2000.
			Game.Relaunch(Game.ToMenu());

			Assert.Equal(0, PrefsManager.prefsContainer.start);
			Assert.Equal(2 * GameParameters.instance.softStartAmount, PrefsManager.prefsContainer.moneyBalance);
			Assert.True(Game.Active("FirstScreen.Pane"));
		}

		[Fact]
		public void BackOnTheMapAsksToQuitAndBackInAPaneReturnsToTheMap()
		{
			Game.ToMap();

			Game.Run("tap Map.Garage\nwait 1");
			Assert.False(Game.Active("Map"));
			// Back inside the garage pane goes to the map rather than to the quit popup.
			Game.Run("key Back\nwait 1");
			Assert.True(Game.Active("Map"));

			Game.Run("key Back");
			Assert.True(Game.Active("TwoButtonsPopup"));
			Assert.Equal("QUIT", Game.Text("TwoButtons.Headline"));
			Assert.False(Engine.QuitRequested);

			// Execute returns false for this tap, yet the tap still sets QuitRequested.
			Assert.False(Commands.Execute("tap TwoButtons.Left"));
			Assert.True(Engine.QuitRequested);
		}
	}
}
