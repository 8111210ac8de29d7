using UnityEngine;

/// <summary>
/// The tutorial bar shown at the start of a game while its tutorial is pending.
/// </summary>
public class InGameTutorialBar : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}
}
