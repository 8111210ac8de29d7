/*
 * Handles only banners: ShowBanner reports whether a banner has been received, while interstitial,
 * video and offer wall requests fail and CheckReward gives -1. Private callback handlers keep the
 * readiness and showing flags inherited from AdImplementation in step with ad events. Awake tags
 * the instance with the Flurry provider value.
 */
using UnityEngine;

public class BTAdsiAd : AdImplementation
{
    private bool _debug = true;

    #region Public Methods

    public BTAdsiAd()
    {
    }

    /// <summary>
    /// Static, so every instance shares it; Initialize logs only while it is set.
    /// </summary>
    static private bool instanceFound = false;

    public override void Initialize()
    {
        if (instanceFound)
        {
            Debug.Log("LOAD iAd 1");
        }
    }

    /// <summary>
    /// Displays nothing itself. It returns true only after OnReceiveAd has marked a banner ready
    /// and no failure or clean-up has cleared that flag since.
    /// </summary>
    public override bool ShowBanner()
    {
        if (bannerReady)
        {
            Debug.Log("SHOW iAd 3");
            return true;
        }
        else
        {
            Debug.Log("LOAD iAd 3");
            return false;
        }
    }

    /// <summary>
    /// Without cleanUp the banner stays marked ready, so a later ShowBanner still returns true.
    /// </summary>
    public override void RemoveBanner(bool cleanUp = false)
    {
        if (cleanUp)
        {
            bannerReady = false;
        }
    }

    public override bool ShowInterstitial()
    {
        return false;
    }

    public override bool ShowVideo(int reward = 0)
    {
        return false;
    }

    public override bool ShowOffersWall()
    {
        return false;
    }

    /// <summary>
    /// -1 is the no-reward result, the same value BTAdsSuperSonic returns when nothing is pending.
    /// </summary>
    public override long CheckReward()
    {
        return -1;
    }


    #endregion

    #region Monobehaviour Methods
    void Awake()
    {
        Provider = AdProviders.Flurry;
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }
    #endregion



    #region AD Delegates

    /// <summary>
    /// The receive and failure callbacks drive bannerReady, which is the flag ShowBanner reads.
    /// </summary>
    void OnReceiveAd()
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnReceiveAd() Fired.");
        bannerReady = true;

    }

    void OnFailedToReceiveAd(string err)
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnFailedToReceiveAd() Fired. Error: " + err);
        // Failed to receive an ad
        bannerReady = false;
    }

    /// <summary>
    /// The present and dismiss callbacks track whether the banner screen is up, separately from
    /// readiness.
    /// </summary>
    void OnPresentScreen()
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnPresentScreen() Fired.");
        IsBannerShowed = true;
    }

    void OnDismissScreen()
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnDismissScreen() Fired.");
        IsBannerShowed = false;
    }

    void OnLeaveApplication()
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnLeaveApplication() Fired.");
    }

    /// <summary>
    /// These handlers set interstitialReady and IsInstitialShowed, though ShowInterstitial in this
    /// class does not read them.
    /// </summary>
    void OnReceiveAdInterstitial()
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnReceiveAdInterstitial() Fired.");
        interstitialReady = true;
    }

    void OnFailedToReceiveAdInterstitial(string err)
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnFailedToReceiveAdInterstitial() Fired. Error: " + err);
        // Failed to receive an ad
        interstitialReady = false;
    }

    void OnPresentScreenInterstitial()
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnPresentScreenInterstitial() Fired.");
        IsInstitialShowed = true;
    }

    void OnDismissScreenInterstitial()
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnDismissScreenInterstitial() Fired.");
        IsInstitialShowed = false;
    }

    void OnLeaveApplicationInterstitial()
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnLeaveApplicationInterstitial() Fired.");
    }

    private void OnAdShown()
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnAdShown() Fired.");
        // Counts the banner as showing only on the game-over panel, or on the free-stuff panel
        // when it was reached from game over; on other panels the flag is left unchanged.
        if (PanelManager.Instance.type == PANEL.GAMEOVER || (PanelManager.Instance.lastType == PANEL.GAMEOVER && PanelManager.Instance.type == PANEL.FREE_STUFF))
            IsBannerShowed = true;
    }

    private void OnAdHidden()
    {
        if (_debug) Debug.Log(GetType().ToString() + " - OnAdHidden() Fired.");
        IsBannerShowed = false;
    }
    #endregion
}
