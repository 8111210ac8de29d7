/*
 * Wraps the Supersonic agent for interstitials, rewarded videos and the offer wall, and keeps
 * offer wall earnings in PlayerPrefs as encrypted values. Start initializes the agent and each ad
 * unit. The init and ready events, subscribed in OnEnable, set the local readiness flags that the
 * Show methods check before asking the agent again. Offer wall credit events update a stored
 * running total and a pending reward; CheckReward reads the pending reward and ResetOfferRewards
 * sets it back to zero. Rewarded video events also update a watched counter and send analytics.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class BTAdsSuperSonic : AdImplementation
{
    private const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

    private bool _isOfferwallReady = false;
    private bool _isVideoReady = false;
    /// <summary>
    /// Records whether the current video was requested with reward 0; the reward event reads it to
    /// report the video type to analytics.
    /// </summary>
    private bool _isVideoForced = false;

    private bool _isInterstitialReady = false;

    #region Public Methods

    public BTAdsSuperSonic()
    {

    }

    public override void Initialize()
    {
    }

    public override bool ShowBanner()
    {
        return false;
    }

    public override void RemoveBanner(bool cleanUp = false)
    {

    }

    /// <summary>
    /// Requires both the local flag, set by InterstitialReadyEvent, and the agent's own readiness.
    /// While the flag is unset it returns false without calling the agent.
    /// </summary>
    public override bool ShowInterstitial()
    {
        PlatformDebugConsole.Print(" ****** SAM SHOW INTERSTITIAL CALLED");

        if (_isInterstitialReady)
        {
            bool isReady = Supersonic.Agent.isInterstitialReady();
            if (isReady) Supersonic.Agent.showInterstitial();
            return isReady;
        }

        return _isInterstitialReady;
    }

    /// <summary>
    /// Uses the same two-step check as interstitials; here the flag is set once rewarded video init
    /// succeeds.
    /// </summary>
    public override bool ShowVideo(int reward = 0)
    {
        if (_isVideoReady)
        {
            bool isReady = Supersonic.Agent.isRewardedVideoAvailable();
            if (isReady)
            {
                // A reward of 0 counts as a forced view, and any other value as a view the player
                // chose.
                if (reward == 0)
                {
                    _isVideoForced = true;
                }
                else
                {
                    _isVideoForced = false;
                }
                Supersonic.Agent.showRewardedVideo();
            }
            return isReady;
        }
        return _isVideoReady;
    }

    public override bool ShowOffersWall()
    {
        if (_isOfferwallReady)
        {
            Supersonic.Agent.showOfferwall();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns nothing until the offer wall visit flag is 1. A missing key defaults to an encrypted
    /// 0, which decrypts to 0, so the method returns -1. A stored nonzero amount is returned and
    /// stays stored, because this method does not clear it.
    /// </summary>
    public override long CheckReward()
    {
        long result = -1;
        if (PlayerPrefs.GetInt("BigTimeVisitedSupersonicOffers", 0) == 1)
        {
            string defStr = TALNETRO.Encryption.Encrypt(EncryptionKey, "ss-ow-rw", 0);
            string earn = PlayerPrefs.GetString("BigTime_ss-ow-rw", defStr);
            result = TALNETRO.Encryption.DecryptInt(EncryptionKey, "ss-ow-rw", earn);
            if (result != 0)
            {
                return result;
            }
        }
        return -1;
    }

    /// <summary>
    /// Writes an encrypted 0 under the pending reward key, so CheckReward returns -1 until new
    /// credits arrive.
    /// </summary>
    public void ResetOfferRewards()
    {
        string earn = TALNETRO.Encryption.Encrypt(EncryptionKey, "ss-ow-rw", 0);
        PlayerPrefs.SetString("BigTime_ss-ow-rw", earn);
    }

    /// <summary>
    /// Unity runs Start after Awake and OnEnable, so every handler is already subscribed when the
    /// init calls below raise their events.
    /// </summary>
    private void Start()
    {
		Supersonic.Agent.start();

	    // The device identifier is passed as the user id for all three ad units.
	    string udi = SystemInfo.deviceUniqueIdentifier;
		string appkey = "SUPERSONIC_APP_KEY_PLACEHOLDER";
		Supersonic.Agent.initRewardedVideo(appkey, udi);
        Supersonic.Agent.initOfferwall(appkey, udi);

        Supersonic.Agent.initInterstitial(appkey, udi);

        Supersonic.Agent.validateIntegration();
    }
    #endregion

    #region Monobehaviour Methods

    private void Awake()
    {
        Provider = AdProviders.SuperSonicAds;
    }

    /// <summary>
    /// Forwards pause and resume to the agent, and on each resume asks again for offer wall
    /// credits.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            Supersonic.Agent.onPause();
        }
        else
        {
            Supersonic.Agent.onResume();
            Supersonic.Agent.getOfferwallCredits();
        }
    }
    #endregion



    #region SupersonicEvents

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable. Adding one without the other
    /// would leave a stale handler, or call it twice after the component is re-enabled.
    /// </summary>
    void OnEnable()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent += VideoStartEvent;
        SupersonicEvents.onVideoEndEvent += VideoEndEvent;
        SupersonicEvents.onOfferwallInitSuccessEvent += OfferwallInitSuccessEvent;
        SupersonicEvents.onOfferwallInitFailEvent += OfferwallInitFailEvent;
        SupersonicEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;
        SupersonicEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;
        SupersonicEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
        SupersonicEvents.onOfferwallShowFailEvent += OfferwallShowFailEvent;
        SupersonicEvents.onGetOfferwallCreditsFailEvent += GetOfferwallCreditsFailEvent;

        SupersonicEvents.onInterstitialInitSuccessEvent += InterstitialInitSuccessEvent;
        SupersonicEvents.onInterstitialInitFailedEvent += InterstitialInitFailEvent;
        SupersonicEvents.onInterstitialReadyEvent += InterstitialReadyEvent;
        SupersonicEvents.onInterstitialLoadFailedEvent += InterstitialLoadFailedEvent;

        SupersonicEvents.onInterstitialShowSuccessEvent += InterstitialShowSuccessEvent;
        SupersonicEvents.onInterstitialShowFailedEvent += InterstitialShowFailEvent;
        SupersonicEvents.onInterstitialClickEvent += InterstitialAdClickedEvent;
        SupersonicEvents.onInterstitialOpenEvent += InterstitialAdOpenedEvent;
        SupersonicEvents.onInterstitialCloseEvent += InterstitialAdClosedEvent;
    }
    
    void OnDisable()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent -= VideoStartEvent;
        SupersonicEvents.onVideoEndEvent -= VideoEndEvent;
        SupersonicEvents.onOfferwallInitSuccessEvent -= OfferwallInitSuccessEvent;
        SupersonicEvents.onOfferwallInitFailEvent -= OfferwallInitFailEvent;
        SupersonicEvents.onOfferwallOpenedEvent -= OfferwallOpenedEvent;
        SupersonicEvents.onOfferwallAdCreditedEvent -= OfferwallAdCreditedEvent;
        SupersonicEvents.onOfferwallClosedEvent -= OfferwallClosedEvent;
        SupersonicEvents.onOfferwallShowFailEvent -= OfferwallShowFailEvent;
        SupersonicEvents.onGetOfferwallCreditsFailEvent -= GetOfferwallCreditsFailEvent;
        SupersonicEvents.onInterstitialInitSuccessEvent -= InterstitialInitSuccessEvent;
        SupersonicEvents.onInterstitialInitFailedEvent -= InterstitialInitFailEvent;
        SupersonicEvents.onInterstitialReadyEvent -= InterstitialReadyEvent;
        SupersonicEvents.onInterstitialLoadFailedEvent -= InterstitialLoadFailedEvent;

        SupersonicEvents.onInterstitialShowSuccessEvent -= InterstitialShowSuccessEvent;
        SupersonicEvents.onInterstitialShowFailedEvent -= InterstitialShowFailEvent;
        SupersonicEvents.onInterstitialClickEvent -= InterstitialAdClickedEvent;
        SupersonicEvents.onInterstitialOpenEvent -= InterstitialAdOpenedEvent;
        SupersonicEvents.onInterstitialCloseEvent -= InterstitialAdClosedEvent;
    }

    /************* RewardedVideo AdInfo Delegates *************/
    private void RewardedVideoInitSuccessEvent()
    {
        _isVideoReady = true;
    }

    private void RewardedVideoInitFailEvent(SupersonicError error)
    {

    }

    private void RewardedVideoAdOpenedEvent()
    { }

    private void RewardedVideoAdClosedEvent()
    { }

    private void VideoAvailabilityChangedEvent(bool available)
    {
        Debug.Log("******* VideoAvailabilityChangedEvent was called videos availability is now " + available);
    }

    private void VideoStartEvent()
    { IsVideoShowed = true; }

    private void VideoEndEvent()
    { }

    /// <summary>
    /// Runs for each completed rewarded view. It increments and saves the stored counter, sends the
    /// new count and the forced or chosen type as analytics events, and clears the showing flag set
    /// in VideoStartEvent.
    /// </summary>
    private void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
    {
        int watched = PlayerPrefs.GetInt("w_ads_watched", 0) + 1;

        Analytics.CustomEvent("Amount of Video Ads Watched", new Dictionary<string, object>
            {
                { "Amount", watched }
            });

        PlayerPrefs.SetInt("w_ads_watched", watched);

        Analytics.CustomEvent("Type of Video Ads Watched", new Dictionary<string, object>
        {
            { "Type", _isVideoForced ? "Forced to watch" : "Chose to watch" }
        });

        IsVideoShowed = false;
    }

    /// <summary>
    /// Marking the offer wall ready lets ShowOffersWall work, and credits are fetched right after
    /// init.
    /// </summary>
    private void OfferwallInitSuccessEvent()
    {
        _isOfferwallReady = true;
        Supersonic.Agent.getOfferwallCredits();
    }

    private void OfferwallInitFailEvent(SupersonicError error)
    {

    }

    private void OfferwallOpenedEvent()
    {
    }

    private void OfferwallShowFailEvent(SupersonicError error)
    {
    }

    /// <summary>
    /// Works on two stored numbers: the last total credits seen and the pending reward. Both are
    /// read with an encrypted 0 as the default, so a first run starts from zero. The dictionary
    /// values must be strings holding integers, or the cast or conversion throws.
    /// </summary>
    private void OfferwallAdCreditedEvent(Dictionary<string, object> dict)
    {
        if (PlayerPrefs.GetInt("BigTimeVisitedSupersonicOffers", 0) == 1)
        {
            int credits = Convert.ToInt32((string)dict["credits"]);
            int totalCredits = Convert.ToInt32((string)dict["totalCredits"]);

            string defStr = TALNETRO.Encryption.Encrypt(EncryptionKey, "ss-ow-tot", 0);
            string totalEarned = PlayerPrefs.GetString("BigTime_ss-ow-tot", defStr);
            int totalEarnedInt = TALNETRO.Encryption.DecryptInt(EncryptionKey, "ss-ow-tot", totalEarned);

            // A total that is not above the stored one adds nothing, so repeated reports of the
            // same total are not paid twice.
            if (totalEarnedInt < totalCredits)
            {
                string defRw = TALNETRO.Encryption.Encrypt(EncryptionKey, "ss-ow-rw", 0);
                string earn = PlayerPrefs.GetString("BigTime_ss-ow-rw", defRw);
                int earnInt = TALNETRO.Encryption.DecryptInt(EncryptionKey, "ss-ow-rw", earn);

                int newCachedRewardAmount = 0;
                //Check if credit amount greater than or equal to total cached, 
                if (credits >= totalCredits)
                {
                    newCachedRewardAmount = credits - totalEarnedInt;
                    if (newCachedRewardAmount <= 0)
                    {
                        newCachedRewardAmount = 0;
                    }
                }
                else
                {
                    newCachedRewardAmount = credits;
                }

                // Adds to whatever is still pending, so several credit events before CheckReward
                // accumulate.
                int totalRewardAmount = earnInt + newCachedRewardAmount;

                string enc = TALNETRO.Encryption.Encrypt(EncryptionKey, "ss-ow-rw", totalRewardAmount);
                PlayerPrefs.SetString("BigTime_ss-ow-rw", enc);

                // The new total is stored only after the reward and becomes the baseline for the
                // next comparison.
                string encCred = TALNETRO.Encryption.Encrypt(EncryptionKey, "ss-ow-tot", totalCredits);
                PlayerPrefs.SetString("BigTime_ss-ow-tot", encCred);
            }
        }
        else
        {
            // Before the visit flag is set only the baseline moves, so credits earned earlier are
            // never added to the pending reward later.
            int totalCredits = Convert.ToInt32((string)dict["totalCredits"]);
            string encCred = TALNETRO.Encryption.Encrypt(EncryptionKey, "ss-ow-tot", totalCredits);
            PlayerPrefs.SetString("BigTime_ss-ow-tot", encCred);
        }
    }

    private void GetOfferwallCreditsFailEvent(SupersonicError error)
    {
    }

    private void OfferwallClosedEvent()
    {
    }

    /************* Interstitial AdInfo Delegates *************/

    void InterstitialInitSuccessEvent()
    {
        Debug.Log("InterstitialInitSuccessEvent");
        // Loading starts as soon as init succeeds; InterstitialReadyEvent then marks the unit
        // ready.
        Supersonic.Agent.loadInterstitial();
    }

    void InterstitialLoadFailedEvent(SupersonicError error)
    {
        Debug.Log("InterstitialLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());
    }


    void InterstitialShowSuccessEvent()
    {
        Debug.Log("InterstitialShowSuccessEvent");
    }

    void InterstitialShowFailEvent(SupersonicError error)
    {
        Debug.Log("InterstitialShowFailEvent, code :  " + error.getCode() + ", description : " + error.getDescription());
    }

    void ISAvailability(bool available)
    {
        _isInterstitialReady = available;
    }

    void InterstitialAdClickedEvent()
    {
        Debug.Log("InterstitialAdClickedEvent");
    }

    void InterstitialAdClosedEvent()
    {
        Debug.Log("InterstitialAdClosedEvent");
        // Requests the next interstitial as soon as one closes.
        Supersonic.Agent.loadInterstitial();
    }

    void InterstitialInitFailEvent(SupersonicError error)
    {
        Debug.Log("InterstitialInitFailEvent, code :  " + error.getCode() + ", description : " + error.getDescription());
    }

    void InterstitialReadyEvent()
    {
        Debug.Log("InterstitialReadyEvent");
        _isInterstitialReady = true;
    }

    void InterstitialAdOpenedEvent()
    {
        Debug.Log("InterstitialAdOpenedEvent");
    }

    #endregion
}
