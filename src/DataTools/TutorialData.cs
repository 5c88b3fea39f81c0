/*
 * Settings for one tutorial step: objects and their z, arrow and OK-button flags, texts with
 * indexes, a finish callback and step number.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.DataTools {
    public class TutorialData {
        public GameObject[] objects { get; set; }

        public float Z { get; set; }

        public bool IsArrow { get; set; }

        public bool NeedOkBtn { get; set; }

        public List<string> Texts { get; set; }

        public List<int> Indexes { get; set; }

        public Action Onfinish { get; set; }

        /// <summary>
        /// Private, so the window type can be read or set only inside this class.
        /// </summary>
        private ShowTutorialWindow TypeWindow { get; set; }

        public bool IsHidPanel { get; set; }

        public int IndexArrow { get; set; }

        public int Step { get; set; }
    }
}
