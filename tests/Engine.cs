// The tests' shared fixture: the engine stand-in is static, so every test class joins the "Engine" collection
// and they run one at a time; Game starts the game the way the host does and drives it with the host's commands.
using System;
using System.IO;
using Host;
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
		/// until the test says `net on`.</summary>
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

		/// <summary>A first launch carried into NewMainMenu: start, consent, the loader done, and the menu's late
		/// start run (FirstScreen open). Returns the save folder.</summary>
		public static string ToMenu()
		{
			string folder = Start();
			Run("consent");
			Until(() => Global.loaderDone && Engine.CurrentScene == "NewMainMenu", 30f, "loader done in NewMainMenu");
			Run("wait 4");
			return folder;
		}

		/// <summary>Writes the folder's own copy of GAME_PARAMETERS (the table the game prefers to the bundled one)
		/// with the value of data row `row` (0-based after the header, as GameParameters indexes it) replaced.</summary>
		public static void SetParameter(string folder, int row, string value)
		{
			string own = Path.Combine(folder, "GAME_PARAMETERS.txt");
			string[] lines = File.ReadAllText(File.Exists(own) ? own : Path.Combine(Engine.ResourcesFolder, "text", "GAME_PARAMETERS.txt")).Split('\n');
			string[] cells = lines[row + 1].Split('\t');
			cells[1] = value;
			lines[row + 1] = string.Join("\t", cells);
			File.WriteAllText(own, string.Join("\n", lines));
		}
	}
}
