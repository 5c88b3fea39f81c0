/*
 * Key-value store for saved state: values go in by key as int, float or string and come back the
 * same way, and HasKey tests whether a key exists.
 */
namespace Assets.Scripts.System.DataBase.Tools
{
	/// <summary>
	/// Values saved for the current profile.
	/// </summary>
	public interface IGameState
	{
		float GetStateFloatValue(string key, float defaultValue = 0f);

		int GetStateIntValue(string key, int defaultValue = 0);

		/// <summary>
		/// Unlike the numeric getters, the string getter takes no default value.
		/// </summary>
		string GetStateStringValue(string key);

		void SetState(string key, int value);

		void SetState(string key, float value);

		void SetState(string key, string value);

		bool HasKey(string key);
	}
}
