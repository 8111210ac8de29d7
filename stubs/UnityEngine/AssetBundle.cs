// Stand-in for the Unity engine: AssetBundle and Caching; no bundle is ever read or cached.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public string[] GetAllScenePaths() { return new string[0]; }
		public Object LoadAsset(string name) { return null; }
		public T LoadAsset<T>(string name) where T : Object { return null; }
		public Object[] LoadAllAssets() { return new Object[0]; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Caching
	{
		public static bool CleanCache() { return true; }
		public static bool IsVersionCached(string url, int version) { return false; }
	}
}
