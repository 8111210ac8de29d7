/*
 * Sizes a vertical list of free-offer buttons to the ones currently visible and, when enabled, may
 * grant a pending app reward. RefreshLayout sets each button's visibility from its ButtonType,
 * counts the active ones and sets the content height. Awake caches the components and Start runs
 * the first refresh, after which OnEnable refreshes on every later activation. When the free-stuff
 * panel is current with no popup open, a positive pending reward while online triggers a user-info
 * request and a ticket-earned popup whose callback claims the credit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System;

[RequireComponentAttribute( typeof(VerticalLayoutGroup) )]
public class OffersPanelContent : MonoBehaviour 
{
    public FreeButton[] freeButtons;

    private RectTransform _rectTransform;
    private VerticalLayoutGroup _layout;
    public float itemHeight = 250f;
    private int _children;
	/// <summary>
	/// Unity calls OnEnable before Start on first activation, so this flag stops the refresh until
	/// Start has done the first one.
	/// </summary>
	private bool _isInit = false;
	
	void OnEnable()
	{
        if (_isInit == true)
            RefreshLayout();
		
		if( ForegroundManager.Instance.isPopupShow == false && PanelManager.Instance.type == PANEL.FREE_STUFF )
		{
			long reward = PlatformOfferRewardsManager.Instance.GetReward();
            // A reward is only offered while online. Otherwise control falls through to the ad
            // reward check.
            if( reward > 0 && NetworkCommunication.Instance.isOnline )
			{
				PlatformSharedDataManager.Instance.PlayerAttemptingToGetBonusReward = true;
				NetworkCommunication.Instance.GetUserInfo();
				
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.TICKET_EARNED, Constants.GetSpecialInfo("watched_video"), new long[] { reward }, new string[]{ TALNETRO.Conversion.AddCommas(reward) }, ( string type ) => {
                    PlatformOfferRewardsManager.Instance.CallForCurrentAppRewardCredit();
				});
				// Returning here skips the ad reward check for this activation.
				return;
			}
		}
        
        AdMediator.Instance.CheckReward(AdProviders.NativeX);
	}
	
	void Awake()
	{
        _layout = gameObject.GetComponent<VerticalLayoutGroup>();
        _rectTransform = gameObject.GetComponent<RectTransform>();
		_children = 0;
    }
	
	void Start()
	{
		RefreshLayout();
		
		if( _isInit == false )
			_isInit = true;
	}
	
	/// <summary>
	/// True only when the key exists, parses as a date and the current UTC time is more than the
	/// given number of days past it. A missing or unparsable value gives false.
	/// </summary>
	private bool PassDays(string key, int days = 1)
	{
		if( PlayerPrefs.HasKey(key) )
		{
			string str = PlayerPrefs.GetString(key);
			DateTime dateForever;
			if ( DateTime.TryParse(str, out dateForever) )
			{
				if( DateTime.Compare( DateTime.UtcNow, dateForever.AddDays( days ) ) > 0 )
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Same test as PassDays but in hours, four by default: a stored time of 10:00 passes after
	/// 14:00.
	/// </summary>
	private bool PassHours(string key, int hours = 4)			
	{
		if( PlayerPrefs.HasKey(key) )
		{
			string str = PlayerPrefs.GetString(key);
			DateTime dateForever;
			if ( DateTime.TryParse(str, out dateForever) )
			{
				if( DateTime.Compare( DateTime.UtcNow, dateForever.AddHours( hours ) ) > 0 )
					return true;
			}
		}
		
		return false;
	}

    public void RefreshLayout()
    {
		_children = 0;
		
		for( int i = 0; i < freeButtons.Length; i++ )
		{
			// INVITE, VIDEO and SUPERSONIC_OFFERS are always shown, NATIVE_X and TAPJOY always
			// hidden. Types without a case keep their current state.
			switch (freeButtons[i].ButtonType)
			{
                case FreeButton.TYPE.INVITE: 
                    freeButtons[i].gameObject.SetActive(true);
                    break;

                case FreeButton.TYPE.VIDEO:
                    freeButtons[i].gameObject.SetActive(true);
                    break;
                    
                case FreeButton.TYPE.NATIVE_X:
                    freeButtons[i].gameObject.SetActive(false); 
                    break;
                    
                case FreeButton.TYPE.SUPERSONIC_OFFERS:
                    freeButtons[i].gameObject.SetActive(true);
                    break;

                case FreeButton.TYPE.GAME_REWARD:
                    // Texts are refreshed before the visibility check. The button is shown only if
                    // it has a NewGameRewardButton and the manager reports that reward type as
                    // available.
                    freeButtons[i].UpdateGameOfferButton();

                    bool bIsRewardAvailable = false;
                    if (freeButtons[i].GetComponent<NewGameRewardButton>() != null)
                    {
                        bIsRewardAvailable = PlatformOfferRewardsManager.Instance.IsRewardAvailable(freeButtons[i].GetComponent<NewGameRewardButton>().RewardType);
                    }

                    freeButtons[i].gameObject.SetActive(bIsRewardAvailable);
                    break;

                case FreeButton.TYPE.TAPJOY:
                    freeButtons[i].gameObject.SetActive(false);
                    break;
            }
		}
		
		// Counted after the switch using activeSelf, so a button counts if it is itself active,
		// whatever its parents' state.
		for( int i = 0; i < freeButtons.Length; i++ )
        {
			if(freeButtons[i].gameObject.activeSelf == true)
				_children++;
		}
		
        // With itemHeight 250 and three visible buttons, the height is 750 plus two spacings.
        float height = itemHeight * _children + _layout.spacing * (_children - 1);

        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }
}
