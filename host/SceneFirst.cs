// The first scene (its name is not in the game's code; the host calls it "Loader"): the Loader with its loading
// bar, privacy background and overlay, and every object that persists from it (the data tables, the SDK
// wrappers, the managers, the rater window and the video slider).
using UnityEngine;
using MIVEFEN.Rater.Example;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The rater window's layer (its buttons are hit through its own camera).</summary>
		const int RaterLayer = 9;

		/// <summary>The menu video slider's layer (its button is hit through its own camera).</summary>
		const int VideoSliderLayer = 10;

		static void BuildFirst()
		{
			// Rater first: SwrveController's Start calls Rater.instance.Init, so Rater's Start must run before it.
			BuildRater();
			BuildData();
			BuildVideoSlider();
			BuildLoader();
		}

		/// <summary>
		/// The data parent: CarsData keeps it across scene loads (CarsData.Awake), and with it every table, SDK
		/// wrapper and manager under it, including those that never ask to persist themselves.
		/// </summary>
		static void BuildData()
		{
			Transform data = Build.Object("Data").transform;

			// The game's push listener, registered with the SDK as the scene's Swrve setup does.
			Part<SwrveComponent>(data).SDK.PushNotificationListener = new CustomPushNotificationListener();
			Part<SwrveController>(data);
			Part<SwrveEvents>(data);
			Part<UserProperties>(data);
			Part<SwrveBuckets>(data);
			Part<SwrveInAppMessagingController>(data);
			Part<PrefsManager>(data);
			Part<ShopManager>(data);
			Part<StoreData>(data);
			Part<ButtonController>(data);

			// Paint, specular and decal colours and decal textures, as many as CarInfo keeps flags for
			// (8 colours, 12 decals, 8 decal colours).
			Part<CarsData>(data, "colors", 8, "specularColors", 8, "decals", 12, "decalColors", 8);

			Part<TracksData>(data);
			Part<TiersData>(data);
			Part<DailyRaceData>(data);
			Part<DailyRewardData>(data);
			Part<AchievementsData>(data);
			Part<AchievementsManager>(data);
			Part<DecalsData>(data);
			Part<CustomizeData>(data);
			Part<BoostsData>(data);
			Part<LettersData>(data);
			Part<GameParameters>(data);

			// One tier badge per tier 1..7, and index 7 for "no tier" (GaragePane, UpperBelt).
			Part<SpritesContainer>(data, "tier", 8);

			Part<PlayerLevelController>(data);
			Part<SoundManager>(data);
			Part<AdManager>(data);
			Part<DeepLinkController>(data);
			Part<GoogleAnalyticsExample>(data);
		}

		/// <summary>
		/// The rater: Rater and RaterController on one object, and the window Rater shows (RaterPopup), kept with
		/// it because the menu and the race both open and read it. The window has its own camera; its buttons
		/// answer OnMouseDown.
		/// </summary>
		static void BuildRater()
		{
			GameObject rater = Build.Object("Rater", null, typeof(Rater), typeof(RaterController));
			rater.transform.position = new Vector3(200f, 0f, 0f);

			GameObject window = Build.Child("RaterPopup", rater.transform);
			window.layer = RaterLayer;
			window.SetActive(false);
			Camera camera = OverlayCamera("RaterPopup.Camera", window.transform, RaterLayer, 50f);
			camera.gameObject.SetActive(true);
			RaterPopup popup = window.AddComponent<RaterPopup>();
			popup.rays = Build.Child("RaterPopup.Rays", window.transform).transform;
			popup.rays2 = Build.Child("RaterPopup.Rays2", window.transform).transform;
			RaterButton(popup, "Rater.Later", "Later", new Vector3(-3f, -2f, 0f));
			RaterButton(popup, "Rater.Low", "Low", new Vector3(0f, -2f, 0f));
			RaterButton(popup, "Rater.High", "High", new Vector3(3f, -2f, 0f));

			rater.GetComponent<Rater>().raterWindow = window;
		}

		static void RaterButton(RaterPopup popup, string name, string method, Vector3 localPosition)
		{
			GameObject go = Build.Child(name, popup.transform, localPosition);
			go.layer = RaterLayer;
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
			RaterButton button = go.AddComponent<RaterButton>();
			button.control = popup;
			button.methodName = method;
			button.activeObject = go;
			button.activeMat = go.AddComponent<SpriteRenderer>();
		}

		/// <summary>
		/// The menu video slider (InstantVideo): it keeps its parent across scene loads. The slider rests off
		/// screen and slides in by its move offset when an ad is ready; its camera is on only while it may show.
		/// </summary>
		static void BuildVideoSlider()
		{
			GameObject root = Build.Object("VideoSlider");
			root.transform.position = new Vector3(100f, 0f, 0f);
			Camera camera = OverlayCamera("VideoSlider.Camera", root.transform, VideoSliderLayer, 40f);

			GameObject slider = Build.Child("VideoSlider.Slider", root.transform, new Vector3(10f, -3f, 0f));
			slider.layer = VideoSliderLayer;
			InstantVideo video = slider.AddComponent<InstantVideo>();
			video.xMoveOffset = -3f;
			video.cam = camera;
			video.plate = Build.Child("VideoSlider.Plate", slider.transform);
			video.premiumPlate = Build.Child("VideoSlider.PremiumPlate", slider.transform);
			video.prize = Build.Child("VideoSlider.Prize", video.plate.transform).AddComponent<TextMesh>();
			video.premiumPrize = Build.Child("VideoSlider.PremiumPrize", video.premiumPlate.transform).AddComponent<TextMesh>();
			video.plate.SetActive(false);
			video.premiumPlate.SetActive(false);

			GameObject play = Build.Child("VideoSlider.Play", slider.transform);
			play.layer = VideoSliderLayer;
			play.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 1f);
			ButtonNew button = play.AddComponent<ButtonNew>();
			button.control = video;
			button.methodToCall = "PlayVideo";
			video.button = button;
		}

		/// <summary>The Loader: the privacy background shown until the player consents, and its loading bar with the
		/// scrolling pattern and the black overlay that hides a resolution change.</summary>
		static void BuildLoader()
		{
			Loader loader = Build.Object("Loader").AddComponent<Loader>();
			loader.privacyBgr = Build.Child("Loader.Privacy", loader.transform);
			Build.Fill(loader);
		}

		// ---- small helpers ----

		/// <summary>A child object of the data parent holding one component, its still-empty fields filled.</summary>
		static T Part<T>(Transform parent, params object[] sizes) where T : Component
		{
			T component = Build.Object(typeof(T).Name, parent).AddComponent<T>();
			Build.Fill(component, sizes);
			return component;
		}

		/// <summary>An orthographic camera 10 units in front of its parent that sees only the given layer; inactive.</summary>
		static Camera OverlayCamera(string name, Transform parent, int layer, float depth)
		{
			GameObject go = Build.Child(name, parent, new Vector3(0f, 0f, -10f));
			go.layer = layer;
			Camera camera = go.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 5f;
			camera.cullingMask = 1 << layer;
			camera.depth = depth;
			go.SetActive(false);
			return camera;
		}
	}
}
