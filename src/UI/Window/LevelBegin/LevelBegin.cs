/*
 * Fills a level intro window from localization keys; when OK is pressed, it runs the stored
 * callback and then asks the event holder to close the window.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.LevelBegin
{
    /// <summary>
    /// Level intro: the level kind and its features or goals. OK starts the level.
    /// </summary>
    public class LevelBegin : ObjectWindow
    {
        [SerializeField] private Text m_title;
        [SerializeField] private Text m_description;
        private Action m_onFinish;

        public void SetData(string main, List<string> subSprites, Action onFinish)
        {
            m_onFinish = onFinish;
            // Every key gets the "LevelBegin/" prefix, so a main of "Bomb" looks up
            // "LevelBegin/Bomb".
            m_title.text = LocalizationManager.GetTranslation("LevelBegin/" + main);
            List<string> lines = new List<string>();
            foreach (string sub in subSprites)
            {
                lines.Add(LocalizationManager.GetTranslation("LevelBegin/" + sub));
            }
            // Each sub key's translation goes on its own line; an empty list leaves the
            // description empty.
            m_description.text = string.Join("\n", lines);
        }

        public void OnOkButtonClick()
        {
            // The callback may be null, and the window still closes either way.
            if (m_onFinish != null)
            {
                m_onFinish();
            }

            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }
    }
}
