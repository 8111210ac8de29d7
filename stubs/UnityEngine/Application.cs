// Stand-in for the Unity engine: Application, Screen, SystemInfo, Handheld, Network and their enums.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
	public enum DeviceType { Handheld = 1, Desktop = 3 }
	public enum AndroidActivityIndicatorStyle { Small = 2 }

	public static class Application
	{
		static string s_persistentDataPath;

		/// <summary>A fixed folder under the temp folder (kept between runs, as on a device) unless the host/tests set one.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
					Directory.CreateDirectory(s_persistentDataPath);
				}
				return s_persistentDataPath;
			}
			set { s_persistentDataPath = value; }
		}
		public static bool isPlaying => true;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// Only logs the URL; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit()
		{
			StandInPlayer.Quit();
		}
		/// <summary>
		/// levelName is ignored and the current scene is only unloaded, whereas Unity loads the
		/// named level.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			StandInPlayer.UnloadScene();
			return new AsyncOperation();
		}

		internal static void ResetAll()
		{
			platform = RuntimePlatform.Android;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
		internal static void ResetAll() { width = 1080; height = 1920; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
		public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
		public static int systemMemorySize { get; set; } = 2048;
	}

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public struct NetworkPlayer
	{
		public string ipAddress => "127.0.0.1";
	}

	public static class Network
	{
		public static NetworkPlayer player => new NetworkPlayer();
	}
}
