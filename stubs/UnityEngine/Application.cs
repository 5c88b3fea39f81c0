// Stand-in for Unity's engine: Application, Debug, Screen, Cursor, Input.
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public enum CursorMode
	{
		Auto,
		ForceSoftware
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static bool isPlaying { get { return true; } }

		// As in a player build: a folder beside the program, so dataPath + "/../x" is <app dir>/x.
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

		public static string persistentDataPath
		{
			get
			{
				// Read from GAME_DATA_DIR, or else a game-data folder beside the program; Unity
				// instead picks a per-platform user folder named from the company and product.
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(AppContext.BaseDirectory, "game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void Quit()
		{
			EngineHost.RequestQuit();
		}

		internal static void RaiseLog(string condition, string trace, LogType type)
		{
			LogCallback h = logMessageReceived;
			if (h == null)
				return;
			try
			{
				h(condition, trace, type);
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: " + e);
			}
		}

		internal static void ClearLogHandlers()
		{
			logMessageReceived = null;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Write("Log: ", message, LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message, LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message, LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			string condition = exception.GetType().Name + ": " + exception.Message;
			Console.WriteLine("Exception: " + exception);
			Application.RaiseLog(condition, exception.StackTrace ?? "", LogType.Exception);
		}

		static void Write(string prefix, object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(prefix + text);
			Application.RaiseLog(text, "", type);
		}
	}

	public static class Screen
	{
		static bool s_fullScreen = true;

		/// <summary>
		/// Always 1920 by 1080 here, whereas Unity reports the current resolution.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }

		public static bool fullScreen
		{
			get { return s_fullScreen; }
			set { s_fullScreen = value; }
		}

		internal static void Reset()
		{
			s_fullScreen = true;
		}
	}

	public static class Cursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			EngineHost.CursorTexture = texture;
		}
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return EngineHost.MousePosition; } }
	}
}
