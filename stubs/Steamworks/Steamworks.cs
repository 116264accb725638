// Stand-in for the Steamworks.NET wrapper and its SteamManager sample class: the game asks only
// whether Steam is running and which language it uses. No Steam client runs here, so the manager
// reports not initialised and the languages are those a setting gives (null when unset).
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	public static bool Initialized { get; set; }
}

namespace Steamworks
{
	public static class SteamApps
	{
		public static string GameLanguage;
		public static string GetCurrentGameLanguage() { return GameLanguage; }
	}

	public static class SteamUtils
	{
		public static string UILanguage;
		public static string GetSteamUILanguage() { return UILanguage; }
	}
}
