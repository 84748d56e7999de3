// Stand-in for the Unity engine: UnityEngine.MonoBehaviour, plus the runtime that finds messages by name and runs coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;

		public MonoBehaviour() { }

		// ---- Invoke ----

		public void Invoke(string methodName, float time)
		{
			Scheduler.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Scheduler.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke(string methodName)
		{
			Scheduler.CancelInvokes(this, methodName);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Scheduler.Start(this, routine, null);
		}

		// The scripts start by name only coroutines without a parameter.
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, false);
			if (m == null || m.GetParameters().Length != 0 || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!Scheduler.CanStart(this)) return null;
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)m.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			return Scheduler.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Scheduler.Stop(this, methodName);
		}

		public void StopAllCoroutines()
		{
			Scheduler.StopAll(this);
		}
	}

	// Finds and calls Unity messages (Awake, Update, OnMouseDown, Invoke targets ...) by name: public or
	// private, declared on the script's class or a base class.
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				cache[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					bool hidden = false;
					foreach (MethodInfo seen in list)
						if (seen.GetParameters().Length == m.GetParameters().Length) hidden = true;   // overridden / hidden by a derived one
					if (!hidden) list.Add(m);
				}
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		// The method that a message with (or without) an argument reaches; null when the script has none.
		internal static MethodInfo Find(Type type, string name, bool withArgument)
		{
			MethodInfo[] c = Candidates(type, name);
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in c)
			{
				if (m.GetParameters().Length == 0) { if (none == null) none = m; }
				else if (one == null) one = m;
			}
			if (withArgument) return one ?? none;
			return none ?? one;
		}

		internal static bool Has(Type type, string name)
		{
			return Resolve(type, name, false) != null;
		}

		class Target
		{
			public MethodInfo method;
			public Type parameterType;     // null: no parameter
		}

		static readonly Dictionary<(Type, string, bool), Target> targets = new Dictionary<(Type, string, bool), Target>();

		static Target Resolve(Type type, string name, bool withArgument)
		{
			Target t;
			if (targets.TryGetValue((type, name, withArgument), out t)) return t;
			MethodInfo m = Find(type, name, withArgument);
			if (m != null)
			{
				t = new Target();
				t.method = m;
				ParameterInfo[] ps = m.GetParameters();
				t.parameterType = ps.Length == 1 ? ps[0].ParameterType : null;
			}
			targets[(type, name, withArgument)] = t;
			return t;
		}

		// Calls the message; returns whether the script has such a method. Exceptions are logged, as the engine does.
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool withArgument)
		{
			Target t = Resolve(mb.GetType(), name, withArgument || arg != null);
			if (t == null) return false;
			object[] args = null;
			if (t.parameterType != null)
			{
				object a = arg;
				if (a == null && t.parameterType.IsValueType) a = Activator.CreateInstance(t.parameterType);
				args = new object[] { a };
			}
			try
			{
				object result = t.method.Invoke(mb, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && !mb.m_destroyed && Scheduler.CanStart(mb)) Scheduler.Start(mb, routine, name);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}
	}

	// Coroutines and Invoke timers of all scripts.
	internal static class Scheduler
	{
		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string name;
			public double due;
			public float rate;      // < 0: once
			public long order;
			public bool cancelled;
		}

		static List<Coroutine> running = new List<Coroutine>();
		static List<InvokeEntry> invokes = new List<InvokeEntry>();
		static long invokeOrder;

		internal static void Clear()
		{
			foreach (Coroutine c in running) c.m_done = true;
			running.Clear();
			invokes.Clear();
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
		{
			MethodInfo m = Messages.Find(mb.GetType(), name, false);
			if (m == null || m.GetParameters().Length != 0)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			InvokeEntry e = new InvokeEntry();
			e.owner = mb;
			e.name = name;
			e.due = Time.s_time + time;
			e.rate = rate;
			e.order = ++invokeOrder;
			invokes.Add(e);
		}

		internal static void CancelInvokes(MonoBehaviour mb, string name)
		{
			foreach (InvokeEntry e in invokes)
				if (ReferenceEquals(e.owner, mb) && e.name == name) e.cancelled = true;
			invokes.RemoveAll(x => x.cancelled);
		}

		internal static void RunInvokes()
		{
			List<InvokeEntry> due = new List<InvokeEntry>();
			foreach (InvokeEntry e in invokes)
				if (!e.cancelled && e.due <= Time.s_time + 1e-6) due.Add(e);
			due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.order.CompareTo(b.order));
			foreach (InvokeEntry e in due)
			{
				if (e.cancelled) continue;
				if (e.owner.m_destroyed)
				{
					e.cancelled = true;
					continue;
				}
				if (e.rate < 0f) e.cancelled = true;
				else e.due += Math.Max(e.rate, 1e-4f);
				Messages.Call(e.owner, e.name, null, false);
			}
			invokes.RemoveAll(x => x.cancelled || x.owner.m_destroyed);
		}

		// ---- coroutines ----

		internal static bool CanStart(MonoBehaviour mb)
		{
			GameObject go = mb.m_gameObject;
			if (mb.m_destroyed || (object)go == null || !go.m_live || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return false;
			}
			return true;
		}

		internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (!CanStart(mb)) return null;
			Coroutine c = new Coroutine();
			c.m_owner = mb;
			c.m_routine = routine;
			c.m_name = name;
			running.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.m_done) return;        // stopped from inside
			if (!more)
			{
				c.m_done = true;
				return;
			}
			object y = c.m_routine.Current;
			c.m_yieldFrame = Time.s_frameCount;
			c.m_wait = y;
			WaitForSeconds w = y as WaitForSeconds;
			if (w != null) c.m_waitUntil = Time.s_time + w.m_seconds;
			IEnumerator nested = y as IEnumerator;
			if (nested != null)
			{
				Coroutine child = Start(c.m_owner, nested, null);
				c.m_wait = child;
			}
		}

		static bool Ready(Coroutine c)
		{
			if (Time.s_frameCount <= c.m_yieldFrame) return false;
			object y = c.m_wait;
			if (y == null) return true;
			WaitForSeconds w = y as WaitForSeconds;
			if (w != null) return Time.s_time + 1e-6 >= c.m_waitUntil;
			AsyncOperation op = y as AsyncOperation;
			if (op != null) return op.isDone;
			Coroutine nested = y as Coroutine;
			if (nested != null) return nested.m_done;
			// Any other yielded object lets the coroutine go on in the next frame that runs
			// coroutines, whereas in Unity WaitForEndOfFrame and WaitForFixedUpdate resume at
			// other points of the frame loop.
			return true;
		}

		internal static void RunCoroutines()
		{
			Coroutine[] snapshot = running.ToArray();
			foreach (Coroutine c in snapshot)
			{
				if (c.m_done) continue;
				MonoBehaviour mb = c.m_owner;
				if (mb.m_destroyed || !mb.m_gameObject.m_live || !mb.m_gameObject.activeInHierarchy)
				{
					c.m_done = true;
					continue;
				}
				if (Ready(c)) Advance(c);
			}
			running.RemoveAll(x => x.m_done);
		}

		internal static void Stop(MonoBehaviour mb, string name)
		{
			foreach (Coroutine c in running)
				if (ReferenceEquals(c.m_owner, mb) && c.m_name == name) c.m_done = true;
		}

		internal static void StopAll(MonoBehaviour mb)
		{
			foreach (Coroutine c in running)
				if (ReferenceEquals(c.m_owner, mb)) c.m_done = true;
		}

		internal static void Forget(MonoBehaviour mb)
		{
			StopAll(mb);
			foreach (InvokeEntry e in invokes)
				if (ReferenceEquals(e.owner, mb)) e.cancelled = true;
		}
	}
}
