// Stands in for the Supersonic ad SDK's Supersonic agent: starts and loads nothing, so no ad is ever ready.
public class Supersonic
{
	private static Supersonic _agent;

	private Supersonic()
	{
	}

	public static Supersonic Agent
	{
		get
		{
			if (_agent == null)
			{
				_agent = new Supersonic();
			}
			return _agent;
		}
	}

	public void start()
	{
	}

	public void onPause()
	{
	}

	public void onResume()
	{
	}

	public void validateIntegration()
	{
	}

	public void initRewardedVideo(string appKey, string userId)
	{
	}

	public void showRewardedVideo()
	{
	}

	public bool isRewardedVideoAvailable()
	{
		return false;
	}

	public void initOfferwall(string appKey, string userId)
	{
	}

	public void showOfferwall()
	{
	}

	public void getOfferwallCredits()
	{
	}

	public void initInterstitial(string appKey, string userId)
	{
	}

	public void loadInterstitial()
	{
	}

	public void showInterstitial()
	{
	}

	public bool isInterstitialReady()
	{
		return false;
	}
}
