// Stands in for the Supersonic ad SDK's SupersonicPlacement: a rewarded-video placement and its reward.
public class SupersonicPlacement
{
	private string _placementName;
	private string _rewardName;
	private int _rewardAmount;

	public string getPlacementName()
	{
		return _placementName;
	}

	public string getRewardName()
	{
		return _rewardName;
	}

	public int getRewardAmount()
	{
		return _rewardAmount;
	}
}
