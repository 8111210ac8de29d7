using UnityEngine;

/// <summary>
/// The game-over tip shown instead of the leaderboard; each update shows the next tip.
/// </summary>
public class ProTip : MonoBehaviour
{
	public LocalizedTextUI text;
	public string[] tipKeys;

	private int _index = -1;

	public void UpdateTip()
	{
		if (tipKeys == null || tipKeys.Length == 0)
			return;
		_index = (_index + 1) % tipKeys.Length;
		if (text != null)
			text.UpdateKey(tipKeys[_index]);
	}
}
