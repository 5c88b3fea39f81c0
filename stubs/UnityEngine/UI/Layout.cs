// Stand-in for Unity's engine: UnityEngine.UI layout components. Only a horizontal row is laid out:
// children (active themselves) left to right by their width (centre pivots), the root sized to them by its
// ContentSizeFitter; done at once, also while the root is hidden (Unity redoes it when shown).
namespace UnityEngine.UI
{
	public class ContentSizeFitter : MonoBehaviour
	{
	}

	public class VerticalLayoutGroup : MonoBehaviour
	{
	}

	public class HorizontalLayoutGroup : MonoBehaviour
	{
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot.GetComponent<HorizontalLayoutGroup>() == null)
				return;
			float width = 0f;
			for (int i = 0; i < layoutRoot.childCount; i++)
				if (layoutRoot.GetChild(i).gameObject.activeSelf)
					width += ((RectTransform)layoutRoot.GetChild(i)).sizeDelta.x;
			if (layoutRoot.GetComponent<ContentSizeFitter>() != null)
				layoutRoot.sizeDelta = new Vector2(width, layoutRoot.sizeDelta.y);
			float x = -layoutRoot.pivot.x * layoutRoot.sizeDelta.x;
			for (int i = 0; i < layoutRoot.childCount; i++)
			{
				RectTransform child = (RectTransform)layoutRoot.GetChild(i);
				if (!child.gameObject.activeSelf)
					continue;
				child.localPosition = new Vector3(x + child.sizeDelta.x / 2f, child.localPosition.y, child.localPosition.z);
				x += child.sizeDelta.x;
			}
		}
	}
}
