// Stand-in for the Unity engine: UnityEngine.Transform (parent/child tree; local and world position, rotation, scale).
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Transform, this class doesn't implement IEnumerable, so foreach over a
	/// transform to visit its children doesn't compile; childCount and GetChild do that here.
	/// </summary>
	public class Transform : Component
	{
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		internal Transform() { }

		// ---- tree ----

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value); }
		}

		// The world position, rotation and scale stay as they were.
		void SetParent(Transform newParent)
		{
			if (ReferenceEquals(newParent, m_parent)) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			Engine.ChangeHierarchy(m_gameObject, delegate
			{
				if ((object)m_parent != null) m_parent.m_children.Remove(this);
				m_parent = newParent;
				if ((object)newParent != null) newParent.m_children.Add(this);
			});
			position = pos;
			rotation = rot;
			Vector3 ps = (object)m_parent == null ? Vector3.one : m_parent.lossyScale;
			m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException here, where
			// Unity throws a UnityException for a child out of bounds.
			return m_children[index];
		}

		// The direct child with that name.
		public Transform Find(string name)
		{
			// Only direct children are matched, by exact name: a name with '/' is not split,
			// whereas Unity's Find treats it as a path down the hierarchy.
			foreach (Transform c in m_children)
				if (c.name == name) return c;
			return null;
		}

		// ---- local values ----

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				if ((object)m_parent == null) return m_localScale;
				return Vector3.Scale(m_parent.lossyScale, m_localScale);
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		// ---- conversions ----

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_localRotation * Vector3.Scale(m_localScale, position) + m_localPosition;
			return (object)m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)m_parent == null ? position : m_parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		// ---- movement ----

		public void Translate(Vector3 translation)
		{
			position = position + TransformDirection(translation);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z));
		}

		public void Rotate(Vector3 eulerAngles)
		{
			m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		public void Rotate(Vector3 axis, float angle)
		{
			m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f) return;
			rotation = Quaternion.LookRotation(dir, Vector3.up);
		}
	}
}
