using UnityEngine;

/// <summary>
/// Base of one ad network inside the mediation: AdMediator adds each provider as a component and
/// reads the ready and showing flags the provider sets from its SDK callbacks.
/// </summary>
public abstract class AdImplementation : MonoBehaviour
{
	public AdProviders Provider { get; set; }

	public bool bannerReady { get; set; }
	public bool interstitialReady { get; set; }

	/// <summary>
	/// Set while the network shows its ad; AdMediator takes the change back to false as the end
	/// of the ad.
	/// </summary>
	public bool IsBannerShowed { get; set; }
	public bool IsInstitialShowed { get; set; }
	public bool IsVideoShowed { get; set; }

	public abstract void Initialize();

	/// <summary>
	/// Each Show call returns whether the network had an ad to show.
	/// </summary>
	public abstract bool ShowBanner();

	public abstract void RemoveBanner(bool cleanUp = false);

	public abstract bool ShowInterstitial();

	public abstract bool ShowVideo(int reward = 0);

	public abstract bool ShowOffersWall();

	/// <summary>
	/// The reward the network holds for the player, or -1 when there is none.
	/// </summary>
	public abstract long CheckReward();
}
