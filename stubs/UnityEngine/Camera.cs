// Stand-in for the Unity engine: UnityEngine.Camera (projection maths between screen and world; draws nothing).
using System;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		const float near = 0.3f;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }

		// width / height of the screen
		float aspect { get { return (float)Screen.width / Screen.height; } }

		// The enabled, active camera tagged "MainCamera" (else the first enabled, active camera).
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Live())
				{
					if (c.m_gameObject.m_tag == "MainCamera") return c;
					if ((object)first == null) first = c;
				}
				return first;
			}
		}

		// Nothing renders here, so the camera "currently rendering" is the main one.
		public static Camera current { get { return main; } }

		public static Camera[] allCameras { get { return new List<Camera>(Live()).ToArray(); } }

		internal static IEnumerable<Camera> Live()
		{
			foreach (GameObject go in Engine.LiveObjects)
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				foreach (Component comp in go.m_components)
				{
					Camera c = comp as Camera;
					if ((object)c != null && !c.m_destroyed && c.m_enabled) yield return c;
				}
			}
		}

		// ---- projections. Screen (0,0) is bottom-left, (Screen.width, Screen.height) top-right; z is the distance along the view direction. ----

		// Camera-space point (x right, y up, z forward) for a screen point at depth z.
		Vector3 ScreenToLocal(Vector3 p)
		{
			float nx = p.x / Screen.width - 0.5f;
			float ny = p.y / Screen.height - 0.5f;
			if (orthographic)
				return new Vector3(nx * 2f * orthographicSize * aspect, ny * 2f * orthographicSize, p.z);
			float tanHalf = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			return new Vector3(nx * 2f * tanHalf * aspect * p.z, ny * 2f * tanHalf * p.z, p.z);
		}

		Vector3 LocalToScreen(Vector3 l)
		{
			if (orthographic)
				return new Vector3((l.x / (2f * orthographicSize * aspect) + 0.5f) * Screen.width, (l.y / (2f * orthographicSize) + 0.5f) * Screen.height, l.z);
			float tanHalf = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float z = l.z == 0f ? 1e-6f : l.z;
			return new Vector3((l.x / z / (2f * tanHalf * aspect) + 0.5f) * Screen.width, (l.y / z / (2f * tanHalf) + 0.5f) * Screen.height, l.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			return t.position + t.rotation * ScreenToLocal(position);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			return LocalToScreen(Quaternion.Inverse(t.rotation) * (position - t.position));
		}

		// A ray from the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Quaternion r = t.rotation;
			if (orthographic)
			{
				Vector3 l = ScreenToLocal(new Vector3(position.x, position.y, near));
				return new Ray(t.position + r * l, r * Vector3.forward);
			}
			Vector3 dir = ScreenToLocal(new Vector3(position.x, position.y, 1f));
			return new Ray(t.position + r * (dir * near), r * dir);
		}
	}
}
