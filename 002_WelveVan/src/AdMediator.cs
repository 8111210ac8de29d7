using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TALNETRO;

/// <summary>
/// Ad mediation: builds the ad networks from the mediation list the server sends ("admed"), keeps
/// them per placement with the highest eCPM first, and asks them in that order until one shows.
/// How often interstitials and videos come and whether banners show follow the per-level bands of
/// Constants.AD_LISTS ("adsdist").
/// </summary>
public class AdMediator : MonoBehaviour
{
	// Placement type ids of the mediation list.
	private const string kBannerType = "1";
	private const string kInterstitialType = "2";
	private const string kVideoType = "3";

	private static AdMediator _instance;

	private List<AdImplementation> _providers = new List<AdImplementation>();
	private List<AdImplementation> _banners = new List<AdImplementation>();
	private List<AdImplementation> _interstitials = new List<AdImplementation>();
	private List<AdImplementation> _videos = new List<AdImplementation>();

	private AdImplementation _showingInterstitial;
	private AdImplementation _showingVideo;
	private bool _isAdStarted = false;
	private int _videoReward = 0;

	private int _interstitialCount = 0;
	private int _videoCount = 0;

	private bool _isAdsLoaded = false;

	/// <summary>
	/// A video shown with a reward has been watched to the end.
	/// </summary>
	public static event Action onVideoFinished;
	/// <summary>
	/// A video shown without a reward, or closed before its end, is over.
	/// </summary>
	public static event Action onVideoFinishedNoReward;
	/// <summary>
	/// An interstitial is over, or ShowAds found nothing to show.
	/// </summary>
	public static event Action onInterstitialFinished;

