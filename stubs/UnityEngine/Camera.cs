// Stand-in for the Unity engine: UnityEngine.Camera (projection maths between screen and world; draws nothing).
using System;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		bool m_orthographic;
		float m_orthographicSize = 5f;
		float m_fieldOfView = 60f;
		float m_near = 0.3f;
		float m_far = 1000f;
		float m_aspect = -1f;
		int m_cullingMask = -1;
		float m_depth;
		Color m_backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }
		public bool isOrthoGraphic { get { return m_orthographic; } set { m_orthographic = value; } }
		public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
		public float fieldOfView { get { return m_fieldOfView; } set { m_fieldOfView = value; } }
		public float nearClipPlane { get { return m_near; } set { m_near = value; } }
		public float farClipPlane { get { return m_far; } set { m_far = value; } }
		public int cullingMask { get { return m_cullingMask; } set { m_cullingMask = value; } }
		public float depth { get { return m_depth; } set { m_depth = value; } }
		public Color backgroundColor { get { return m_backgroundColor; } set { m_backgroundColor = value; } }
		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		// width / height of the screen unless set
		public float aspect
		{
			get { return m_aspect > 0f ? m_aspect : (float)Screen.width / Screen.height; }
			set { m_aspect = value; }
		}

		public void ResetAspect()
		{
			m_aspect = -1f;
		}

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
			if (m_orthographic)
				return new Vector3(nx * 2f * m_orthographicSize * aspect, ny * 2f * m_orthographicSize, p.z);
			float tanHalf = (float)Math.Tan(m_fieldOfView * Math.PI / 360.0);
			return new Vector3(nx * 2f * tanHalf * aspect * p.z, ny * 2f * tanHalf * p.z, p.z);
		}

		Vector3 LocalToScreen(Vector3 l)
		{
			if (m_orthographic)
				return new Vector3((l.x / (2f * m_orthographicSize * aspect) + 0.5f) * Screen.width, (l.y / (2f * m_orthographicSize) + 0.5f) * Screen.height, l.z);
			float tanHalf = (float)Math.Tan(m_fieldOfView * Math.PI / 360.0);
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

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		// A ray from the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Quaternion r = t.rotation;
			if (m_orthographic)
			{
				Vector3 l = ScreenToLocal(new Vector3(position.x, position.y, m_near));
				return new Ray(t.position + r * l, r * Vector3.forward);
			}
			Vector3 dir = ScreenToLocal(new Vector3(position.x, position.y, 1f));
			return new Ray(t.position + r * (dir * m_near), r * dir);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			return ScreenPointToRay(ViewportToScreenPoint(position));
		}
	}
}
