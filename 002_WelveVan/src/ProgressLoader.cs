using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading bar of the intro: shows the asset bundle progress as a percentage.
/// </summary>
public class ProgressLoader : MonoBehaviour
{
	public Text percentText;

	private float _progress = 0f;

	public void UpdateProgress(float progress)
	{
		_progress = Mathf.Clamp01(progress);
		if (percentText != null)
		{
			percentText.text = Mathf.RoundToInt(_progress * 100f) + "%";
		}
	}
}
