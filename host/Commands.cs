// The host's input commands (README.md lists them): each line drives the engine stand-in the way a
// player would, and the tests drive the game through the same calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
	public static class Commands
	{
		/// <summary>Starts the game as the device would: a fresh engine over the save folder, then the first scene.</summary>
		public static void Start(string saveFolder)
		{
			// A device's loaders read decimals with its culture; the tables are written with a dot.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Engine.Reset(saveFolder);
			// This machine is offline: `net on` after the start tells the game otherwise.
			Engine.Reachability = NetworkReachability.NotReachable;
			FreshProcess();
			Scenes.Register();
			Engine.LoadScene(Scenes.First);
			// The same script plays the same way every time.
			Engine.Seed(1);
		}

		// The first values of the game scripts' static fields, read before any script has run (a type's
		// initialiser runs when its field is first read), so every start can begin from them.
		static List<KeyValuePair<FieldInfo, object>> firstStatics;

		/// <summary>A device starts the game in a new process: every static field of the game's scripts back to its
		/// first value (collections as fresh copies), and the SDK stand-ins without the handlers and records of an
		/// earlier start.</summary>
		static void FreshProcess()
		{
			if (firstStatics == null)
			{
				firstStatics = new List<KeyValuePair<FieldInfo, object>>();
				foreach (Type type in typeof(Global).Assembly.GetTypes())
				{
					if (type.ContainsGenericParameters || type.Name.Contains("<")) continue;
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!field.IsLiteral && !field.IsInitOnly) firstStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
					}
				}
			}
			else
			{
				foreach (KeyValuePair<FieldInfo, object> first in firstStatics) first.Key.SetValue(null, Copy(first.Value));
			}
			MoPubLib.MoPubEventListener.ResetState();
			Unibiller.ResetState();
			SwrveSDK.ResetState();
			GoogleAnalyticsV3.ResetState();
		}

		static object Copy(object value)
		{
			Array array = value as Array;
			if (array != null) return array.Clone();
			if (value is ICollection && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
			return value;
		}

		/// <summary>What the device does when the program ends: the engine saves PlayerPrefs.</summary>
		public static void Stop()
		{
			PlayerPrefs.Save();
		}

		/// <summary>Runs one command; false when the game has quit.</summary>
		public static bool Execute(string line)
		{
			int hash = line.IndexOf('#');
			if (hash >= 0) line = line.Substring(0, hash);
			line = line.Trim();
			if (line.Length == 0) return !Engine.QuitRequested;
			Console.WriteLine("> " + line);
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (verb)
			{
			case "wait": Engine.Run(Number(arg)); break;
			case "tap": Tap(arg, 2f / 60f); break;
			case "hold":
				int cut = arg.LastIndexOf(' ');
				Tap(arg.Substring(0, cut), Number(arg.Substring(cut + 1)));
				break;
			case "key": Key(arg); break;
			case "drag":
				int at = arg.LastIndexOf(' ');
				Drag(arg.Substring(0, at), Number(arg.Substring(at + 1)));
				break;
			case "type": Type(arg); break;
			case "tilt": HostInput.SetAcceleration(new Vector3(Number(arg), -1f, 0f)); break;
			case "consent": PlayerPrefs.SetInt("smigielko", 1); break;
			case "show": Show(); break;
			case "swrve-action": SwrveComponent.Instance.SDK.DeliverCustomButtonAction(arg); Engine.Run(0.5f); break;
			case "net": Engine.Reachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
			case "push": SwrveComponent.Instance.SDK.DeliverPushOpened(new Dictionary<string, object> { { "event", arg } }); Engine.Run(0.5f); break;
			case "pad": HostInput.SetJoystickNames(arg == "off" ? new string[0] : new[] { "Pad" }); break;
			case "axis":
				int gap = arg.LastIndexOf(' ');
				HostInput.SetAxis(arg.Substring(0, gap), Number(arg.Substring(gap + 1)));
				break;
			case "swrve-resources": SwrveSDK.ResourcesFile = System.IO.Path.GetFullPath(arg); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine("unknown command: " + verb); break;
			}
			return !Engine.QuitRequested;
		}

		static float Number(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>Touches the active object NAME at its place on screen for the given time, lifts the finger,
		/// and lets the click land (buttons answer about 0.25 s after the finger lifts).</summary>
		public static void Tap(string name, float seconds)
		{
			Vector3 point;
			if (!TouchDown(name, out point)) return;
			Engine.Run(Math.Max(seconds, 2f / 60f));
			HostInput.TouchUp();
			Engine.Run(0.6f);
		}

		/// <summary>Touches the active object NAME, moves the finger dx screen pixels sideways over a quarter of a
		/// second (a slider handle follows it), lifts it and lets the release land.</summary>
		static void Drag(string name, float dx)
		{
			Vector3 point;
			if (!TouchDown(name, out point)) return;
			Engine.Run(2f / 60f);
			for (int i = 1; i <= 15; i++)
			{
				HostInput.TouchMove(new Vector2(point.x + dx * i / 15f, point.y));
				Engine.Step();
			}
			HostInput.TouchUp();
			Engine.Run(0.6f);
		}

		/// <summary>Puts a finger on the active object NAME at its place on screen; false when there is none.</summary>
		static bool TouchDown(string name, out Vector3 point)
		{
			point = Vector3.zero;
			GameObject target = Engine.Find(name, true);
			if (target == null)
			{
				Console.WriteLine("no active object named " + name);
				return false;
			}
			point = Engine.ScreenPointOf(target);
			HostInput.TouchDown(new Vector2(point.x, point.y));
			return true;
		}

		/// <summary>Types text into the on-screen keyboard opened last and presses its Done key.</summary>
		static void Type(string text)
		{
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.last;
			if (keyboard == null)
			{
				Console.WriteLine("no keyboard open");
				return;
			}
			keyboard.text = text;
			keyboard.done = true;
			keyboard.active = false;
			Engine.Run(0.5f);
		}

		/// <summary>Presses a game key (Back, Accept, MenuLeft, MenuRight) or any KeyCode for one frame.</summary>
		static void Key(string name)
		{
			KeyCode key;
			switch (name)
			{
			case "Back": key = KeyCode.Escape; break;
			case "Accept": key = KeyCode.Return; break;
			case "MenuLeft": key = KeyCode.LeftArrow; break;
			case "MenuRight": key = KeyCode.RightArrow; break;
			default: key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true); break;
			}
			HostInput.KeyDown(key);
			Engine.Step();
			HostInput.KeyUp(key);
			Engine.Run(0.5f);
		}

		/// <summary>Whether some camera has the point within the screen (the map's far pins and tiers are not).</summary>
		static bool OnScreen(Vector3 point)
		{
			Camera[] cameras = Camera.allCameras;
			foreach (Camera camera in cameras)
			{
				Vector3 p = camera.WorldToScreenPoint(point);
				if (p.z >= 0f && p.x >= 0f && p.y >= 0f && p.x <= Screen.width && p.y <= Screen.height) return true;
			}
			return cameras.Length == 0;
		}

		/// <summary>Prints the text of every active TextMesh on screen.</summary>
		static void Show()
		{
			foreach (TextMesh text in Engine.AllObjects.Where(o => o.activeInHierarchy)
				.Select(o => o.GetComponent<TextMesh>()).Where(t => t != null && !string.IsNullOrEmpty(t.text) && OnScreen(t.transform.position)))
			{
				Console.WriteLine("  " + text.gameObject.name + ": " + text.text.Replace("\n", " "));
			}
		}
	}
}
