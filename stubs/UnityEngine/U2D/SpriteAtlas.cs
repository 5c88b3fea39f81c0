// Stand-in for Unity's engine: UnityEngine.U2D.SpriteAtlas (a blank atlas holding every name asked for).
namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
		public Sprite GetSprite(string name)
		{
			return new Sprite { name = name };
		}
	}
}
