/*
 * Base class for UI windows. Show and Close raise the shared window-state-change event and toggle
 * the game object's active state, and Show also moves the window to the last sibling so it draws
 * above its siblings. The Initialize overloads are empty hooks that subclasses override for plain,
 * message and yes/no windows. ScaleTo runs a coroutine that moves a transform's x and y scale to a
 * target at constant speed, keeps z unchanged, and calls an optional callback once the target is
 * reached.
 */
using System;
using System.Collections;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window
{
    public class ObjectWindow : MonoBehaviour, IWindow, IUIElement
    {
        public virtual void Close()
        {
            ApplicationContainer.Instance.EventHolder.OnChangeStateWindow();
            gameObject.SetActive(false);
        }

        public virtual void Initialize()
        {
        }

        public virtual void Initialize(string message, Action onYes, Action onNo)
        {
        }

        public virtual void Initialize(string message, Action onOk)
        {
        }

        public virtual void Show()
        {
            ApplicationContainer.Instance.EventHolder.OnChangeStateWindow();
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
        }

        protected void ScaleTo(Vector2 scale, float time, Action onFinish = null)
        {
            StartCoroutine(Scale(scale, time, onFinish));
        }

        protected void ScaleTo(Transform objectScale, Vector2 scale, float time, Action onFinish = null)
        {
            StartCoroutine(Scale(objectScale, scale, time, onFinish));
        }

        /// <summary>
        /// Each call adds a new Timer component to the window's game object.
        /// </summary>
        protected Timer AddTimer()
        {
            return gameObject.AddComponent<Timer>();
        }

        private IEnumerator Scale(Vector2 scale, float time, Action onFinish)
        {
            bool isScale = true;
            float distance = Vector2.Distance(transform.localScale, scale);
            // The speed is chosen so the move takes about time seconds. For example, from scale
            // 0.01 to 1 the distance is about 1.40, so with time 0.4 the speed is about 3.5 per
            // second.
            float speed = distance / time;
            while (isScale)
            {
                transform.localScale = Vector3.MoveTowards(transform.localScale,
                    new Vector3(scale.x, scale.y, transform.localScale.z), speed*Time.deltaTime);
                // Unity compares Vector2 values approximately, and MoveTowards lands exactly on
                // the target in the final step, so the loop ends and onFinish runs once.
                if (new Vector2(transform.localScale.x, transform.localScale.y) == scale)
                {
                    isScale = false;
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }
                // The coroutine yields one frame per step, so the scale advances by speed times
                // that frame's delta time.
                yield return null;
            }
        }

        private IEnumerator Scale(Transform obj, Vector2 scale, float time, Action onFinish)
        {
            bool isScale = true;
            float distance = Vector2.Distance(obj.localScale, scale);
            float speed = distance / time;
            while (isScale)
            {
                // This uses the same stepping as the overload above, but applies it to the given
                // transform instead of this window's own.
                obj.localScale = Vector3.MoveTowards(obj.localScale, 
                    new Vector3(scale.x, scale.y, obj.localScale.z),speed * Time.deltaTime);
                if (new Vector2(obj.localScale.x, obj.localScale.y) == scale)
                {
                    isScale = false;
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }
                yield return null;
            }
        }
    }
}
