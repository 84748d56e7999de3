// The prefabs the game loads by name (Resources.Load) or instantiates, registered with the engine stand-in: the
// pad-navigation cursor here, the menu's in SceneMenu.cs (RegisterMenuPrefabs), the race's in SceneRace.cs
// (RegisterRacePrefabs).
using UnityEngine;
using UnityEngine.Hosting;
using MIVEFEN.ExtendedInput.Navigation;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterPrefabs()
		{
			Engine.RegisterPrefab("NavigationVisualizer", NavigationVisualizerPrefab);
			RegisterMenuPrefabs();
			RegisterRacePrefabs();
		}

		/// <summary>The pad-navigation cursor NavigationManager.Create spawns, with its debug priority text off (as
		/// debugEnabled is).</summary>
		static GameObject NavigationVisualizerPrefab()
		{
			GameObject go = Build.Object("NavigationVisualizer");
			NavigationVisualizer visualizer = go.AddComponent<NavigationVisualizer>();
			GameObject priority = Build.Object("NavigationVisualizer.Priority", go.transform);
			priority.SetActive(false);
			visualizer.priorityDisplay = priority.AddComponent<TextMesh>();
			Build.Fill(visualizer);
			return go;
		}
	}
}
