// Stand-in for Unity's engine: colliders (2D box triggers are checked by EngineHost each frame).
namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}
	}

	public class BoxCollider : Collider
	{
	}

	public class Collider2D : Behaviour
	{
		bool m_isTrigger;
		internal Vector2 m_offset;

		public bool isTrigger
		{
			get { return m_isTrigger; }
			set { m_isTrigger = value; }
		}

		public Vector2 offset
		{
			get { return m_offset; }
			set { m_offset = value; }
		}

		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 p = transform.position;
				Vector2 size = LocalSize;
				return new Bounds(new Vector3(p.x + m_offset.x * s.x, p.y + m_offset.y * s.y, p.z),
					new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), 0f));
			}
		}

		internal virtual Vector2 LocalSize
		{
			get { return Vector2.zero; }
		}
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 m_size = new Vector2(1f, 1f);

		public Vector2 size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		internal override Vector2 LocalSize
		{
			get { return m_size; }
		}
	}

	/// <summary>
	/// The polygon collider has no points in this stub, so its bounds always have zero size; Unity
	/// sizes them from the collider's path.
	/// </summary>
	public class PolygonCollider2D : Collider2D
	{
	}
}
