using UnityEngine;

/// <summary>
/// A TextMesh with a shadow copy; SetText writes both.
/// </summary>
public class TextMeshWithShadow : MonoBehaviour
{
	public TextMesh text;
	public TextMesh shadow;

	private string _text = string.Empty;

	public string currentText
	{
		get { return _text; }
	}

	public void SetText(string value)
	{
		_text = value;
		if (text != null)
			text.text = value;
		if (shadow != null)
			shadow.text = value;
	}
}
