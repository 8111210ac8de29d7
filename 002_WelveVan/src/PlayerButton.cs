using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One character of the character list: its data and its icon and its unlocked icon.
/// </summary>
public class PlayerButton : MonoBehaviour
{
	public Image icon;

	private CharacterData _data;
	private Sprite _icon;

	public CharacterData data
	{
		get { return _data; }
	}

	public void Initialize(CharacterData data, Sprite iconSprite, Sprite unlockedIcon)
	{
		_data = data;
		_icon = iconSprite;
		if (icon != null)
			icon.sprite = _icon;
	}
}
