/*
 * Shows a ranked list of leaderboard rows parsed from JSON, reusing row objects between loads.
 * LoadItem hides the old avatars, deserializes and sorts the entries by rank, then fills rows in
 * order: existing rows first, then pooled objects, then new instances. For the player's own row,
 * SetLeaderInfo reconciles the server score with the offline high-score cache. RefreshLayout then
 * sizes the content and turns on vertical scrolling once the rows are taller than MAX_HEIGHT. When
 * scrolling is on and the player's row exists, the list jumps near that row. _leader, _children
 * and _currentLeader are shared by all these steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using LanlaTix;
using TALNETRO;

[RequireComponentAttribute( typeof(VerticalLayoutGroup) )]
public class LeaderboardContent : MonoBehaviour
{
	public ScrollRect scrollRect;
    public GameObject leaderInfoPrefab;
	public GameObject loader;
	public RectTransform myRectTransform;
	public VerticalLayoutGroup layout;
    public GameObject[] leaderInfoPools;
    public float itemHeight = 180f;
    /// <summary>
    /// Content taller than this turns on vertical scrolling; at this height or less the list stays
    /// fixed at the top.
    /// </summary>
    private const float MAX_HEIGHT = 560f;
	/// <summary>
	/// Count of rows filled by the latest LoadItem; ClearObject resets it, and RefreshLayout uses
	/// it to compute the height.
	/// </summary>
	private int _children = 0;
    private string _data;
    public static bool IS_FORCE_UPDATE = false;
    private List<LeaderInfo> _leader;
    /// <summary>
    /// The row whose name matches the player's name, ignoring case. SetLeaderInfo sets it, and
    /// RefreshLayout looks it up again, leaving it null when the player is absent.
    /// </summary>
    private LeaderInfo _currentLeader = null;
	
	public int CountLeader()
	{
		if(_leader != null)
			return _leader.Count;
		return 0;
	}
	
	public long GetBestScore()
	{
		if(_currentLeader != null)
			return _currentLeader.score;
		// -1 means the player has no row in the current list.
		return -1;
	}
	
	void Awake()
	{
		_children = 0;
		loader.SetActive(false);
	}
	
	/// <summary>
	/// Rows are not destroyed: each one is cleaned up, its avatar hidden and the default image
	/// shown, so the next load can reuse it. The list itself is only created on the first call.
	/// </summary>
	void ClearObject()
	{
		if(_leader != null)
		{
			for(int i = 0; i < _leader.Count; i ++)
            {
                _leader[i].Cleanup();
                _leader[i].userImage.transform.parent.gameObject.SetActive(false);
                _leader[i].imageDefault.SetActive(true);
            }
		}
		else
			_leader = new List<LeaderInfo>();
		
		_children = 0;
	}

    public void ResetPosition()
    {
        if(_currentLeader != null)
        {
            // Jumps to the player only while scrolling is on; otherwise the list rests at the top.
            if (scrollRect.vertical)
                CheckLeaderPosition();
            else
                myRectTransform.anchoredPosition = Vector2.zero;
        }
        else
            myRectTransform.anchoredPosition = Vector2.zero;
    }
	
	public void LoadItem(string data)
	{
		ClearObject();
        _data = data;
        List<LeaderboardScore> datas = JsonConvert.DeserializeObject<List<LeaderboardScore>>(_data);

        //bubble sorting
        if (datas.Count > 0) //reordering by server rank
        {
            for (int i = 0; i < datas.Count; i++)
            {
                if ((i + 1) < datas.Count)
                {
                    if (datas[i].rank > datas[i + 1].rank)
                    {
                        LeaderboardScore tmpReceiveData = datas[i];
                        datas[i] = datas[i + 1];
                        datas[i + 1] = tmpReceiveData;
                        // After any swap, i becomes -1 and the loop's increment restarts the scan
                        // at 0, so sorting ends only after a full pass with no swap. Ranks [3,1,2]
                        // become [1,3,2], then [1,2,3], then one clean pass. Equal ranks are never
                        // swapped.
                        i = -1;
                    }
                }
            }
        }

        // Row i is reused when it exists, otherwise CreateObject appends a new one, so _leader[i]
        // always matches datas[i].
        for (int i=0; i<datas.Count; i++)		
		{
			_children ++;
			if(_leader.Count > i)
				SetLeaderInfo(datas[i], _leader[i]);
			else
				CreateObject(datas[i], i);	
		}

        datas.Clear();
		
		RefreshLayout();
		loader.SetActive(false);
	}
	
	void CreateObject(LeaderboardScore leaderInfo, int index)
	{
        GameObject go;
        // Pre-placed pool objects are used by index before anything is instantiated. New instances
        // are parented to the content and given a reset local transform so the layout group can
        // place them.
        if (leaderInfoPools.Length > index)
        {
            go = leaderInfoPools[index];
            go.SetActive(true);
        }
        else
        {
            go = Instantiate(leaderInfoPrefab);
            go.transform.SetParent(myRectTransform.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;
        }

        LeaderInfo info = go.GetComponent<LeaderInfo>();
        SetLeaderInfo(leaderInfo, info);
		_leader.Add(info);
	}
	
	void SetLeaderInfo(LeaderboardScore leaderInfo, LeaderInfo info)
	{
		info.SetupInfo(leaderInfo);
        // The name match ignores case. A null player name skips this block, so no row counts as
        // the player's.
        if(PlayerProfile.Name != null && leaderInfo.fullName.ToLower() == PlayerProfile.Name.ToLower())
		{			
			_currentLeader = info;

			// Keeps whichever is higher, the row's own score or the incoming one. Only when the
			// incoming score is at least as high is the offline cache, keyed by the current game's
			// id, consulted.
			if( info.score > leaderInfo.score )
			{
				leaderInfo.score = info.score;
			}
			else
			{
                //check offline high score fix for Leaderboard Sync
                if (OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0 )
                {
                    string gameGuid = Constants.SINGLE_GAME_PLATFORM ? PlatformPanelManager.Instance.gameInfo.IdAsString : SceneManager.Instance.gameInfo.IdAsString;
                    if (OfflineCache.Instance.Data.HiScores.ContainsKey(gameGuid))
                    {
                        // hiscore_server holds the cached value. If the cache has 1500 and the
                        // server sends 1200, the row shows 1500; if the server sends 1800, the
                        // cache is raised to 1800.
                        long hiscore_server = OfflineCache.Instance.Data.HiScores[gameGuid];
                        if (leaderInfo.score >= hiscore_server)
                            OfflineCache.Instance.Data.HiScores[gameGuid] = leaderInfo.score;
                        else
                            leaderInfo.score = hiscore_server;
                    }
                }
			}

            info.SetNewScore(leaderInfo.score);
		}
	}

	void RefreshLayout()
	{
		if(PlayerProfile.Name != null && _leader != null)
		{
			_currentLeader = _leader.Find(x => x.fullName.ToLower() == PlayerProfile.Name.ToLower());
			// With the default itemHeight of 180 and spacing 10, three rows give 540 + 20 = 560,
			// which does not scroll; four rows give 720 + 30 = 750, which does.
			float height = itemHeight * _children + layout.spacing * (_children- 1);
			if(_currentLeader != null && height > MAX_HEIGHT)
			{
				scrollRect.vertical = true;
                CheckLeaderPosition();
			}
			else
			{
				scrollRect.vertical = false;
                myRectTransform.anchoredPosition = Vector2.zero;
			}

            myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}
		else
		{
			// With no player name or no rows list, scrolling depends only on height and the list
			// always starts at the top.
			float height = itemHeight * _children + layout.spacing * (_children- 1);
			if(height > MAX_HEIGHT)
			{
				scrollRect.vertical = true;
				myRectTransform.anchoredPosition = Vector2.zero;
			}
			else
			{
				scrollRect.vertical = false;
                myRectTransform.anchoredPosition = Vector2.zero;
			}

            myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}
	}

    private void CheckLeaderPosition()
    {
            // Shifts the content by rank minus two row pitches, so the row before the player's
            // stays in view. Rank 5 with height 180 and spacing 10 gives 3 × 190 = 570; ranks 1
            // and 2 clamp to 0.
            int tmpY = _currentLeader.rank - 2;
            if (tmpY < 0)
                tmpY = 0;
            myRectTransform.anchoredPosition = new Vector2(0f, (tmpY * (itemHeight + layout.spacing)));
    }
}
