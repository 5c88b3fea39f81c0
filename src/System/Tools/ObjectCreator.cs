using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    /// <summary>
    /// Instantiates a prefab loaded from Resources by path and returns it, or its T component.
    /// </summary>
    public static class ObjectCreator<T>
    {
        public static T Create(string path)
        {
            return Object.Instantiate(Resources.Load<GameObject>(path)).GetComponent<T>();
        }

        public static T Create(string path, Transform parent)
        {
            return CreateGameObject(path, parent).GetComponent<T>();
        }

        public static GameObject CreateGameObject(string path, Transform parent)
        {
            return Object.Instantiate(Resources.Load<GameObject>(path), parent);
        }
    }
}
