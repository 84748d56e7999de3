// Stand-in for the Unity engine: the host-facing side (UnityEngine.Hosting) that plays the engine's part: object registry, scenes, prefabs, the frame loop, input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Hosting
{
	public static class Engine
	{
		// every error line logged (Debug.LogError, exceptions in game messages); cleared by Reset
		public static List<string> Errors = new List<string>();

		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static int s_deferDepth;     // > 0 while a scene builder runs: Awake/OnEnable wait until it is done
		internal static int s_prefabDepth;    // > 0 while a prefab template is built: its objects are not live
		static List<Object> destroyQueue = new List<Object>();
		static List<KeyValuePair<Object, double>> delayedDestroy = new List<KeyValuePair<Object, double>>();
		static GameObject mouseTarget;

		internal class PendingLoad
		{
			public string name;
			public List<AsyncOperation> ops = new List<AsyncOperation>();
		}
		internal static PendingLoad s_pendingLoad;

		static string currentScene = "";
		static bool quitRequested;
		internal static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");

		public static NetworkReachability Reachability { get; set; } = NetworkReachability.NotReachable;
		public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string CurrentScene { get { return currentScene; } }
		public static int FrameCount { get { return Time.s_frameCount; } }
		public static bool QuitRequested { get { return quitRequested; } }

		// ---- set-up ----

		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && (object)go.m_transform.m_parent == null) DestroyNow(go);
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			foreach (GameObject go in prefabs.Values) go.m_destroyed = true;
			s_objects.Clear();
			s_behaviours.Clear();
			Scheduler.Clear();
			Physics.ClearContacts();
			destroyQueue.Clear();
			delayedDestroy.Clear();
			prefabs.Clear();
			mouseTarget = null;
			s_pendingLoad = null;
			s_deferDepth = 0;
			s_prefabDepth = 0;
			currentScene = "";
			quitRequested = false;
			Time.Reset();
			Input.Reset();
			Errors.Clear();
			s_persistentDataPath = Path.GetFullPath(persistentDataPath);
			Directory.CreateDirectory(s_persistentDataPath);
			PlayerPrefs.LoadFrom(s_persistentDataPath);
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			prefabBuilders[path] = build;
			prefabs.Remove(path);
		}

		public static void Seed(int seed)
		{
			Random.InitState(seed);
		}

		// The template registered under that path, built on first use; null when none is registered.
		internal static GameObject GetPrefab(string path)
		{
			GameObject go;
			if (prefabs.TryGetValue(path, out go) && !go.m_destroyed) return go;
			Func<GameObject> build;
			if (!prefabBuilders.TryGetValue(path, out build)) return null;
			s_prefabDepth++;
			try
			{
				go = build();
			}
			finally
			{
				s_prefabDepth--;
			}
			prefabs[path] = go;
			return go;
		}

		// ---- scenes ----

		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				// Unity only logs this error and carries on; this host also throws, while
				// RequestLoad below only logs.
				throw new InvalidOperationException("scene not registered: " + name);
			}
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && (object)go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad) DestroyNow(go);
			Compact();
			currentScene = name;
			Time.s_levelLoadTime = Time.s_time;
			s_deferDepth++;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_deferDepth--;
			}
			if (s_deferDepth == 0) AwakeNew();
		}

		internal static void RequestLoad(string name, AsyncOperation op)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (s_pendingLoad == null) s_pendingLoad = new PendingLoad();
			s_pendingLoad.name = name;
			if (op != null) s_pendingLoad.ops.Add(op);
		}

		// ---- the frame loop ----

		public static void Step()
		{
			Time.BeginFrame();
			if (s_pendingLoad != null)
			{
				PendingLoad p = s_pendingLoad;
				s_pendingLoad = null;
				LoadScene(p.name);
				foreach (AsyncOperation op in p.ops) op.m_done = true;
			}
			StartPass();
			MouseEvents();
			// FixedUpdate runs at most once per Step, and not at all while timeScale is 0; Unity
			// runs it zero or more times per frame to keep pace with its fixed timestep.
			if (Time.s_timeScale > 0f) RunMessage("FixedUpdate");
			RunMessage("Update");
			Scheduler.RunInvokes();
			Scheduler.RunCoroutines();
			RunMessage("LateUpdate");
			Physics.StepContacts();
			ProcessDestroys();
			Time.EndFrame();
			Input.EndFrame();
			Compact();
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * 60.0);
			for (int i = 0; i < frames; i++) Step();
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			int frames = (int)Math.Round(maxSeconds * 60.0);
			for (int i = 0; i < frames; i++)
			{
				if (done()) return true;
				Step();
			}
			return done();
		}

		static void StartPass()
		{
			for (int round = 0; round < 10; round++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (mb.m_started || !mb.m_awoken || !Runs(mb)) continue;
					mb.m_started = true;
					any = true;
					Messages.Call(mb, "Start", null, false);
				}
				if (!any) break;
			}
		}

		static bool Runs(MonoBehaviour mb)
		{
			GameObject go = mb.m_gameObject;
			return !mb.m_destroyed && mb.m_enabled && go.m_live && !go.m_destroyed && go.activeInHierarchy;
		}

		static void RunMessage(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_started || !Runs(mb) || !Messages.Has(mb.GetType(), message)) continue;
				Messages.Call(mb, message, null, false);
			}
		}

		static void SendToScripts(GameObject go, string message)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && Runs(mb)) Messages.Call(mb, message, null, false);
			}
		}

		// OnMouseDown / OnMouseUp for the collider under the first finger (or mouse), as the engine does.
		static void MouseEvents()
		{
			// Only OnMouseDown, OnMouseUp and OnMouseUpAsButton are sent; Unity also sends
			// OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseDrag, which scripts never receive
			// here.
			if (Input.s_mouseDownFrame == Time.s_frameCount)
			{
				mouseTarget = PickUnderMouse();
				if ((object)mouseTarget != null) SendToScripts(mouseTarget, "OnMouseDown");
			}
			if (Input.s_mouseUpFrame == Time.s_frameCount && (object)mouseTarget != null)
			{
				GameObject target = mouseTarget;
				mouseTarget = null;
				if (!target.m_destroyed)
				{
					SendToScripts(target, "OnMouseUp");
					if (ReferenceEquals(PickUnderMouse(), target)) SendToScripts(target, "OnMouseUpAsButton");
				}
			}
		}

		static GameObject PickUnderMouse()
		{
			List<Camera> cams = new List<Camera>(Camera.Live());
			List<Camera> sorted = new List<Camera>();
			foreach (Camera c in cams) { int i = 0; while (i < sorted.Count && sorted[i].depth >= c.depth) i++; sorted.Insert(i, c); }
			foreach (Camera cam in sorted)
			{
				Ray ray = cam.ScreenPointToRay(Input.s_mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, cam.farClipPlane, cam.cullingMask & ~(1 << 2))) return hit.collider.gameObject;
			}
			return null;
		}

		static void ProcessDestroys()
		{
			for (int i = 0; i < delayedDestroy.Count; i++)
			{
				if (delayedDestroy[i].Value <= Time.s_time + 1e-6)
				{
					Object o = delayedDestroy[i].Key;
					if (!o.m_destroyQueued)
					{
						o.m_destroyQueued = true;
						destroyQueue.Add(o);
					}
					delayedDestroy.RemoveAt(i);
					i--;
				}
			}
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		static void Compact()
		{
			s_objects.RemoveAll(g => g.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
		}

		// ---- objects ----

		public static IEnumerable<GameObject> AllObjects
		{
			get
			{
				List<GameObject> list = new List<GameObject>();
				foreach (GameObject go in s_objects) if (!go.m_destroyed) list.Add(go);
				return list;
			}
		}

		internal static IEnumerable<GameObject> LiveObjects
		{
			get
			{
				for (int i = 0; i < s_objects.Count; i++)
					if (!s_objects[i].m_destroyed) yield return s_objects[i];
			}
		}

		public static GameObject Find(string name, bool activeOnly)
		{
			foreach (GameObject go in LiveObjects)
				if (go.name == name && (!activeOnly || go.activeInHierarchy)) return go;
			return null;
		}

		internal static IEnumerable<Object> FindLiveObjects(Type type)
		{
			foreach (GameObject go in LiveObjects)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void CollectSubtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.m_transform.m_children) CollectSubtree(t.m_gameObject, list);
		}

		// A new object (with its children) joins the game; Awake/OnEnable now when it is active.
		internal static void RegisterNew(GameObject root)
		{
			if (s_prefabDepth > 0) return;
			List<GameObject> sub = new List<GameObject>();
			CollectSubtree(root, sub);
			foreach (GameObject g in sub)
			{
				if (g.m_live) continue;
				g.m_live = true;
				s_objects.Add(g);
				foreach (Component c in g.m_components)
					if (c is MonoBehaviour) s_behaviours.Add((MonoBehaviour)c);
			}
			if (s_deferDepth > 0) return;
			foreach (GameObject g in sub)
				if (!g.m_destroyed && g.activeInHierarchy) SendActivated(g, true);
		}

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.m_gameObject;
			MonoBehaviour mb = c as MonoBehaviour;
			if (!go.m_live || (object)mb == null) return;
			s_behaviours.Add(mb);
			if (s_deferDepth > 0 || !go.activeInHierarchy) return;
			mb.m_awoken = true;
			Messages.Call(mb, "Awake", null, false);
			if (!mb.m_destroyed && mb.m_enabled && go.activeInHierarchy) Messages.Call(mb, "OnEnable", null, false);
		}

		static void AwakeNew()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.activeInHierarchy) SendActivated(go, true);
		}

		// The object became active in the hierarchy: Awake (first time) and OnEnable to its scripts.
		internal static void SendActivated(GameObject go, bool onlyNew)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_destroyed) continue;
				if (!go.activeInHierarchy) return;
				if (!mb.m_awoken)
				{
					if (s_deferDepth > 0) continue;
					mb.m_awoken = true;
					Messages.Call(mb, "Awake", null, false);
					if (!mb.m_destroyed && mb.m_enabled && go.activeInHierarchy) Messages.Call(mb, "OnEnable", null, false);
				}
				else if (!onlyNew && mb.m_enabled)
				{
					Messages.Call(mb, "OnEnable", null, false);
				}
			}
		}

		// The object stopped being active in the hierarchy: OnDisable, and its coroutines end.
		internal static void SendDeactivated(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_destroyed) continue;
				if (mb.m_awoken && mb.m_enabled) Messages.Call(mb, "OnDisable", null, false);
				Scheduler.StopAll(mb);
			}
		}

		// Runs a change of parent and sends the activation messages it causes.
		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			if (!go.m_live || go.m_destroyed)
			{
				change();
				return;
			}
			List<GameObject> sub = new List<GameObject>();
			CollectSubtree(go, sub);
			bool[] was = new bool[sub.Count];
			for (int i = 0; i < sub.Count; i++) was[i] = sub[i].activeInHierarchy;
			change();
			for (int i = 0; i < sub.Count; i++)
			{
				bool now = sub[i].activeInHierarchy;
				if (now == was[i] || sub[i].m_destroyed) continue;
				if (now) SendActivated(sub[i], false);
				else SendDeactivated(sub[i]);
			}
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (t > 0f)
			{
				delayedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_time + t));
				return;
			}
			if (obj.m_destroyQueued) return;
			obj.m_destroyQueued = true;
			destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				List<GameObject> sub = new List<GameObject>();
				CollectSubtree(go, sub);
				if (go.m_live)
				{
					foreach (GameObject g in sub)
					{
						bool active = g.activeInHierarchy;
						foreach (Component c in g.m_components.ToArray())
						{
							MonoBehaviour mb = c as MonoBehaviour;
							if ((object)mb != null && !mb.m_destroyed && mb.m_awoken && mb.m_enabled && active) Messages.Call(mb, "OnDisable", null, false);
						}
					}
					foreach (GameObject g in sub)
					{
						foreach (Component c in g.m_components.ToArray())
						{
							MonoBehaviour mb = c as MonoBehaviour;
							if ((object)mb != null && !mb.m_destroyed && mb.m_awoken) Messages.Call(mb, "OnDestroy", null, false);
						}
					}
				}
				Transform parent = go.m_transform.m_parent;
				if ((object)parent != null) parent.m_children.Remove(go.m_transform);
				foreach (GameObject g in sub)
				{
					g.m_destroyed = true;
					foreach (Component c in g.m_components)
					{
						c.m_destroyed = true;
						if (c is MonoBehaviour) Scheduler.Forget((MonoBehaviour)c);
					}
				}
				if (ReferenceEquals(mouseTarget, go)) mouseTarget = null;
				return;
			}
			Component comp = obj as Component;
			if ((object)comp != null)
			{
				// Unity logs an error when asked to destroy a Transform; here the request is
				// dropped without any message.
				if (comp is Transform) return;
				GameObject owner = comp.m_gameObject;
				MonoBehaviour mb = comp as MonoBehaviour;
				if ((object)mb != null && (object)owner != null && owner.m_live)
				{
					if (mb.m_awoken && mb.m_enabled && owner.activeInHierarchy) Messages.Call(mb, "OnDisable", null, false);
					if (mb.m_awoken && !mb.m_destroyed) Messages.Call(mb, "OnDestroy", null, false);
				}
				comp.m_destroyed = true;
				if ((object)owner != null) owner.m_components.Remove(comp);
				if ((object)mb != null) Scheduler.Forget(mb);
				return;
			}
			obj.m_destroyed = true;
		}

		internal static void DoQuit()
		{
			quitRequested = true;
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				GameObject go = mb.m_gameObject;
				if (mb.m_destroyed || !go.m_live || go.m_destroyed || !go.activeInHierarchy) continue;
				Messages.Call(mb, "OnApplicationQuit", null, false);
			}
			PlayerPrefs.Save();
		}

		// ---- where to touch ----

		// Screen position of go's collider centre (else its position) seen through the camera whose raycast reaches it.
		public static Vector3 ScreenPointOf(GameObject go)
		{
			Vector3 target = go.transform.position;
			Collider col = go.GetComponent<Collider>();
			bool hasCollider = col != null && col.m_enabled;
			if (hasCollider) target = col.bounds.center;
			List<Camera> ordered = new List<Camera>();
			foreach (Camera c in Camera.Live()) if (c.m_gameObject.m_layer == go.m_layer) ordered.Add(c);
			Camera main = Camera.main;
			if (main != null && !ordered.Contains(main)) ordered.Add(main);
			foreach (Camera c in Camera.Live()) if (!ordered.Contains(c)) ordered.Add(c);
			bool haveFallback = false;
			Vector3 fallback = Vector3.zero;
			foreach (Camera cam in ordered)
			{
				Vector3 sp = cam.WorldToScreenPoint(target);
				if (sp.z <= 0f || sp.x < 0f || sp.y < 0f || sp.x > Screen.width || sp.y > Screen.height) continue;
				if (!haveFallback)
				{
					fallback = sp;
					haveFallback = true;
				}
				if (!hasCollider) return sp;
				RaycastHit hit;
				if (Physics.Raycast(cam.ScreenPointToRay(sp), out hit, float.PositiveInfinity, 1 << go.m_layer) && ReferenceEquals(hit.collider.m_gameObject, go))
					return sp;
			}
			if (haveFallback) return fallback;
			return main != null ? main.WorldToScreenPoint(target) : Vector3.zero;
		}
	}

	public static class HostInput
	{
		public static void TouchDown(Vector2 screenPos) { AddTouch(0, screenPos); }
		public static void TouchMove(Vector2 screenPos) { MoveTouch(0, screenPos); }
		public static void TouchUp() { RemoveTouch(0); }

		// The first finger (id 0) also drives the mouse, as on a device.
		public static void AddTouch(int fingerId, Vector2 pos)
		{
			Input.s_touches.RemoveAll(t => t.fingerId == fingerId);
			Input.TouchState s = new Input.TouchState();
			s.fingerId = fingerId;
			s.position = pos;
			s.framePosition = pos;
			s.beganFrame = Time.s_frameCount;
			Input.s_touches.Add(s);
			if (fingerId == 0)
			{
				Input.s_mousePosition = new Vector3(pos.x, pos.y, 0f);
				Input.s_mouseDownFrame = Time.s_frameCount;
			}
		}

		public static void MoveTouch(int fingerId, Vector2 pos)
		{
			foreach (Input.TouchState s in Input.s_touches)
				if (s.fingerId == fingerId) s.position = pos;
			if (fingerId == 0) Input.s_mousePosition = new Vector3(pos.x, pos.y, 0f);
		}

		public static void RemoveTouch(int fingerId)
		{
			int removed = Input.s_touches.RemoveAll(t => t.fingerId == fingerId);
			if (fingerId == 0 && removed > 0) Input.s_mouseUpFrame = Time.s_frameCount;
		}

		public static void KeyDown(KeyCode key)
		{
			if (Input.s_keysHeld.Add(key)) Input.s_keyDownFrame[key] = Time.s_frameCount;
		}

		public static void KeyUp(KeyCode key)
		{
			Input.s_keysHeld.Remove(key);
		}

		public static void SetAxis(string name, float value)
		{
			Input.s_axes[name] = value;
		}

		public static void SetAcceleration(Vector3 value)
		{
			Input.s_acceleration = value;
		}

		public static void SetJoystickNames(string[] names)
		{
			Input.s_joystickNames = names;
		}
	}
}
