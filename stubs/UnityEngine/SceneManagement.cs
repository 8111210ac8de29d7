// Stand-in for the Unity engine: SceneManager (UnityEngine.SceneManagement); scenes are not written, so a loaded scene adds no objects.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Unloads the current scene (all but DontDestroyOnLoad objects) and completes at once.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Application.LoadLevelAsync(sceneName);
		}
	}
}
