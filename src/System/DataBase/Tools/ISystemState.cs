using System.Collections.Generic;
using Assets.Scripts.System.DataBase.Model.Profile;

namespace Assets.Scripts.System.DataBase.Tools
{
	/// <summary>
	/// The saved profiles: their names, data and the last one used.
	/// </summary>
	public interface ISystemState
	{
		List<string> GetProfileNames();

		void SetProfileNames(List<string> nameProfiles);

		Profile GetProfile(string profileName);

		void SetProfile(Profile profile);

		void DeleteProfile(string nameProfile);

		string GetLastName();

		void SetLastName(string nameProfile);

		void DeleteLastProfileName();

		bool HesProfile();
	}
}
