// Stand-in for the Unity engine (UnityEngine): asset objects (textures, materials, shaders, meshes, fonts, audio clips)
// that only hold their values; nothing is drawn or played.
namespace UnityEngine
{
	/// <summary>
	/// Textures, materials and meshes keep whatever is set on them.
	/// </summary>
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		public void SetPixels(Color[] colors)
		{
			m_Pixels = colors;
		}

		public void Apply()
		{
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// An unknown name gives a new shader here; Unity returns null.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Shader shader { get; set; }

		public Texture mainTexture { get; set; }

		public Color color { get; set; } = Color.white;
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; }

		public Vector2[] uv { get; set; }

		public int[] triangles { get; set; }

		public void RecalculateNormals()
		{
		}

		public void RecalculateBounds()
		{
		}
	}

	public sealed class Font : Object
	{
	}

	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic,
	}

	public sealed class AudioClip : Object
	{
		public float length
		{
			get { return 0f; }
		}
	}
}
