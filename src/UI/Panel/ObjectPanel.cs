/*
 * Base panel that shows and hides itself by switching its GameObject active, with an empty
 * Initialize hook for subclasses; each AddTimer call attaches a new Timer component.
 */
using Assets.Scripts.System.Tools;
using UnityEngine;

namespace Assets.Scripts.UI.Panel
{
    public class ObjectPanel : MonoBehaviour,IPanel, IUIElement
    {
        public virtual void Close()
        {
            gameObject.SetActive(false);
        }

        public virtual void Initialize()
        {
            
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public Timer AddTimer()
        {
            return gameObject.AddComponent<Timer>();
        }
    }
}
