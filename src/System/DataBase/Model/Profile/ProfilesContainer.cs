/*
 * Keeps the list of profile names and the current profile, loads them from a new GameState on
 * construction, and changes them only in handlers subscribed to the application's EventHolder.
 * Every handler that edits a setting writes the value into the current profile and then saves the
 * whole profile through SetProfile, so the stored copy follows each change. Switching, adding or
 * deleting a profile also records the last-used name. It then raises the new-name, reload-list and
 * reload-progress events in that order, after the current profile has already been replaced, so
 * listeners read the new one.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Tools;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Model.Profile
{
	public class ProfilesContainer
	{
		/// <summary>
		/// Held as the concrete Profile so the handlers can set its properties; readers get it
		/// through CurrentProfile as IProfile.
		/// </summary>
		private Profile m_currentProfile;
		private ISystemState m_systemState;
		private List<string> m_profilesNames = new List<string>();
		private string m_curentProfileName = string.Empty;

		/// <summary>
		/// Handlers are attached before the stored state is read. Both steps run once per instance,
		/// and nothing in this class detaches the handlers.
		/// </summary>
		public ProfilesContainer()
		{
			InitEvents();
			Initialize();
		}

		public List<string> ProfilesNames {
			get { return m_profilesNames; }
		}

		public string CurrentProfileNmae {
			get { return m_curentProfileName; }
		}

		public IProfile CurrentProfile {
			get { return m_currentProfile; }
		}

		private void ChangeProfile(string profileName)
		{
			m_curentProfileName = profileName;
			m_currentProfile = m_systemState.GetProfile(m_curentProfileName);
			m_systemState.SetLastName(profileName);

			ApplicationContainer.Instance.EventHolder.OnSetNewProfileName(m_curentProfileName);
			ApplicationContainer.Instance.EventHolder.OnReloadProfileLis();
			ApplicationContainer.Instance.EventHolder.OnReloadProgres();
		}

		private bool AddProfile(string nameProfile)
		{
			// List.Contains compares strings ordinally and case-sensitively, so "Player1" is
			// rejected when "Player1" exists, but "player1" is accepted as a new profile.
			if (!m_profilesNames.Contains(nameProfile)) {
				m_profilesNames.Add(nameProfile);
				m_systemState.SetProfileNames(m_profilesNames);

				// A newly added name becomes the current profile at once, with whatever GetProfile
				// returns for it.
				m_curentProfileName = nameProfile;
				m_systemState.SetLastName(nameProfile);
				m_currentProfile = m_systemState.GetProfile(m_curentProfileName);

				ApplicationContainer.Instance.EventHolder.OnSetNewProfileName(m_curentProfileName);
				ApplicationContainer.Instance.EventHolder.OnReloadProfileLis();
				ApplicationContainer.Instance.EventHolder.OnReloadProgres();
				return true;
			} else {
				// The dialog's close callback sets Time.timeScale back to 1, so game time runs
				// again once the message is dismissed.
				ApplicationContainer.Instance.UIController.ShowMessageDialog(LocalizationManager.GetTranslation("common/profile_exists",true,0,true,false,null,null),()=> { Time.timeScale = 1; });
				return false;
			}

		}

		private void DeleteProfile(string name)
		{
			m_systemState.DeleteProfile(name);
			
			// The stored data for the profile is removed first; then the name list is shortened
			// and saved.
			m_profilesNames.Remove(name);
			m_systemState.SetProfileNames(m_profilesNames);

			// The last name left in the list becomes current. Deleting C from [A, B, C] switches
			// to B, and deleting A from it switches to C.
			if (m_profilesNames.Count > 0) {
				ChangeProfile(m_profilesNames[m_profilesNames.Count - 1]);
			} else {
				// With no profiles left, the last-name record is deleted. ChangeProfile then loads
				// the profile for the empty name and records the empty name as last name, before
				// the progress type is set to HiddenObject and the splash-complete event is
				// raised.
				m_systemState.DeleteLastProfileName();
				ChangeProfile(string.Empty);
				ApplicationContainer.Instance.EventHolder.OnChangeProgressType(ProgresType.HiddenObject);
				ApplicationContainer.Instance.EventHolder.OnSplashScreenComplete();
			}
		}

		private void SaveProfileData(int hintCount, int eraseCount, int wotchCount, float score)
		{
			m_currentProfile.HintCount = hintCount;
			m_currentProfile.EraseCount = eraseCount;
			m_currentProfile.WotchCount = wotchCount;
			// The three counters are overwritten, but score is added: a stored score of 10 with
			// 2.5 passed in becomes 12.5.
			m_currentProfile.Score += score;
			m_systemState.SetProfile(m_currentProfile);
		}

  		private void SetMode(byte mode)
		{
			m_currentProfile.Mode = mode;
			m_systemState.SetProfile(m_currentProfile);
		}

		private void SetMusicVolume(float volume)
		{
			m_currentProfile.MusicVolume = volume;
			// The audio controller gets the new volume before the profile is saved, so the change
			// is audible right away.
			ApplicationContainer.Instance.AudioController.SetMusicVolume(volume);
			m_systemState.SetProfile(m_currentProfile);
		}

		private void SetSoundVolume(float volume)
		{
			m_currentProfile.SoundVolume = volume;
			ApplicationContainer.Instance.AudioController.SetSoundVolume(volume);
			m_systemState.SetProfile(m_currentProfile);
		}

		private void SetVSDifficulty(float value)
		{
			m_currentProfile.VSDifficulty = value;			
			m_systemState.SetProfile(m_currentProfile);
		}

		private void SetFullScreen(bool value)
		{
			m_currentProfile.IsFullScreen = value;
			// Screen.fullScreen switches the Unity window mode immediately; the profile keeps the
			// chosen value.
			Screen.fullScreen = value;
			m_systemState.SetProfile(m_currentProfile);
		}

		private void InitEvents()
		{
			ApplicationContainer.Instance.EventHolder.OnChangeProfileEvents += ChangeProfile;
			ApplicationContainer.Instance.EventHolder.OnAddNewProfileEvent += AddProfile;
			ApplicationContainer.Instance.EventHolder.OnDeleteProfileEvent += DeleteProfile;
			ApplicationContainer.Instance.EventHolder.OnSaveProfileNewDataEvent += SaveProfileData;
			ApplicationContainer.Instance.EventHolder.OnSetModeEvent += SetMode;
			ApplicationContainer.Instance.EventHolder.OnSetMusicVolumeEvent += SetMusicVolume;
			ApplicationContainer.Instance.EventHolder.OnSetSoundVolumeEvent += SetSoundVolume;
			ApplicationContainer.Instance.EventHolder.OnSetVSDifficultyEvent += SetVSDifficulty;
			ApplicationContainer.Instance.EventHolder.OnSetFullScreenEvent += SetFullScreen;
			ApplicationContainer.Instance.EventHolder.OnSetAvatarIndexEvent += SetAvatarIndex;	
		}

		private void Initialize()
		{
			m_systemState = new GameState();
			// Replaces the empty list made by the field initializer with the stored one. The
			// current name is the last recorded name, and the profile is loaded for it.
			m_profilesNames = m_systemState.GetProfileNames();
			m_curentProfileName = m_systemState.GetLastName();
			m_currentProfile = m_systemState.GetProfile(m_curentProfileName);
		}

		private void SetAvatarIndex(int index)
		{
			m_currentProfile.AvatarIndex = index;
			m_systemState.SetProfile(m_currentProfile);
		}

	}
}
