// Stands in for an EventTrigger set in Unity's inspector on the match-three prefabs: pointer down calls the element's OnClick.
using UnityEngine;
using Assets.Scripts.Core.Level.MatchThree;

namespace Start
{
    public class PointerDownCall : MonoBehaviour
    {
        private void OnMouseDown()
        {
            MatchThreeElement element = GetComponent<MatchThreeElement>();
            if (element != null)
            {
                element.OnClick();
            }
        }
    }
}
