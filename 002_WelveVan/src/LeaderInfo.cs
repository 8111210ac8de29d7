using UnityEngine;
using UnityEngine.UI;
using LanlaTix;

/// <summary>
/// One row of the leaderboard: rank, name, score and the player's picture (or the default one).
/// </summary>
public class LeaderInfo : MonoBehaviour
{
	public Text rankText;
	public Text nameText;
	public Text scoreText;
	public Image userImage;
	public GameObject imageDefault;

	private int _rank;
	private string _fullName = string.Empty;
	private long _score;

	public int rank
	{
		get { return _rank; }
	}

	public string fullName
	{
		get { return _fullName; }
	}

	public long score
	{
		get { return _score; }
	}

	public void SetupInfo(LeaderboardScore info)
	{
		_rank = info.rank;
		_fullName = info.fullName != null ? info.fullName : string.Empty;
		if (rankText != null)
			rankText.text = _rank.ToString();
		if (nameText != null)
			nameText.text = _fullName;
		SetNewScore(info.score);
	}

	public void SetNewScore(long score)
	{
		_score = score;
		if (scoreText != null)
			scoreText.text = TALNETRO.Conversion.AddCommas(score);
	}

	/// <summary>
	/// Clears the row for reuse.
	/// </summary>
	public void Cleanup()
	{
		_rank = 0;
		_fullName = string.Empty;
		_score = 0;
		if (userImage != null)
			userImage.sprite = null;
	}
}
