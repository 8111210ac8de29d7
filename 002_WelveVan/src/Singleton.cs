using UnityEngine;

/// <summary>
/// One shared behaviour of type T: the one in the scene, or, when there is none, one made on its own
/// object that survives scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(T)) as T;

				if (_instance == null)
				{
					var singleton = new GameObject("(singleton) " + typeof(T).Name);
					_instance = singleton.AddComponent<T>();
					DontDestroyOnLoad(singleton);
				}
			}
			return _instance;
		}
	}
}
