// The tests' shared fixture: the engine stand-in is static, so every test class joins the "Engine" collection
// and they run one at a time; Game starts the game the way the host does and drives it with the host's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
	[CollectionDefinition("Engine", DisableParallelization = true)]
	public class EngineCollection
	{
	}

	public static class Game
	{
		/// <summary>Starts the game on a new, empty save folder (a first launch); returns the folder.</summary>
		public static string Start()
		{
			string folder = NewFolder();
			Start(folder);
			return folder;
		}

		/// <summary>A new, empty save folder (for files a test puts there before the first launch).</summary>
		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>Starts the game again on an existing save folder (the next launch on the same device), offline
		/// until the test says `net on`; the random numbers start from the same seed, so a test repeats.</summary>
		public static void Start(string folder)
		{
			Commands.Start(folder);
		}

		/// <summary>Runs host commands, one a line ("consent\nwait 10\ntap FirstScreen.Select").</summary>
		public static void Run(string commands)
		{
			foreach (string line in commands.Split('\n')) Commands.Execute(line);
		}

		/// <summary>Runs frames until done() holds; fails the test if it does not within maxSeconds.</summary>
		public static void Until(Func<bool> done, float maxSeconds, string what)
		{
			Assert.True(Engine.RunUntil(done, maxSeconds), "timed out waiting for: " + what);
		}

		/// <summary>Whether the Loader has finished in NewMainMenu.</summary>
		public static bool InMenu()
		{
			return Global.loaderDone && Engine.CurrentScene == "NewMainMenu";
		}

		/// <summary>A launch on the folder (a new one if null; online: a network from the first frame) carried into
		/// NewMainMenu: consent, the loader done, and the menu's late start run (FirstScreen open on a first launch).
		/// setup runs on the loaded prefs before consent (what earlier play would have saved). Returns the folder.</summary>
		public static string ToMenu(string folder = null, bool online = false, Action<PrefsContainer> setup = null)
		{
			if (folder == null) folder = NewFolder();
			Start(folder);
			if (online) Run("net on");
			if (setup != null)
			{
				Until(() => Global.prefsLoaded && AchievementsManager.instance != null && AchievementsManager.instance.achievLoaded, 20f, "prefs and achievements loaded");
				setup(PrefsManager.prefsContainer);
				PrefsManager.instance.SavePrefs();
			}
			Run("consent");
			Until(InMenu, 30f, "the loader done in NewMainMenu");
			Run("wait 4");
			return folder;
		}

		/// <summary>A first launch carried to the map (see ToMenu): an avatar chosen and confirmed.</summary>
		public static string ToMap(string folder = null, bool online = false, Action<PrefsContainer> setup = null)
		{
			folder = ToMenu(folder, online, setup);
			Run("tap FirstScreen.Avatar3\ntap FirstScreen.Select\nwait 1");
			return folder;
		}

		/// <summary>The next launch on the same device (the engine saves PlayerPrefs as the program ends), carried
		/// into NewMainMenu.</summary>
		public static void Relaunch(string folder, bool online = false)
		{
			Commands.Stop();
			ToMenu(folder, online);
		}

		/// <summary>
		/// A launch on a device that has played before: a first start on the folder (a new one if null) writes the
		/// progress (start = 1, today's daily reward taken unless changed, plus the test's own values) and the game is
		/// started again on that save (online: with a network from the first frame), carried through consent until the
		/// loader is done in NewMainMenu. Returns the save folder.
		/// </summary>
		public static string Launch(Action<PrefsContainer> progress, string folder = null, bool online = false)
		{
			if (folder == null) folder = NewFolder();
			Start(folder);
			PrefsContainer pc = PrefsManager.prefsContainer;
			pc.start = 1;
			pc.dailyReward = DateTime.Now.ToString();
			progress(pc);
			PrefsManager.instance.SavePrefs();
			Commands.Stop();
			Start(folder);
			if (online) Run("net on");
			Run("consent");
			Until(InMenu, 30f, "the loader done in NewMainMenu");
			return folder;
		}

		/// <summary>Whether the map is open with its pins.</summary>
		public static bool MapOpen()
		{
			return MainMap.instance != null && MainMap.instance.pane.activeSelf && MainMap.instance.track[104] != null;
		}

		/// <summary>The map open with its pins, and their first animations over.</summary>
		public static void UntilMap()
		{
			Until(MapOpen, 10f, "the map with its pins");
			Run("wait 3");
		}

		/// <summary>The Swrve stand-in's lines of one kind ("event NAME", "user", "purchase", ...).</summary>
		public static List<string> Swrve(string start)
		{
			return SwrveSDK.Log.Where(l => l.StartsWith("[swrve] " + start + " ")).ToList();
		}

		/// <summary>Whether an active object has that name.</summary>
		public static bool Active(string name)
		{
			return Engine.Find(name, true) != null;
		}

		/// <summary>The text of the active TextMesh of that name.</summary>
		public static string Text(string name)
		{
			GameObject go = Engine.Find(name, true);
			Assert.True(go != null, "no active " + name);
			return go.GetComponent<TextMesh>().text;
		}

		/// <summary>What the commands print (the host's and the stand-ins' lines on standard output).</summary>
		public static string Printed(string commands)
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				Run(commands);
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		/// <summary>Writes the folder's own copy of a bundled table (the copy the game prefers) with one cell changed;
		/// row 0 is the header.</summary>
		public static void SetCell(string folder, string table, int row, int column, string value)
		{
			string own = Path.Combine(folder, table + ".txt");
			string[] lines = File.ReadAllText(File.Exists(own) ? own : Path.Combine(Engine.ResourcesFolder, "text", table + ".txt")).Split('\n');
			string[] cells = lines[row].Split('\t');
			cells[column] = value;
			lines[row] = string.Join("\t", cells);
			File.WriteAllText(own, string.Join("\n", lines));
		}

		/// <summary>SetCell for the value of GAME_PARAMETERS data row `row` (0-based after the header, as
		/// GameParameters indexes it).</summary>
		public static void SetParameter(string folder, int row, string value)
		{
			SetCell(folder, "GAME_PARAMETERS", row + 1, 1, value);
		}
	}
}
