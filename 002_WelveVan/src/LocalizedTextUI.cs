using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the localized text of a key in the Text of its object.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizedTextUI : MonoBehaviour
{
	private Text _text;

	private Text Label
	{
		get
		{
			if (_text == null)
			{
				_text = GetComponent<Text>();
			}
			return _text;
		}
	}

	public void UpdateKey(string key)
	{
		Label.text = LanguageManager.Instance.GetTextValue(key);
	}

	/// <summary>
	/// The key's text with {0}, {1}, ... replaced by the values in order.
	/// </summary>
	public void UpdateKeyAndReplaceString(string key, string[] values)
	{
		Label.text = LocalizedObject.GetNewString(LanguageManager.Instance.GetTextValue(key), values);
	}
}
