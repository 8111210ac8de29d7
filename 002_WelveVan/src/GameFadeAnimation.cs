/*
 * Moves the alpha of this object's Image and of every Image beneath it toward a target, either by
 * a fixed step each frame or all at once. FadeOut and FadeIn only record the target and the
 * instant flag, and Update does the stepping while a fade is active. IsHidden is true only when no
 * fade is running and this object's own Image is fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

public class GameFadeAnimation : MonoBehaviour
{
	private bool _isFading = false;
	private bool _instant = false;
	private float _targetAlphaValue = 1.0f;
	/// <summary>
	/// This is the step per frame, not per second, so fading from 1 to 0 takes 20 frames whatever
	/// the frame rate.
	/// </summary>
	private float _deltaAlphaInterval = 0.05f;

	/// <summary>
	/// This and FadeIn differ only in their default target, because Update moves alpha up or down
	/// to reach whatever value it is given.
	/// </summary>
	public void FadeOut(float toVal = 0.0f, bool instant = false)
	{
		_targetAlphaValue = toVal;
		_isFading = true;
		_instant = instant;
	}

	public void FadeIn(float toVal = 1.0f, bool instant = false)
	{
		_targetAlphaValue = toVal;
		_isFading = true;
		_instant = instant;
	}

	public bool IsHidden()
	{
		Image temp = gameObject.GetComponent<Image> ();

		if (temp != null && !_isFading) 
		{
			if (temp.color.a <= 0.0f)
			{
				return true;
			}
		}

		return false;
	}

	void Update()
	{
		// count is the number of Images found under this object, its own included, and checkCount
		// is how many of them sit at the target after this frame.
		int count = 0;
		int checkCount = 0;

		if (_isFading) 
		{
			Image temp = gameObject.GetComponent<Image> ();
			
			if (temp != null) 
			{
				if (temp.color.a != _targetAlphaValue) 
				{
					if (temp.color.a > _targetAlphaValue) 
					{
						if (!_instant) 
						{
							// Clamping with Max keeps the step from overshooting, so an alpha of
							// 0.03 fading toward 0 becomes 0 rather than -0.02.
							temp.SetAlpha (Mathf.Max (temp.color.a - _deltaAlphaInterval, _targetAlphaValue));
						}
						else
						{
							temp.SetAlpha (_targetAlphaValue);
						}
						
						if (temp.color.a <= _targetAlphaValue)
						{
							checkCount++;
						}
						
					}
					else if (temp.color.a < _targetAlphaValue)
					{
						if (!_instant) 
						{
							temp.SetAlpha (Mathf.Min (temp.color.a + _deltaAlphaInterval, _targetAlphaValue));
						}
						else
						{
							temp.SetAlpha (_targetAlphaValue);
						}
						
						if (temp.color.a >= _targetAlphaValue)
						{
							checkCount++;
						}
					}
				}
				else
				{
					checkCount++;
				}
			}
			
			Image[] tempArray = gameObject.GetComponentsInChildren<Image> ();
			
			foreach (Image image in tempArray) 
			{
				count++;

				// The children include this object's own Image, which is stepped and counted above.
				if (image == temp)
				{
					continue;
				}

				if (image.color.a != _targetAlphaValue) 
				{
					if (image.color.a > _targetAlphaValue) 
					{
						if (!_instant) 
						{
							image.SetAlpha (Mathf.Max (image.color.a - _deltaAlphaInterval, _targetAlphaValue));
						}
						else
						{
							image.SetAlpha (_targetAlphaValue);
						}

						if (image.color.a <= _targetAlphaValue)
						{
							checkCount++;
						}
						
					}
					else if (image.color.a < _targetAlphaValue)
					{
						if (!_instant) 
						{
							image.SetAlpha (Mathf.Min (image.color.a + _deltaAlphaInterval, _targetAlphaValue));
						}
						else
						{
							image.SetAlpha (_targetAlphaValue);
						}

						if (image.color.a >= _targetAlphaValue)
						{
							checkCount++;
						}
					}
				}
				else
				{
					checkCount++;
				}
			}

			// Once every Image has reached the target, the fade stops and the instant flag is
			// cleared, so the next call has to pass it again.
			if (count <= checkCount) 
			{
				_isFading = false;
				_instant = false;
			}
		}
	}
}
