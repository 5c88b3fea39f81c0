// Stand-in for TextMeshPro (TMPro): the world-space text the game sets; colour comes from Graphic.
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshPro : MaskableGraphic
	{
		string m_text = "";

		public string text
		{
			get { return m_text; }
			set { m_text = value; }
		}
	}
}
