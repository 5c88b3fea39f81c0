using System;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    /// <summary>
    /// Small geometry helpers.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Angle in degrees of the line from one point to another, counter-clockwise from +x.
        /// </summary>
        public static float GetLineDirection(Vector3 from, Vector3 to)
        {
            return (float)(Math.Atan2(to.y - from.y, to.x - from.x) * 180.0 / Math.PI);
        }
    }
}