	public static AdMediator Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(AdMediator)) as AdMediator;
				if (_instance == null)
				{
					_instance = new GameObject("AdMediator").AddComponent<AdMediator>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// True once the mediation list has given at least one network the platform has.
	/// </summary>
	public bool IsAdsLoaded
	{
		get
		{
			return _isAdsLoaded;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnEnable()
	{
		NetworkCommunication.OnAdMediationInfoReturned += Initialize;
	}

	void OnDisable()
	{
		NetworkCommunication.OnAdMediationInfoReturned -= Initialize;
	}

	/// <summary>
	/// Rebuilds the placements from the list; the list is copied, so the caller may clear it
	/// afterwards. Names of networks the platform has no implementation for are skipped.
	/// </summary>
	public void Initialize(List<LanlaTix.Mediation> mediations)
	{
		_banners.Clear();
		_interstitials.Clear();
		_videos.Clear();

		if (mediations != null)
		{
			// Highest eCPM first; entries with the same eCPM keep the server's order.
			List<LanlaTix.Mediation> sorted = mediations.Where(m => m != null).OrderByDescending(m => m.ecpm).ToList();
			for (int i = 0; i < sorted.Count; i++)
			{
				AdImplementation ad = GetImplementation(sorted[i].name);
				if (ad == null)
				{
					continue;
				}
				switch (sorted[i].typeId)
				{
					case kBannerType:
						AddOnce(_banners, ad);
						break;
					case kInterstitialType:
						AddOnce(_interstitials, ad);
						break;
					case kVideoType:
						AddOnce(_videos, ad);
						break;
				}
			}
		}

		_isAdsLoaded = _banners.Count > 0 || _interstitials.Count > 0 || _videos.Count > 0;
	}

	public bool ShowBanner()
	{
		if (!AdList.ShowBanner(CurrentLevel()))
		{
			return false;
		}
		for (int i = 0; i < _banners.Count; i++)
		{
			if (_banners[i].ShowBanner())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The banner during play; false lets the game ask again later.
	/// </summary>
	public bool ShowInGameBanner()
	{
		return ShowBanner();
	}

	public void DestroyBanner(bool cleanUp = false)
	{
		for (int i = 0; i < _banners.Count; i++)
		{
			_banners[i].RemoveBanner(cleanUp);
		}
	}

	public bool ShowInterstitial()
	{
		// One full-screen ad at a time.
		if (_showingInterstitial != null || _showingVideo != null)
		{
			return false;
		}
		for (int i = 0; i < _interstitials.Count; i++)
		{
			if (_interstitials[i].ShowInterstitial())
			{
				_showingInterstitial = _interstitials[i];
				_isAdStarted = false;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A reward above 0 ends in onVideoFinished when the video is watched to the end; reward 0 is
	/// a forced video and ends in onVideoFinishedNoReward.
	/// </summary>
	public bool ShowVideo(int reward = 0)
	{
		if (_showingInterstitial != null || _showingVideo != null)
		{
			return false;
		}
		for (int i = 0; i < _videos.Count; i++)
		{
			if (_videos[i].ShowVideo(reward))
			{
				_showingVideo = _videos[i];
				_videoReward = reward;
				_isAdStarted = false;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With isCounted the call counts toward the level's frequencies and shows a video or an
	/// interstitial only when its count is reached. Without it an ad is wanted now: an
	/// interstitial, else a forced video; when neither network has one, onInterstitialFinished
	/// comes on the next frame so the caller waiting for the ad goes on.
	/// </summary>
	public void ShowAds(bool showBanner = false, bool isCounted = false)
	{
		if (showBanner)
		{
			ShowBanner();
		}

		if (isCounted)
		{
			long level = CurrentLevel();
			AdShowList list = AdList;
			_videoCount++;
			_interstitialCount++;

			int videoEvery = list.CountVideo(level);
			if (videoEvery > 0 && _videoCount >= videoEvery)
			{
				_videoCount = 0;
				if (ShowVideo(0))
				{
					return;
				}
			}
			int interstitialEvery = list.CountInterstitial(level);
			if (interstitialEvery > 0 && _interstitialCount >= interstitialEvery)
			{
				_interstitialCount = 0;
				ShowInterstitial();
			}
			return;
		}

		if (!ShowInterstitial() && !ShowVideo(0))
		{
			StartCoroutine(NoAdFinished());
		}
	}

	/// <summary>
	/// The reward the provider holds, or -1 when the platform has no such provider or it holds
	/// nothing.
	/// </summary>
	public long CheckReward(AdProviders provider)
	{
		for (int i = 0; i < _providers.Count; i++)
		{
			if (_providers[i].Provider == provider)
			{
				return _providers[i].CheckReward();
			}
		}
		return -1;
	}

	void Update()
	{
		// A provider raises its showing flag while its ad is on screen; the flag going back down
		// is the end of the ad. For a video that is the reward.
		if (_showingVideo != null)
		{
			if (_showingVideo.IsVideoShowed)
			{
				_isAdStarted = true;
			}
			else if (_isAdStarted)
			{
				FinishVideo(true);
			}
		}
		if (_showingInterstitial != null)
		{
			if (_showingInterstitial.IsInstitialShowed)
			{
				_isAdStarted = true;
			}
			else if (_isAdStarted)
			{
				FinishInterstitial();
			}
		}
	}

	void OnApplicationPause(bool paused)
	{
		// A full-screen ad sends the app to the background. Coming back while an ad is still
		// counted as showing ends it there: a video not yet rewarded ends without its reward.
		if (!paused)
		{
			if (_showingVideo != null)
			{
				FinishVideo(false);
			}
			if (_showingInterstitial != null)
			{
				FinishInterstitial();
			}
		}
	}

	private void FinishVideo(bool watched)
	{
		int reward = _videoReward;
		_showingVideo.IsVideoShowed = false;
		_showingVideo = null;
		_videoReward = 0;
		_isAdStarted = false;
		if (watched && reward > 0)
		{
			if (onVideoFinished != null)
			{
				onVideoFinished();
			}
		}
		else if (onVideoFinishedNoReward != null)
		{
			onVideoFinishedNoReward();
		}
	}

	private void FinishInterstitial()
	{
		_showingInterstitial.IsInstitialShowed = false;
		_showingInterstitial = null;
		_isAdStarted = false;
		if (onInterstitialFinished != null)
		{
			onInterstitialFinished();
		}
	}

	IEnumerator NoAdFinished()
	{
		yield return null;
		if (onInterstitialFinished != null)
		{
			onInterstitialFinished();
		}
	}

	/// <summary>
	/// The networks the first commit holds: BTAdsiAd registers as Flurry (the list also names it
	/// iAd), BTAdsSuperSonic as SuperSonicAds.
	/// </summary>
	private AdImplementation GetImplementation(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		if (string.Equals(name, AdProviders.Flurry.ToString(), StringComparison.OrdinalIgnoreCase)
			|| string.Equals(name, "iAd", StringComparison.OrdinalIgnoreCase))
		{
			return AddProvider<BTAdsiAd>();
		}
		if (string.Equals(name, AdProviders.SuperSonicAds.ToString(), StringComparison.OrdinalIgnoreCase)
			|| string.Equals(name, "SuperSonic", StringComparison.OrdinalIgnoreCase))
		{
			return AddProvider<BTAdsSuperSonic>();
		}
		return null;
	}

	/// <summary>
	/// One component per network, made and initialised the first time the list names it.
	/// </summary>
	private T AddProvider<T>() where T : AdImplementation
	{
		for (int i = 0; i < _providers.Count; i++)
		{
			if (_providers[i] is T)
			{
				return (T)_providers[i];
			}
		}
		T ad = gameObject.AddComponent<T>();
		_providers.Add(ad);
		ad.Initialize();
		return ad;
	}

	private static void AddOnce(List<AdImplementation> list, AdImplementation ad)
	{
		if (!list.Contains(ad))
		{
			list.Add(ad);
		}
	}

	/// <summary>
	/// Until the server sends its bands, the defaults of an empty list apply (no banner,
	/// interstitial every 5, video every 15).
	/// </summary>
	private AdShowList AdList
	{
		get
		{
			if (Constants.AD_LISTS == null)
			{
				Constants.AD_LISTS = new AdShowList();
			}
			return Constants.AD_LISTS;
		}
	}

	private long CurrentLevel()
	{
		if (PlayerProfile.Level == null)
		{
			return 0;
		}
		return Encryption.DecryptLong("<data-key-1>", "<data-key-2>", PlayerProfile.Level.Number);
	}
}
