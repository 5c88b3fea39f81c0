/*
 * Runs a profile picker window. Initialize creates a fixed pool of toggle rows under the toggle
 * group, subscribes to the event holder for list reloads and profile selections, and then fills
 * the rows with the stored profile names. The selected name arrives through the selection event
 * and is kept in m_selectProfile, which the OK and delete handlers read. OK switches profile only
 * when the selection differs from the current one. Deletion goes through a yes/no dialog before
 * the list is refilled. The New Profile button is disabled once every pooled row holds a name.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.ListPlayers
{
    public class ListPlayers : ObjectWindow
    {
        [SerializeField] private ToggleGroup m_tougleGroup;
        [SerializeField] private ToggleTool m_player;
        [SerializeField] private Button m_buttonNewProfile;
        [SerializeField] private Button m_buttonOk;
        [SerializeField] private Button m_buttonDeleteProfile;
        [SerializeField] private string m_selectProfile = string.Empty;
        private readonly List<ToggleTool> m_listProfile = new List<ToggleTool>();

        public override void Initialize()
        {
            base.Initialize();
            InitializeObject();
            InitEvents();
            OnSetListProfiles();
        }


        public void OnNewProfileClick()
        {
            ApplicationContainer.Instance.EventHolder.OnShowCreateProfileWindow();
        }

        public void OnOkButtonClick()
        {
            // The window closes in every case, but a change event is raised only for a non-empty
            // selection that is not already the current profile.
            if (m_selectProfile !=
                ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfileNmae &&
                !string.IsNullOrEmpty(m_selectProfile))
            {
                ApplicationContainer.Instance.EventHolder.OnChangeProfile(m_selectProfile);
            }
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        public void OnDeleteButtonClick()
        {
            ApplicationContainer.Instance.UIController.ShowYesNoDialog("Are you shure ?", () =>
            {
                ApplicationContainer.Instance.EventHolder.OnDeleteProfile(m_selectProfile);
                // The list is refilled right after the delete event so the rows reflect the
                // remaining names.
                OnSetListProfiles();
            }, () => { });
        }

        private void InitializeObject()
        {
            // The pool is built only once, so a repeated call with MAX_PLAYER_COUNT rows already
            // present creates no extra rows.
            if (m_listProfile.Count >= ApplicationContainer.Instance.GlobalConst.MAX_PLAYER_COUNT)
            {
                return;
            }

            for (int i = 0; i < ApplicationContainer.Instance.GlobalConst.MAX_PLAYER_COUNT; i++)
            {
                ToggleTool tool =
                    ObjectCreator<ToggleTool>.Create(
                    ApplicationContainer.Instance.GlobalConst.PlayerTogleObject, m_tougleGroup.transform);
                tool.Initialize(m_tougleGroup);
                m_listProfile.Add(tool);
            }
        }

        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnReloadProfileLisEvent += OnSetListProfiles;
            ApplicationContainer.Instance.EventHolder.OnSelectProfileEvent += SelectProfileName;
        }

        private void OnSetListProfiles()
        {
            int i = 0;
            // Every pooled row is refreshed before names are reassigned from index 0, so a refill
            // after a deletion rewrites the rows in order.
            RefreshListProfiles();

            foreach (string profilesName in ApplicationContainer.Instance.DataBaseHolder.Profiles.ProfilesNames)
            {
                // This relies on there being no more names than pooled rows, since m_listProfile
                // holds MAX_PLAYER_COUNT entries.
                m_listProfile[i].SetNames(profilesName);
                i++;
            }

            // i ends as the number of names written. For example, with MAX_PLAYER_COUNT of 5 and 5
            // names, the New Profile button becomes non-interactable.
            if (i == ApplicationContainer.Instance.GlobalConst.MAX_PLAYER_COUNT)
            {
                m_buttonNewProfile.interactable = false;
            }
            else
            {
                m_buttonNewProfile.interactable = true;
            }

            //if no profiles left, close the window (should never happen by design)
            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.ProfilesNames.Count == 0)
            {
                ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            }
        }

        private void SelectProfileName(string profileNmame)
        {
            m_selectProfile = profileNmame;
        }

        private void RefreshListProfiles()
        {
            foreach (ToggleTool toggleTool in m_listProfile)
            {
                toggleTool.RefreshState();
            }
        }
    }
}
