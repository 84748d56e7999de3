// Stand-in for the Unity engine: UnityEngine.GameObject (active state, tag, layer, components, find, messages).
using System;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public enum SendMessageOptions { DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal bool m_activeSelf = true;
		internal string m_tag = "Untagged";
		internal int m_layer;
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_live;                 // part of the running game (prefab templates are not)
		internal bool m_dontDestroyOnLoad;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true)
		{
			Engine.RegisterNew(this);
		}

		// A bare object with its Transform, not yet known to the engine (Instantiate registers it).
		internal GameObject(string name, bool raw)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf) return false;
				Transform p = m_transform.m_parent;
				return (object)p == null || p.m_gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			if (!m_live || m_destroyed)
			{
				m_activeSelf = value;
				return;
			}
			List<GameObject> subtree = new List<GameObject>();
			Engine.CollectSubtree(this, subtree);
			bool[] was = new bool[subtree.Count];
			for (int i = 0; i < subtree.Count; i++) was[i] = subtree[i].activeInHierarchy;
			m_activeSelf = value;
			for (int i = 0; i < subtree.Count; i++)
			{
				GameObject go = subtree[i];
				if (go.m_destroyed) continue;
				bool now = go.activeInHierarchy;
				if (now == was[i]) continue;
				if (now) Engine.SendActivated(go, false);
				else Engine.SendDeactivated(go);
			}
		}

		/// <summary>
		/// Any tag is taken here and null becomes "Untagged"; Unity throws for a tag the project
		/// does not define.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
		/// <summary>
		/// Any int is stored here; Unity takes only layers 0 to 31.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType)) return m_transform;
			foreach (System.Reflection.CustomAttributeData a in System.Reflection.CustomAttributeData.GetCustomAttributes(componentType))
			{
				if (a.AttributeType != typeof(RequireComponentAttribute)) continue;
				Type req = (Type)a.ConstructorArguments[0].Value;
				if (GetComponent(req) == null) AddComponent(req);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (!c.m_destroyed && c is T) list.Add((T)c);
			return list.ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			List<Component> list = new List<Component>();
			Collect(type, false, list, true);
			return list.Count > 0 ? list[0] : null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<Component> list = new List<Component>();
			Collect(typeof(T), includeInactive, list, false);
			T[] result = new T[list.Count];
			for (int i = 0; i < list.Count; i++) result[i] = (T)list[i];
			return result;
		}

		internal void Collect(Type type, bool includeInactive, List<Component> list, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					list.Add(c);
					if (firstOnly) return;
				}
			}
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.m_gameObject.Collect(type, includeInactive, list, firstOnly);
				if (firstOnly && list.Count > 0) return;
			}
		}

		// Unity 4 shortcuts
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// ---- messages ----

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Every caller passes DontRequireReceiver: a message no script takes is no error.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// The options argument is ignored here; Unity with RequireReceiver logs an error when
			// no script takes the message.
			if (!activeInHierarchy) return;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_destroyed) continue;
				Messages.Call(mb, methodName, value, true);
			}
		}

		// ---- finding ----

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag the project does not define just finds nothing here and in
			// FindGameObjectsWithTag; Unity throws for it.
			foreach (GameObject go in Engine.LiveObjects)
				if (go.m_tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.LiveObjects)
				if (go.m_tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
