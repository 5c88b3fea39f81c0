/*
 * Holds one player's profile values and a list of state keys as plain get/set properties over
 * private fields. No setter checks its value, so negative counts, volumes of any size or a null
 * list are stored exactly as given.
 */
using System.Collections.Generic;

namespace Assets.Scripts.System.DataBase.Model.Profile
{
	public class Profile : IProfile
	{
		private string m_name = string.Empty;
		/// <summary>
		/// Starts at -1, which cannot be used directly as a list or array index, so code reading
		/// AvatarIndex has to handle it before indexing.
		/// </summary>
		private int m_indexAvatar = -1;
		private float m_score;
		private byte m_mode;
		private int m_wotchCount;
		private int m_hintCount;
		private int m_eraseCount;
		private float m_musicVolume = 0.7f;
		private float m_soundVolume = 0.7f;
		private float m_vSDifficulty = 1.0f;
		private bool m_isFullScreen = true;
		private List<string> m_stateKeys;

		/// <summary>
		/// Score is passed and stored as a float. The list of state keys is kept by
		/// reference, not copied, so later changes by the caller show up in this profile.
		/// </summary>
		public Profile(string name, int inderxAvatar, float score, byte mode, int wotchCount, int hintCount, int eraseCount,
		               float musicVolume, float soundVolume, float vSDifficulty, bool isFullScreen, List<string> satateKes)
		{
			m_name = name;
			m_indexAvatar = inderxAvatar;
			m_score = score;
			m_mode = mode;
			m_wotchCount = wotchCount;
			m_hintCount = hintCount;
			m_eraseCount = eraseCount;
			m_musicVolume = musicVolume;
			m_soundVolume = soundVolume;
			m_vSDifficulty = vSDifficulty;
			m_isFullScreen = isFullScreen;
			m_stateKeys = satateKes;
		}

		/// <summary>
		/// Gives the same starting values as the field initializers. Unlike the other constructor,
		/// it always creates a fresh empty state-key list, so ProfileState is not null until
		/// someone sets it.
		/// </summary>
		public Profile()
		{
			m_name = string.Empty;
			m_indexAvatar = -1;
			m_score = 0;
			m_mode = 0;
			m_wotchCount = 0;
			m_hintCount = 0;
			m_eraseCount = 0;
			m_musicVolume = 0.7f;
			m_soundVolume = 0.7f;
			m_vSDifficulty = 1.0f;
			m_isFullScreen = true;
			m_stateKeys = new List<string>();
		}

		public string ProfileName {
			get { return m_name; }
			set { m_name = value; }
		}

		public float Score {
			get { return m_score; }
			set { m_score = value; }
		}

		public byte Mode {
			get { return m_mode; }
			set { m_mode = value; }
		}

		public int WotchCount {
			get { return m_wotchCount; }
			set { m_wotchCount = value; }
		}

		public int HintCount {
			get { return m_hintCount; }
			set { m_hintCount = value; }
		}

		public int EraseCount {
			get { return m_eraseCount; }
			set { m_eraseCount = value; }
		}

		public float MusicVolume {
			get { return m_musicVolume; }
			set { m_musicVolume = value; }
		}

		public float SoundVolume {
			get { return m_soundVolume; }
			set { m_soundVolume = value; }
		}

		public float VSDifficulty {
			get { return m_vSDifficulty; }
			set { m_vSDifficulty = value; }
		}

		public bool IsFullScreen {
			get { return m_isFullScreen; }
			set { m_isFullScreen = value; }
		}

		/// <summary>
		/// The getter hands out the stored list itself, so Add or Remove on the result changes this
		/// profile. The setter swaps the reference without copying.
		/// </summary>
		public List<string> ProfileState {
			get { return m_stateKeys; }
			set { m_stateKeys = value; }
		}

		public int AvatarIndex {
			get { return m_indexAvatar; }
			set { m_indexAvatar = value; }
		}

	}
}
