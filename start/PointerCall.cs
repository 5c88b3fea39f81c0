// Stands in for an EventTrigger set in Unity's inspector: pointer enter and exit on this object call a script's handlers.
using UnityEngine;

namespace Start
{
    public class PointerCall : MonoBehaviour
    {
        public InspectorCall enter;
        public InspectorCall exit;

        private void OnMouseEnter()
        {
            enter.Call();
        }

        private void OnMouseExit()
        {
            exit.Call();
        }
    }
}
