using UnityEngine;

namespace Assets.Scripts.System.Application {
    /// <summary>
    /// A component reachable through the static Instance, set when it awakes.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
        private static T m_instance;

        public static T Instance { get { return m_instance; } }

        protected virtual void Awake() {
            m_instance = this as T;
        }
    }
}
