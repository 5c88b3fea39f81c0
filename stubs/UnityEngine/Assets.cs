// Stand-in for Unity's engine: asset types (TextAsset, Texture2D, Sprite, AudioClip, Shader, Material) and ImageConversion.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string m_text;

		public TextAsset(string text)
		{
			m_text = text;
		}

		public string text
		{
			get { return m_text; }
		}
	}

	public class Texture2D : Object
	{
		readonly int m_width;
		readonly int m_height;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public class Sprite : Object
	{
		internal Rect m_rect = new Rect(0f, 0f, 100f, 100f);
		internal Texture2D m_texture;

		public Rect rect { get { return m_rect; } }
		public Texture2D texture { get { return m_texture; } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { m_texture = texture, m_rect = rect, m_name = texture == null ? "" : texture.name };
		}
	}

	public class AudioClip : Object
	{
		public float length
		{
			// Every clip lasts one second here; Unity gives the clip's real length.
			get { return 1f; }
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { m_name = name };
		}
	}

	public class Material : Object
	{
		Shader m_shader;

		public Shader shader
		{
			get { return m_shader; }
			set { m_shader = value; }
		}
	}

	public static class ImageConversion
	{
		public static bool LoadImage(Texture2D tex, byte[] data)
		{
			// Decodes nothing here; Unity loads the image into the texture and resizes it.
			return true;
		}
	}
}
