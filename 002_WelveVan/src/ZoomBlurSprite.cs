using UnityEngine;

/// <summary>
/// The slot's zoom-blurred background: a blur strength, a tint that eases toward a colour, and a
/// zoom that follows the strength when UpdateZoom is called.
/// </summary>
public class ZoomBlurSprite : MonoBehaviour
{
	public float BlurStrength;
	public float zoomPerStrength = 0.01f;
	public SpriteRenderer spriteRenderer;

	private Color _color = Color.white;
	private Vector3 _baseScale = Vector3.one;
	private bool _hasBaseScale;

	public void SetColor(Color color)
	{
		_color = color;
		ApplyColor();
	}

	public void UpdateColor(Color color, float t)
	{
		_color = Color.Lerp(_color, color, t);
		ApplyColor();
	}

	public void UpdateZoom()
	{
		if (!_hasBaseScale)
		{
			_baseScale = transform.localScale;
			_hasBaseScale = true;
		}
		transform.localScale = _baseScale * (1f + BlurStrength * zoomPerStrength);
	}

	private void ApplyColor()
	{
		if (spriteRenderer != null)
			spriteRenderer.color = _color;
	}
}
