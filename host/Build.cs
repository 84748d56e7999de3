// Helpers that keep the host's scene builders short: objects made in code as the scene files would hold
// them, and every still-null serialised field filled the way Unity's serialisation leaves it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Hosting;
using Object = UnityEngine.Object;

namespace Host
{
	public static class Build
	{
		/// <summary>A new object under parent (or the scene root) with the given components.</summary>
		public static GameObject Object(string name, Transform parent = null, params Type[] components)
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			foreach (Type type in components) go.AddComponent(type);
			return go;
		}

		/// <summary>A new inactive object with component T; Awake waits for SetActive(true), so the fields can be set first.</summary>
		public static T Inactive<T>(string name, Transform parent = null) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.parent = parent;
			return go.AddComponent<T>();
		}

		/// <summary>An active child at the given local position (its parent's place by default).</summary>
		public static GameObject Child(string name, Transform parent, Vector3 localPosition = default(Vector3))
		{
			GameObject go = Object(name, parent);
			go.transform.localPosition = localPosition;
			return go;
		}

		/// <summary>A sprite at its parent's place.</summary>
		public static GameObject Sprite(string name, Transform parent)
		{
			GameObject go = Child(name, parent);
			go.AddComponent<SpriteRenderer>();
			return go;
		}

		/// <summary>A text (with the renderer it draws with) at its parent's place.</summary>
		public static TextMesh Text(string name, Transform parent)
		{
			GameObject go = Child(name, parent);
			go.AddComponent<MeshRenderer>();
			return go.AddComponent<TextMesh>();
		}

		/// <summary>A touchable square box on the given layer: what a Touchable or OnMouseDown needs to be hit.</summary>
		public static GameObject Box(GameObject go, float size, int layer)
		{
			go.layer = layer;
			go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1f);
			return go;
		}

		/// <summary>A Button or a Button subclass (control + methodName, as the scene wires them) at a world position,
		/// with a touch box of size units on the given layer.</summary>
		public static T Button<T>(string name, Transform parent, MonoBehaviour control, string method, Vector3 position, float size, int layer) where T : Button
		{
			GameObject go = Object(name, parent);
			go.SetActive(false);
			go.transform.position = position;
			Box(go, size, layer);
			T button = go.AddComponent<T>();
			button.control = control;
			button.methodName = method;
			// Left unset in the scenes: the button shrinks itself (a placeholder would be an inactive object whose tween never ends).
			button.activeObject = go;
			Fill(button);
			go.SetActive(true);
			return button;
		}

		/// <summary>
		/// Fills every still-null serialised field of the component: strings empty, lists and arrays empty (or of the
		/// size given as "field", n), [Serializable] classes new, art a blank placeholder, a Component or GameObject a
		/// new child placeholder (GameObjects inactive, as popups are kept), and a game script the scene's object of
		/// that type when there is one.
		/// </summary>
		public static T Fill<T>(T component, params object[] sizes) where T : Component
		{
			Dictionary<string, int> size = new Dictionary<string, int>();
			for (int i = 0; i + 1 < sizes.Length; i += 2) size[(string)sizes[i]] = (int)sizes[i + 1];
			FillObject(component, component.transform, size, 0);
			return component;
		}

		static void FillObject(object target, Transform owner, Dictionary<string, int> size, int depth)
		{
			for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialised(field) || field.GetValue(target) != null) continue;
					int n;
					object value = size.TryGetValue(field.Name, out n) ? Array(field.FieldType, field.Name, n, owner, depth)
						: Value(field.FieldType, field.Name, owner, depth);
					if (value != null) field.SetValue(target, value);
				}
			}
		}

		static bool Serialised(FieldInfo field)
		{
			return field.IsPublic && !field.IsInitOnly && !field.IsLiteral && !field.IsNotSerialized;
		}

		static object Array(Type type, string name, int n, Transform owner, int depth)
		{
			if (type.IsArray)
			{
				System.Array array = System.Array.CreateInstance(type.GetElementType(), n);
				for (int i = 0; i < n; i++) array.SetValue(Value(type.GetElementType(), name + i, owner, depth), i);
				return array;
			}
			IList list = (IList)Activator.CreateInstance(type);
			Type element = type.GetGenericArguments()[0];
			for (int i = 0; i < n; i++) list.Add(Value(element, name + i, owner, depth));
			return list;
		}

		/// <summary>The placeholder for one field of the given type.</summary>
		static object Value(Type type, string name, Transform owner, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))) return Array(type, name, 0, owner, depth);
			if (type == typeof(GameObject))
			{
				GameObject go = Object(name, owner);
				go.SetActive(false);
				return go;
			}
			if (type == typeof(Transform)) return Object(name, owner).transform;
			if (typeof(MonoBehaviour).IsAssignableFrom(type))
			{
				// A game script is never made up: it is the scene's own object of that type, or stays null.
				return Engine.AllObjects.Select(o => o.GetComponent(type)).FirstOrDefault(c => c != null);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				Type concrete = type == typeof(Renderer) ? typeof(MeshRenderer) : type == typeof(Collider) ? typeof(BoxCollider) : type;
				if (concrete.IsAbstract) return null;
				return Object(name, owner).AddComponent(concrete);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
				Object asset = (Object)Activator.CreateInstance(type);
				asset.name = name;
				return asset;
			}
			if (depth < 3 && type.IsClass && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && type.Assembly != typeof(object).Assembly)
			{
				object inner = Activator.CreateInstance(type);
				FillObject(inner, owner, new Dictionary<string, int>(), depth + 1);
				return inner;
			}
			return null;
		}
	}
}
