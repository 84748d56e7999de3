// The host's scene registry: the scene files can't be shipped, so each scene the game loads by name is
// built in code from the game's own components.
using UnityEngine.Hosting;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The first scene: its name is not in the game's code.</summary>
		public const string First = "Loader";

		/// <summary>The race scenes the game loads by map; they share one builder.</summary>
		static readonly string[] Races = { "Hawaii_Final", "desert1_A", "Snow_bis", "beach", "Postapo_day_export", "Postapo_night_export_A", "tokyo_lights_04", "las_vegas_modules" };

		public static void Register()
		{
			Engine.RegisterScene(First, BuildFirst);
			Engine.RegisterScene("Intro", BuildIntro);
			Engine.RegisterScene("loader_scene", BuildLoaderScene);
			Engine.RegisterScene("NewMainMenu", BuildMenu);
			foreach (string race in Races) Engine.RegisterScene(race, BuildRace);
			RegisterPrefabs();
		}
	}
}
