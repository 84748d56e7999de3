// The small scenes between the big ones: "Intro" (the first-run comic, IntroComixClick and its pages) and
// "loader_scene" (LoaderScene, the loading bar shown while Global.sceneToLoad loads).
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The comic's pages: IntroComixClick's animator walks them with ComicState01..07.</summary>
		public const int ComicPages = 8;

		/// <summary>
		/// Intro: a camera and the comic, whose collider covers the screen so `tap Comic` touches it anywhere
		/// (the comic reads any tap with Input.GetMouseButtonDown).
		/// </summary>
		static void BuildIntro()
		{
			GameObject cameraObject = Build.Object("Intro.Camera");
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(0f, 0f, -10f);
			Camera camera = cameraObject.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 5f;

			GameObject comic = Build.Object("Comic");
			comic.AddComponent<BoxCollider>().size = new Vector3(17f, 10f, 1f);
			IntroComixClick click = comic.AddComponent<IntroComixClick>();
			click.animator = comic.AddComponent<Animator>();
			Build.Fill(click, "textBubble", ComicPages);
		}

		/// <summary>loader_scene: LoaderScene with its loading bar and the bar's scrolling pattern.</summary>
		static void BuildLoaderScene()
		{
			Build.Fill(Build.Object("LoaderScene").AddComponent<LoaderScene>());
		}
	}
}
