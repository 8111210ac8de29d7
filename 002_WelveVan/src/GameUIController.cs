using UnityEngine;

/// <summary>
/// The single-game shell's game UI: shown with FadeIn, hidden with FadeOut.
/// </summary>
public class GameUIController : MonoBehaviour
{
	private bool _isShow;

	public bool isShow
	{
		get { return _isShow; }
	}

	public void FadeIn()
	{
		_isShow = true;
		gameObject.SetActive(true);
	}

	public void FadeOut()
	{
		_isShow = false;
	}
}
