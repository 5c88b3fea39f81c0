/*
 * Stores player profiles and per-profile game state in Unity PlayerPrefs. Every per-profile key is
 * built as the profile name, '_' and the field key. A global key holds the list of profile names
 * joined with '|', and each profile also stores its own '|'-joined list of state keys. SetState
 * writes a value under the current profile's prefix and records the full key in that profile's
 * in-memory ProfileState list; that list reaches storage only when SetProfile saves the profile.
 * DeleteProfile later reads the list back through GetProfile to remove each recorded key along
 * with the fixed profile fields.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Model.Profile;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Tools
{
	public class GameState : ISystemState, IGameState
	{
		/// <summary>
		/// Joins profile name and key, so profile "P1" with key "level" uses the PlayerPrefs key
		/// "P1_level".
		/// </summary>
		private char m_separator = '_';
		/// <summary>
		/// Delimiter for lists stored as one string; entries must not contain it, or they come back
		/// as several entries on reading.
		/// </summary>
		private char m_separatorFrom = '|';
		public List<string> GetProfileNames()
		{
			// A missing names key yields an empty string and therefore an empty list.
			return ConvertStringToList(PlayerPrefs.GetString(Singleton<ApplicationContainer>.Instance.GlobalConst.KEY_PROFILES,string.Empty));
		}

		public float GetStateFloatValue(string key, float defaultValue = 0f)
		{
			// Returns defaultValue when the current profile has no entry under this key.
			return PlayerPrefs.GetFloat(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + m_separator + key, defaultValue);
		}

		public int GetStateIntValue(string key, int defaultValue = 0)
		{
			return PlayerPrefs.GetInt(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + m_separator + key, defaultValue);
		}

		public string GetStateStringValue(string key)
		{
			return PlayerPrefs.GetString(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + m_separator + key, string.Empty);
		}

		public void SetProfileNames(List<string> nameProfiles)
		{
			PlayerPrefs.SetString(Singleton<ApplicationContainer>.Instance.GlobalConst.KEY_PROFILES, ConvertListToString(nameProfiles));
			PlayerPrefs.Save();
		}

		public void SetState(string key, int value)
		{
			// The recorded key already carries the profile prefix, so DeleteProfile can remove it
			// as is; the list itself is persisted only by a later SetProfile call.
			Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.ProfileState.Add(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + m_separator + key);
			PlayerPrefs.SetInt(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + m_separator + key, value);
			// Each write is saved to disk immediately rather than batched.
			PlayerPrefs.Save();
		}

		public void SetState(string key, float value)
		{
			Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.ProfileState.Add(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + m_separator + key);
			PlayerPrefs.SetFloat(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + m_separator + key, value);
			PlayerPrefs.Save();
		}

		public void SetState(string key, string value)
		{
			Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.ProfileState.Add(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + m_separator + key);
			PlayerPrefs.SetString(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + m_separator + key, value);
			PlayerPrefs.Save();
		}

		public Profile GetProfile(string profileName)
		{
			// A null or empty name yields a default Profile without reading storage.
			if(!string.IsNullOrEmpty(profileName))
			{
				// Each field falls back to its default when unset, for example avatar -1, hint and
				// erase counts 5 and volumes 0.7; the stored fullscreen int becomes true for any
				// nonzero value.
				return new Profile(profileName,
				PlayerPrefs.GetInt(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_AVATAR, -1),
				PlayerPrefs.GetFloat(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SCORE, 0),
				(byte)PlayerPrefs.GetInt(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MODE, 1),
				PlayerPrefs.GetInt(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_WOTCH_COUNT, 0),
				PlayerPrefs.GetInt(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_HINT_COUNT, 5),
				PlayerPrefs.GetInt(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_ERASE_COUNT, 5),
				PlayerPrefs.GetFloat(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MUSIC_VOLUME, 0.7f),
				PlayerPrefs.GetFloat(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SOUND_VOLUME, 0.7f),
				PlayerPrefs.GetFloat(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_VS_DIFFICULTY,1),
				Convert.ToBoolean(PlayerPrefs.GetInt(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_IS_FULLSCREEN, 0)),
				ConvertStringToList(PlayerPrefs.GetString(profileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_STATE_KEYS,string.Empty)));
			}
			else
			{
				return new Profile();
			}
				
		}
		public void SetProfile(Profile profile)
		{
			PlayerPrefs.SetInt(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_AVATAR, profile.AvatarIndex);
			// Score is written as a float, and GetProfile reads it with GetFloat. A key stored under
			// one type reads back as the default under the other.
			PlayerPrefs.SetFloat(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SCORE, profile.Score);
			PlayerPrefs.SetInt(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MODE, profile.Mode);
			PlayerPrefs.SetInt(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_WOTCH_COUNT, profile.WotchCount);
			PlayerPrefs.SetInt(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_HINT_COUNT, profile.HintCount);
			PlayerPrefs.SetInt(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_ERASE_COUNT, profile.EraseCount);
			PlayerPrefs.SetFloat(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MUSIC_VOLUME, profile.MusicVolume);
			PlayerPrefs.SetFloat(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SOUND_VOLUME, profile.SoundVolume);
			PlayerPrefs.SetFloat(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_VS_DIFFICULTY, profile.VSDifficulty);
			// Convert.ToInt16 turns true into 1 and false into 0, matching the nonzero check in
			// GetProfile.
			PlayerPrefs.SetInt(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_IS_FULLSCREEN, Convert.ToInt16(profile.IsFullScreen));
			

			// Stores the recorded state keys as one string, for example ["P1_a","P1_b"] becomes
			// "P1_a|P1_b".
			PlayerPrefs.SetString(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_STATE_KEYS, ConvertListToString(profile.ProfileState));
			PlayerPrefs.Save();
		}




		#region private

		/// <summary>
		/// Explicit interface implementation, callable only through an ISystemState reference; it
		/// returns true once the names key exists, even if that key holds an empty list.
		/// </summary>
		bool ISystemState.HesProfile()
		{
			return PlayerPrefs.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.KEY_PROFILES);
		}

		/// <summary>
		/// Checks the prefixed key, so the same key saved under another profile does not count.
		/// </summary>
		bool IGameState.HasKey(string key)
		{
			return PlayerPrefs.HasKey(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae + m_separator + key);
		}

		public void DeleteProfile(string nameProfile)
		{
			// Loading the profile first recovers its saved state-key list; keys recorded by
			// SetState after the last SetProfile are not in that list.
			Profile profile = GetProfile(nameProfile);
			foreach (var state in profile.ProfileState)
			{
				PlayerPrefs.DeleteKey(state);
			}
			// Fixed fields are removed by rebuilding their prefixed keys from the profile name.
			PlayerPrefs.DeleteKey(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SCORE);
			PlayerPrefs.DeleteKey(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MODE);
			PlayerPrefs.DeleteKey(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_WOTCH_COUNT);
			PlayerPrefs.DeleteKey(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_HINT_COUNT);
			PlayerPrefs.DeleteKey(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PLAYER_ERASE_COUNT);
			PlayerPrefs.DeleteKey(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_MUSIC_VOLUME);
			PlayerPrefs.DeleteKey(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_SOUND_VOLUME);
			PlayerPrefs.DeleteKey(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_VS_DIFFICULTY);
			PlayerPrefs.DeleteKey(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_IS_FULLSCREEN);
			PlayerPrefs.DeleteKey(profile.ProfileName + m_separator + Singleton<ApplicationContainer>.Instance.GlobalConst.PROFILE_STATE_KEYS);
			PlayerPrefs.Save();
		}

		public void DeleteLastProfileName()
		{
			PlayerPrefs.DeleteKey(Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_PROFILE_NAME);
		}

		public string GetLastName()
		{
			return PlayerPrefs.GetString(Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_PROFILE_NAME, string.Empty);
		}

		public void SetLastName(string nameProfile)
		{
			PlayerPrefs.SetString(Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_PROFILE_NAME, nameProfile);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Joins entries with '|' and no trailing delimiter; the counter i detects the last entry.
		/// For example ["a","b","c"] gives "a|b|c", and an empty list gives an empty string.
		/// </summary>
		private string ConvertListToString(List<string> state)
		{
			string stateString = string.Empty;
			int i = 0;
			if(state.Count>0)
			{
				foreach (var key in state)
				{
					stateString += key;
					if (i != state.Count - 1)
					{
						stateString += m_separatorFrom;
					}
					i++;
				}
			}
			
			return stateString;
		}

		private List<string> ConvertStringToList(string str)
		{
			var list = new List<string>();
			// An empty string must map to an empty list, because Split would otherwise return one
			// empty entry.
			if(str==string.Empty)
			{
				return list;
			}
			// Split keeps empty pieces, so "a||b" yields three entries with an empty middle one.
			var arr = str.Split(m_separatorFrom);
			foreach (var item in arr)
			{
				list.Add(item);
			}
			return list;
		}
		#endregion
	}
}
