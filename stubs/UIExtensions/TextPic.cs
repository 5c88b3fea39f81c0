// Stand-in for TextPic (UnityEngine.UI.Extensions): a Text whose hyperlinks raise onHrefClick with the link name.
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
	public class TextPic : Text
	{
		public UnityEvent<string> onHrefClick = new UnityEvent<string>();
	}
}
