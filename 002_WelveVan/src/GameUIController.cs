using UnityEngine;

/// <summary>
/// The single-game shell's game UI: shown with FadeIn, hidden with FadeOut.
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
