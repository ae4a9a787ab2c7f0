// Stand-in for the Unity engine (UnityEngine): Application and Screen.
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying { get { return true; } }

		public static SystemLanguage systemLanguage
		{
			get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English; }
		}

		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }

		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			UnityHost.Quit();
		}
	}

	public enum SystemLanguage { English = 10, Russian = 30 }

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }

		/// <summary>Kept in PlayerPrefs, as Unity keeps the player's full-screen choice, so it survives a restart.</summary>
		public static bool fullScreen
		{
			get { return PlayerPrefs.GetFloat("Screenmanager Fullscreen mode", 1f) != 0f; }
			set { PlayerPrefs.SetFloat("Screenmanager Fullscreen mode", value ? 1f : 0f); }
		}
	}
}
