using System;

/// <summary>
/// Credits and bet of a Slot. The slot takes totalBet() from credits when a spin starts and adds
/// the spin's wins when the reels stop.
/// </summary>
[Serializable]
public class SlotCredits
{
	public long credits;
	public int betPerLine = 1;
	public int maxBetPerLine = 10;
	public int linesPlayed = 1;

	public long totalBet()
	{
		return (long)betPerLine * linesPlayed;
	}

	public long totalCredits()
	{
		return credits;
	}

	/// <summary>
	/// Credits as the readout shows them: the bet is gone as soon as a spin starts and the wins
	/// are in once the reels stop.
	/// </summary>
	public long totalCreditsReadout()
	{
		return credits;
	}

	public void setCredits(long value)
	{
		credits = value;
	}

	/// <summary>One step up, up to maxBetPerLine.</summary>
	public void incBetPerLine()
	{
		if (betPerLine < maxBetPerLine)
		{
			betPerLine++;
		}
	}

	/// <summary>One step down, not below 1.</summary>
	public void decBetPerLine()
	{
		if (betPerLine > 1)
		{
			betPerLine--;
		}
	}

	public void DisplayLinesPlayed(int count)
	{
	}

	public void HideLinesPlayed()
	{
	}

	public void DisplayLinesAt(int line)
	{
	}
}
