using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.System.Tools.SerializableDictionary
{
    /// <summary>
    /// A dictionary kept as two serialized lists (keys[i] maps to values[i]) and built from them
    /// on first use.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue>
    {
        [SerializeField] private List<TKey> m_keys = new List<TKey>();
        [SerializeField] private List<TValue> m_values = new List<TValue>();

        private Dictionary<TKey, TValue> m_dictionary;

        public Dictionary<TKey, TValue> dictionary
        {
            get
            {
                if (m_dictionary == null)
                {
                    m_dictionary = new Dictionary<TKey, TValue>();
                    for (int i = 0; i < m_keys.Count; i++)
                    {
                        m_dictionary[m_keys[i]] = m_values[i];
                    }
                }
                return m_dictionary;
            }
        }

        public static T New<T>() where T : SerializableDictionary<TKey, TValue>, new()
        {
            return new T();
        }
    }

    /// <summary>
    /// Sorting box of each item sprite.
    /// </summary>
    [Serializable]
    public class SpriteBoxTypeDictionary : SerializableDictionary<Sprite, BoxType>
    {
    }
}
