// Stand-in for Unity's engine: UnityEngine.UI layout components (no layout is computed).
namespace UnityEngine.UI
{
	public class ContentSizeFitter : MonoBehaviour
	{
	}

	public class VerticalLayoutGroup : MonoBehaviour
	{
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}
	}
}
