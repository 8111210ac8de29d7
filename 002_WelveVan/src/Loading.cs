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

	private bool _isShowLoader;
	private bool _isShowBackdrop;
	private bool _isShowProgress;
	private bool _isShowBlack;
	private float _progress;

	public bool isShowLoader
	{
		get { return _isShowLoader; }
	}

	public bool isShowBackdrop
	{
		get { return _isShowBackdrop; }
	}

	public bool isShowBlack
	{
		get { return _isShowBlack; }
	}

	public float progressValue
	{
		get { return _progress; }
	}

	public void ShowLoader(bool showBackdrop, bool showProgress)
	{
		_isShowLoader = true;
		_isShowBackdrop = showBackdrop;
		_isShowProgress = showProgress;
		_progress = 0f;
		Toggle(loader, true);
		Toggle(backdrop, showBackdrop);
		Toggle(progress, showProgress);
		transform.SetAsLastSibling();
	}

	public void HideLoader()
	{
		_isShowLoader = false;
		_isShowBackdrop = false;
		_isShowProgress = false;
		Toggle(loader, false);
		Toggle(backdrop, false);
		Toggle(progress, false);
	}

	public void ShowBlack()
	{
		_isShowBlack = true;
		Toggle(black, true);
	}

	public void HideBlack()
	{
		_isShowBlack = false;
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
		_progress = Mathf.Clamp01(percent);
		if (progressText != null)
			progressText.text = Mathf.RoundToInt(_progress * 100f) + "%";
	}

	private void Toggle(GameObject go, bool isActive)
	{
		if (go != null)
			go.SetActive(isActive);
	}
}
