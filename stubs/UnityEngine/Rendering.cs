// Stand-in for the Unity engine: renderers, materials, meshes, sprites, text meshes, particle systems (they hold their values and draw nothing).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;

		// The material as assigned (shared with other renderers); a blank one until something is assigned.
		public Material sharedMaterial
		{
			get
			{
				if (m_Material == null) m_Material = new Material();
				return m_Material;
			}
		}

		public Material[] sharedMaterials { get { return new Material[] { sharedMaterial }; } }

		// This renderer's own copy of its material, made on first use, as the engine does.
		public Material material
		{
			get
			{
				Material current = sharedMaterial;
				if (object.ReferenceEquals(current.owner, this)) return current;
				Material copy = new Material(current);
				copy.name = current.name + " (Instance)";
				copy.owner = this;
				m_Material = copy;
				return copy;
			}
			set { m_Material = value; if (value != null) value.owner = this; }
		}

		// A box at the object's position, as large as its world scale.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, transform.lossyScale); }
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
	}

	// Nothing draws, so of a material's properties only those the scripts read back are kept (colours, floats).
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();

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
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Color GetColor(string propertyName) { Color c; colors.TryGetValue(propertyName, out c); return c; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public float GetFloat(string propertyName) { float f; floats.TryGetValue(propertyName, out f); return f; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 vector) { }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { }
		public void SetTexture(string propertyName, Texture texture) { }
		public void SetTextureOffset(string propertyName, Vector2 offset) { }
		public void SetTextureScale(string propertyName, Vector2 scale) { }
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
		public float characterSize { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
