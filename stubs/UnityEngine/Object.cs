// Stand-in for the Unity engine: UnityEngine.Object (base of every engine object: name, Destroy, Instantiate, null semantics).
#pragma warning disable SYSLIB0050 // [NonSerialized] and [Serializable] decide what Instantiate copies, as in the engine
using System;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public class Object
	{
		string m_name = "";
		internal bool m_destroyed;
		internal bool m_destroyQueued;
		internal int m_id;                    // creation order
		static int s_nextId;

		public Object()
		{
			m_id = ++s_nextId;
		}

		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null && (object)c.m_gameObject != null) return c.m_gameObject.name;
				return m_name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && (object)c.m_gameObject != null) c.m_gameObject.name = value;
				else m_name = value ?? "";
			}
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && o == null) return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.m_destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			GameObject owner = obj as GameObject;
			if ((object)owner == null && obj is Component) owner = ((Component)obj).m_gameObject;
			if ((object)owner != null && !owner.m_live)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			Engine.QueueDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).m_gameObject;
			if ((object)go == null) return;
			// Unity applies DontDestroyOnLoad only to root objects and logs a warning for any
			// other object, while this stub silently flags the root of whatever object it is
			// given, so the whole hierarchy is kept.
			go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			// A null original is not checked here: Cloner.Clone then fails with a
			// NullReferenceException, where Unity throws an ArgumentException saying the object to
			// instantiate is null.
			return Cloner.Clone(original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original);
		}

		internal Object ShallowCopy()
		{
			Object o = (Object)MemberwiseClone();
			o.m_destroyed = false;
			o.m_destroyQueued = false;
			o.m_id = ++s_nextId;
			return o;
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object o in Engine.FindLiveObjects(typeof(T)))
				return (T)o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindLiveObjects(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}
}

namespace UnityEngine
{
	// Copies objects for Object.Instantiate: a GameObject with its children and components; references
	// to anything inside the copied hierarchy are pointed at the copy.
	internal static class Cloner
	{
		const System.Reflection.BindingFlags FieldFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
		static readonly System.Reflection.MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

		internal static Object Clone(Object original)
		{
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)comp != null) go = comp.m_gameObject;
			if ((object)go == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CreateCopies(go, null, map);
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
			{
				if (kv.Key is Component) CopyComponent((Component)kv.Key, (Component)kv.Value, map);
			}
			root.name = go.name + "(Clone)";
			Transform t = root.transform;
			t.m_localScale = go.transform.m_localScale;
			t.m_localPosition = go.transform.position;
			t.m_localRotation = go.transform.rotation;
			Engine.RegisterNew(root);
			if ((object)comp != null) return (Object)map[comp];
			return root;
		}

		static GameObject CreateCopies(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name, true);
			map[src] = dst;
			dst.m_tag = src.m_tag;
			dst.m_layer = src.m_layer;
			dst.m_activeSelf = src.m_activeSelf;
			if ((object)parent != null)
			{
				dst.transform.m_parent = parent;
				parent.m_children.Add(dst.transform);
			}
			foreach (Component c in src.m_components)
			{
				if (c is Transform)
				{
					map[c] = dst.transform;
					continue;
				}
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_gameObject = dst;
				dst.m_components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.m_children)
				CreateCopies(child.gameObject, dst.transform, map);
			return dst;
		}

		static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
		{
			Transform st = src as Transform;
			if ((object)st != null)
			{
				Transform dt = (Transform)dst;
				dt.m_localPosition = st.m_localPosition;
				dt.m_localRotation = st.m_localRotation;
				dt.m_localScale = st.m_localScale;
				return;
			}
			Behaviour sb = src as Behaviour;
			if ((object)sb != null) ((Behaviour)dst).m_enabled = sb.m_enabled;
			bool stub = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (System.Reflection.FieldInfo f in t.GetFields(FieldFlags))
				{
					if (stub)
					{
						f.SetValue(dst, CopyStub(f.GetValue(src), map));
					}
					else if (IsSerializedField(f))
					{
						f.SetValue(dst, CopySerialized(f.GetValue(src), map, 0));
					}
				}
			}
		}

		static bool IsSerializedField(System.Reflection.FieldInfo f)
		{
			// For script types only public fields count as serialized, so private fields marked
			// with SerializeField keep their constructor values on the clone, whereas Unity copies
			// them.
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !f.IsPublic) return false;
			return IsSerializableType(f.FieldType, 0);
		}

		static bool IsSerializableType(Type t, int depth)
		{
			if (depth > 2) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType) return false;
			if (t.Assembly == typeof(Object).Assembly) return true;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsSerializable;
		}

		static object CopySerialized(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null) return null;
			Type t = value.GetType();
			if (value is Object)
			{
				object m;
				return map.TryGetValue(value, out m) ? m : value;
			}
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
			if (t.Assembly == typeof(Object).Assembly) return CopyStub(value, map);
			if (depth > 7) return null;
			Array arr = value as Array;
			if (arr != null)
			{
				Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) na.SetValue(CopySerialized(arr.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList src = (System.Collections.IList)value;
				System.Collections.IList nl = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (object e in src) nl.Add(CopySerialized(e, map, depth + 1));
				return nl;
			}
			if (!IsSerializableType(t, 0)) return value;
			object copy;
			if (t.IsValueType) copy = value; // boxed copy made by GetValue; fields fixed below
			else if (t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) copy = Activator.CreateInstance(t, true);
			else copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
			{
				foreach (System.Reflection.FieldInfo f in bt.GetFields(FieldFlags))
				{
					if (IsSerializedField(f)) f.SetValue(copy, CopySerialized(f.GetValue(value), map, depth + 1));
				}
			}
			return copy;
		}

		static object CopyStub(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			Type t = value.GetType();
			if (t.IsValueType || value is string || value is Delegate || value is Type) return value;
			object m;
			if (map.TryGetValue(value, out m)) return m;
			if (value is Object) return value;
			Array arr = value as Array;
			if (arr != null)
			{
				Array na = (Array)arr.Clone();
				map[value] = na;
				if (!t.GetElementType().IsValueType)
					for (int i = 0; i < arr.Length; i++) na.SetValue(CopyStub(arr.GetValue(i), map), i);
				return na;
			}
			if (t.Assembly == typeof(Object).Assembly)
			{
				object copy = memberwiseClone.Invoke(value, null);
				map[value] = copy;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (System.Reflection.FieldInfo f in bt.GetFields(FieldFlags))
						if (!f.IsStatic && !f.IsLiteral) f.SetValue(copy, CopyStub(f.GetValue(value), map));
				return copy;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				object copy = Activator.CreateInstance(t, value);
				map[value] = copy;
				return copy;
			}
			return value;
		}
	}
}
