// Stand-in for the Unity engine: renderers, materials, meshes, sprites, text meshes, particle systems (they hold their values and draw nothing).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials;

		public bool enabled { get; set; } = true;

		// The materials as assigned (shared with other renderers); a blank one until something is assigned.
		public Material[] sharedMaterials
		{
			get
			{
				if (m_Materials == null) m_Materials = new Material[] { new Material() };
				return m_Materials;
			}
			set { m_Materials = value ?? new Material[0]; }
		}

		public Material sharedMaterial
		{
			get { Material[] m = sharedMaterials; return m.Length > 0 ? m[0] : null; }
			set { SetSlot(0, value); }
		}

		// This renderer's own copy of its first material, made on first use, as the engine does.
		public Material material
		{
			get { return OwnCopy(0); }
			set { SetSlot(0, value); if (value != null) value.owner = this; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[sharedMaterials.Length];
				for (int i = 0; i < result.Length; i++) result[i] = OwnCopy(i);
				return result;
			}
			set
			{
				m_Materials = (Material[])(value ?? new Material[0]).Clone();
				for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) m_Materials[i].owner = this;
			}
		}

		// A box at the object's position, as large as its world scale.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, transform.lossyScale); }
		}

		Material OwnCopy(int index)
		{
			Material[] m = sharedMaterials;
			if (index >= m.Length) { SetSlot(index, null); m = m_Materials; }
			Material current = m[index];
			if (current != null && object.ReferenceEquals(current.owner, this)) return current;
			Material copy = current != null ? new Material(current) : new Material();
			copy.name = (current != null ? current.name : "Default-Material") + " (Instance)";
			copy.owner = this;
			SetSlot(index, copy);
			return copy;
		}

		void SetSlot(int index, Material value)
		{
			// a fresh array, so a copied renderer that shares the array is not changed too
			Material[] old = sharedMaterials;
			Material[] m = new Material[System.Math.Max(old.Length, index + 1)];
			System.Array.Copy(old, m, old.Length);
			m[index] = value;
			m_Materials = m;
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
		public Mesh mesh { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		public float emissionRate { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// This filter's own copy of the mesh, made on first use.
		public Mesh mesh
		{
			get
			{
				Mesh m = sharedMesh;
				if (m != null && object.ReferenceEquals(m.owner, this)) return m;
				Mesh copy = new Mesh();
				if (m != null) { copy.name = m.name + " Instance"; copy.vertices = m.vertices; }
				copy.owner = this;
				sharedMesh = copy;
				return copy;
			}
			set { if (value != null) value.owner = this; sharedMesh = value; }
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Matrix4x4> matrices = new Dictionary<string, Matrix4x4>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		// the renderer whose own copy this is (see Renderer.material)
		internal Renderer owner;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			matrices = new Dictionary<string, Matrix4x4>(source.matrices);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public Color GetColor(string propertyName) { Color c; colors.TryGetValue(propertyName, out c); return c; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public float GetFloat(string propertyName) { float f; floats.TryGetValue(propertyName, out f); return f; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public Vector4 GetVector(string propertyName) { Vector4 v; vectors.TryGetValue(propertyName, out v); return v; }
		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }
		public Matrix4x4 GetMatrix(string propertyName) { Matrix4x4 m; matrices.TryGetValue(propertyName, out m); return m; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { matrices[propertyName] = matrix; }
		public Texture GetTexture(string propertyName) { Texture t; textures.TryGetValue(propertyName, out t); return t; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; offsets.TryGetValue(propertyName, out v); return v; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; if (!scales.TryGetValue(propertyName, out v)) v = Vector2.one; return v; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
	}

	public class Texture : Object
	{
	}

	public sealed class Sprite : Object
	{
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];

		// the filter whose own copy this is (see MeshFilter.mesh)
		internal MeshFilter owner;

		// a copy in and a copy out, as the engine does
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public bool isReadable { get { return true; } }
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; }
		public TextAlignment alignment { get; set; }
		public float characterSize { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
	}
}
