using UnityEngine;

/// <summary>
/// The platform's debug output. Ordinary messages go to the log in debug builds only; critical
/// ones always do.
/// </summary>
public static class PlatformDebugConsole
{
	public static void Print(string message, bool isCritical = false)
	{
		if (isCritical || Debug.isDebugBuild)
		{
			Debug.Log(message);
		}
	}

	public static void PrintError(string message, bool isCritical = false)
	{
		if (isCritical || Debug.isDebugBuild)
		{
			Debug.LogError(message);
		}
	}
}
