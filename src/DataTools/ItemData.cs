/*
 * Plain property bag for one sprite item: texture, position, z rotation, scale, a gnome flag and
 * an attached GameObject.
 */
using UnityEngine;

namespace Assets.Scripts.DataTools {
    public class ItemData {
        public Sprite Texture { get; set; }

        public Vector3 Position { get; set; }

        public float RotationZ { get; set; }

        public Vector3 Scale { get; set; }

        public bool IsGnome { get; set; }

        public GameObject tempGO { get; set; }
    }
}
