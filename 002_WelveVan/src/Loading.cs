/*
 * Shows and hides the loader's spinner, backdrop, progress bar and black cover, each of them
 * optional, and shows a rounded percentage while progress is on.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The foreground's loader: spinner with an optional backdrop, a progress bar and a black cover.
/// </summary>
public class Loading : MonoBehaviour
{
	public GameObject loader;
	public GameObject backdrop;
	public GameObject progress;
	public GameObject black;
	public Text progressText;

	private bool _isShowProgress;
	private float _progress;

	public void ShowLoader(bool showBackdrop, bool showProgress)
	{
		_isShowProgress = showProgress;
		_progress = 0f;
		Toggle(loader, true);
		Toggle(backdrop, showBackdrop);
		Toggle(progress, showProgress);
		// Moving to the last sibling draws the loader above the other children of its parent.
		transform.SetAsLastSibling();
	}

	public void HideLoader()
	{
		_isShowProgress = false;
		Toggle(loader, false);
		Toggle(backdrop, false);
		Toggle(progress, false);
	}

	public void ShowBlack()
	{
		Toggle(black, true);
	}

	public void HideBlack()
	{
		Toggle(black, false);
	}

	public bool IsProgressShow()
	{
		return _isShowProgress;
	}

	/// <summary>
	/// percent runs from 0 to 1.
	/// </summary>
	public void UpdateProgress(float percent)
	{
		// Clamping keeps the text between 0% and 100%: for example, 0.456 shows 46% and 1.3 shows
		// 100%.
		_progress = Mathf.Clamp01(percent);
		if (progressText != null)
			progressText.text = Mathf.RoundToInt(_progress * 100f) + "%";
	}

	/// <summary>
	/// A missing reference is skipped, so any of the four parts may be left unassigned.
	/// </summary>
	private void Toggle(GameObject go, bool isActive)
	{
		if (go != null)
			go.SetActive(isActive);
	}
}
