// Stands in for an EventTrigger set in Unity's inspector: pointer down/up on this object calls a script's handler with a fixed number.
using UnityEngine;

namespace Start
{
    public class MouseCall : MonoBehaviour
    {
        public MonoBehaviour target;
        public int argument;

        public void OnMouseDown()
        {
            Send("OnMouseDown");
        }

        public void OnMouseUp()
        {
            Send("OnMouseUp");
        }

        private void Send(string method)
        {
            if (target != null)
            {
                target.GetType().GetMethod(method, new[] { typeof(int) }).Invoke(target, new object[] { argument });
            }
        }
    }
}
