// Stand-in for the Unity engine: AssetBundle and Caching; no bundle is ever read or cached.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public string[] GetAllScenePaths() { return new string[0]; }
		public T LoadAsset<T>(string name) where T : Object { return null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}
}
