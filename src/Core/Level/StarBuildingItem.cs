/*
 * Shows one upgradable object at a given level: ProgressItems[n] holds the visuals for level n, so
 * the list needs one entry more than the number of upgrades. An upgrade plays the next level's
 * group with the magic animation and fade time, and a separate group holds the deactivated look.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Tools;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    public class StarBuildingItem : MonoBehaviour
    {
        [SerializeField] private List<SpriteRendererGroup> m_progressItems;
        [SerializeField] private SpriteRendererGroup m_deactivateItems;
        [SerializeField] private string m_itemName;
        [SerializeField] private GameObject m_magicAnimation;
        [SerializeField] private float m_fadeTime = 2f;

        public string ItemName
        {
            get { return m_itemName; }
        }

        public List<SpriteRendererGroup> ProgressItems
        {
            get { return m_progressItems; }
            set { m_progressItems = value; }
        }

        public void SetProgress(int progressNumber)
        {
            ProgressItems[progressNumber].SetProgress();
        }

        public void SetDeactivateProgress()
        {
            m_deactivateItems.SetDeactivateProgress();
        }

        /// <summary>
        /// itemProgress is the level before the upgrade, and the callback is handed on to that
        /// group.
        /// </summary>
        public void UpgradeItem(int itemProgress, Action onFinishUpgrade)
        {
            ProgressItems[itemProgress + 1].SetUpgrade(m_magicAnimation, m_fadeTime, onFinishUpgrade, true);
        }

        public void DeactivateItem()
        {
            m_deactivateItems.Deactivate(m_fadeTime);
        }
    }
}
