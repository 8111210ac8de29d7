/*
 * Turns per-ad-type lists of level ranges from LanlaTix.AdChecking into local AdCheckInfo copies,
 * then answers for a given level whether banners show and how often interstitials and videos
 * appear. Each query scans its list in order and uses the first entry whose range holds the level.
 * When no entry matches, the query returns a fixed default.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdShowList
{
    private List<AdCheckInfo> _banners;
    private List<AdCheckInfo> _interstitials;
    private List<AdCheckInfo> _videos;

    public AdShowList(List<LanlaTix.AdChecking> banners = null, List<LanlaTix.AdChecking> interstitials = null, List<LanlaTix.AdChecking> videos = null)
    {
        _banners = new List<AdCheckInfo>();
        _interstitials = new List<AdCheckInfo>();
        _videos = new List<AdCheckInfo>();
        if (banners != null)
            SetInfo(ref _banners, banners);

        if (interstitials != null)
            SetInfo(ref _interstitials, interstitials);

        if (videos != null)
            SetInfo(ref _videos, videos);
    }

    /// <summary>
    /// Ranges are open below and closed above, so an entry with levelMin 0 and levelMax 10 matches
    /// levels 1 through 10 but not level 0. With no match, banners stay hidden.
    /// </summary>
    public bool ShowBanner(long level)
    {
        for (int i = 0; i < _banners.Count; i++)
        {
            if (level > _banners[i].levelMin && level <= _banners[i].levelMax)
            {
                return _banners[i].isShow;
            }
        }
        return false;
    }

    public int CountInterstitial(long level)
    {
        // Fallback used when no range holds the level; CountVideo uses 15 instead.
        int count = 5;
        for (int i = 0; i < _interstitials.Count; i++)
        {
            if (level > _interstitials[i].levelMin && level <= _interstitials[i].levelMax)
            {
                count = _interstitials[i].frequency;
                break;
            }
        }
        return count;
    }

    public int CountVideo(long level)
    {

        int count = 15;
        for (int i = 0; i < _videos.Count; i++)
        {
            if (level > _videos[i].levelMin && level <= _videos[i].levelMax)
            {
                count = _videos[i].frequency;
                break;
            }
        }
        return count;
    }

    /// <summary>
    /// Copies only the range and frequency fields and appends them in source order, so an earlier
    /// source entry wins where ranges overlap.
    /// </summary>
    private void SetInfo(ref List<AdCheckInfo> adInfos, List<LanlaTix.AdChecking> ads)
    {
        for (int i = 0; i < ads.Count; i++)
        {
            AdCheckInfo adInfo = new AdCheckInfo();
            adInfo.levelMin = ads[i].levelMin;
            adInfo.levelMax = ads[i].levelMax;
            adInfo.frequency = ads[i].frequency;
            adInfos.Add(adInfo);
        }
    }
}

public class AdCheckInfo
{
    public long levelMin;
    public long levelMax;
    public int frequency;
    public AdCheckInfo(long lvMin = 0, long lvMax = 100, int freq = 5)
    {
        this.levelMin = lvMin;
        this.levelMax = lvMax;
        this.frequency = freq;
    }

    /// <summary>
    /// A frequency of zero or below turns the banner off for that range.
    /// </summary>
    public bool isShow
    {
        get
        {
            return frequency > 0 ? true : false;
        }
    }
}
