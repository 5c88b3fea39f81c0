/*
 * Read-only view of a player's profile: every member is a getter, so a holder of an IProfile can
 * read these settings and counters but cannot change them through it.
 */
using System.Collections.Generic;

namespace Assets.Scripts.System.DataBase.Model.Profile
{
	/// <summary>
	/// Read view of a player's profile.
	/// </summary>
	public interface IProfile
	{
		int AvatarIndex { get; }

		byte Mode { get; }

		int WotchCount { get; }

		int HintCount { get; }

		int EraseCount { get; }

		float MusicVolume { get; }

		float SoundVolume { get; }

		float VSDifficulty { get; }

		bool IsFullScreen { get; }

		List<string> ProfileState { get; }
	}
}
