// Stand-in for the Unity engine: Bounds, Ray, Matrix4x4, LayerMask, Resolution.
namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } }
		public Vector3 size { get { return m_Extents * 2f; } }
		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } }
		public Vector3 direction { get { return m_Direction; } }
	}

	// Only ever handed to a material, and nothing draws, so it keeps nothing.
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		// Translation * rotation * scale, as Unity's SetTRS.
		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float x = q.x, y = q.y, z = q.z, w = q.w;
			m00 = (1f - 2f * (y * y + z * z)) * s.x; m01 = 2f * (x * y - z * w) * s.y; m02 = 2f * (x * z + y * w) * s.z; m03 = pos.x;
			m10 = 2f * (x * y + z * w) * s.x; m11 = (1f - 2f * (x * x + z * z)) * s.y; m12 = 2f * (y * z - x * w) * s.z; m13 = pos.y;
			m20 = 2f * (x * z - y * w) * s.x; m21 = 2f * (y * z + x * w) * s.y; m22 = (1f - 2f * (x * x + y * y)) * s.z; m23 = pos.z;
			m30 = 0f; m31 = 0f; m32 = 0f; m33 = 1f;
		}
	}

	public struct LayerMask
	{
		int m_Mask;

		public int value { get { return m_Mask; } }

		/// <summary>
		/// Only int to LayerMask converts here; Unity also converts a LayerMask back to int
		/// implicitly, which this stub lacks, so callers read value instead.
		/// </summary>
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}
}
