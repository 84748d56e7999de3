// The start: plays the engine's part for the game's scripts. Builds the first scene, runs frames and
// reads input commands from a script file or standard input.
using System;
using System.IO;
using UnityEngine.Hosting;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string save = "save";
			string script = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
				else script = args[i];
			}
			Commands.Start(Path.GetFullPath(save));
			TextReader input = script != null ? File.OpenText(script) : Console.In;
			string line;
			while ((line = input.ReadLine()) != null)
			{
				if (!Commands.Execute(line)) break;
			}
			Commands.Stop();
			return 0;
		}
	}
}
