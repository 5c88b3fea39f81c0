// Stand-in for Unity's engine: Renderer, SpriteRenderer, Camera (no drawing; the camera maps screen to world 1:1).
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_enabled = true;
		Material m_material;
		int m_sortingOrder;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public Material material
		{
			get
			{
				if (m_material == null)
					m_material = new Material { name = "Default" };
				return m_material;
			}
			set { m_material = value; }
		}

		public int sortingOrder
		{
			get { return m_sortingOrder; }
			set { m_sortingOrder = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		Sprite m_sprite;
		Color m_color = Color.white;

		public Sprite sprite
		{
			get { return m_sprite; }
			set { m_sprite = value; }
		}

		public Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}
	}

	public class Camera : Behaviour
	{
		static Camera s_main;

		public static Camera main
		{
			get
			{
				// A camera is made on first use, where Unity returns null if no enabled camera is
				// tagged MainCamera.
				if (s_main == null)
				{
					bool building = EngineHost.BuildingPrefabs;
					EngineHost.BuildingPrefabs = true;
					s_main = new GameObject("Main Camera").AddComponent<Camera>();
					EngineHost.BuildingPrefabs = building;
				}
				return s_main;
			}
		}

		internal static void Reset()
		{
			s_main = null;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return position;
		}
	}
}
