using UnityEngine;

/// <summary>
/// A TextMesh with a shadow copy; SetText writes both.
/// </summary>
public class TextMeshWithShadow : MonoBehaviour
{
	public TextMesh text;
	public TextMesh shadow;

	public void SetText(string value)
	{
		if (text != null)
			text.text = value;
		if (shadow != null)
			shadow.text = value;
	}
}
