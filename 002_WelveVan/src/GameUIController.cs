using UnityEngine;

/// <summary>
/// The single-game shell's game UI: shown with FadeIn. FadeOut, called as a game starts, would
/// only fade its drawing, so it leaves the object as it is.
/// </summary>
public class GameUIController : MonoBehaviour
{
	public void FadeIn()
	{
		gameObject.SetActive(true);
	}

	public void FadeOut()
	{
	}
}
