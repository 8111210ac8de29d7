/*
 * A FreeButton that promotes another game picked by RewardType. The title, description, store id
 * and analytics name each come from their own switch on the same enum, so a new reward type needs
 * a case in every one. UpdateGameOfferButton fills whichever text fields are assigned.
 * CallbackFenleTraOffers logs the tap and then, when online, opens the store page for the id, or
 * the more-games page when the id is empty. When offline it shows a no-internet popup. With
 * RewardType set to NONE, nothing is filled or opened.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;

[RequireComponent(typeof(Button))]
public class NewGameRewardButton : FreeButton
{
    public Text ButtonTitle;
    public Text ButtonDescription;
    /// <summary>
    /// NONE by default, which keeps the button inert until a type is assigned.
    /// </summary>
    public PlatformOfferRewardsManager.REWARDTYPE RewardType = PlatformOfferRewardsManager.REWARDTYPE.NONE;
    public Text RewardText;

    public override void UpdateGameOfferButton()
    {
        // With NONE, the texts keep whatever they already show.
        if (RewardType != PlatformOfferRewardsManager.REWARDTYPE.NONE)
        {
            if (ButtonTitle != null)
                ButtonTitle.text = GetRewardTitle();
            
            if (ButtonDescription != null)
                ButtonDescription.text = GetRewardDescription();

            if (RewardText != null)
                RewardText.text = TALNETRO.Conversion.AddCommas(Constants.APP_BONUS_CREDIT);
        }
    }

    private string GetRewardTitle()
    {
        if (RewardType == PlatformOfferRewardsManager.REWARDTYPE.NONE)
            return string.Empty;

        // Types without a case fall through to the empty default and get an empty title.
        string sRewardTitle = string.Empty;

        switch (RewardType)
        {
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME: sRewardTitle = "Try out the original Big Time"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_DOUBLEDOUBLE: sRewardTitle = "Try out Double Double"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_TOWERINGTILES: sRewardTitle = "Try out Towering Tiles"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_OCTAGLOW: sRewardTitle = "Try out Octa Glow"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MOREGAMES: sRewardTitle = "Try more games"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BLISSFUL: sRewardTitle = "Try out Blissful Blobs"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_COUNTERQUEST: sRewardTitle = "Try out Counter Quest"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_JAZZBALL: sRewardTitle = "Try out Jazz Ball"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BRAINBATTLE: sRewardTitle = "Try out Brain Battle"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MANNEQUIN: sRewardTitle = "Try out Perfect Pose"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SABERSLASH: sRewardTitle = "Try out Super Slash"; break;
        }

        return sRewardTitle;
    }

    private string GetRewardDescription()
    {
        if (RewardType == PlatformOfferRewardsManager.REWARDTYPE.NONE)
            return string.Empty;

        // As with the title, unlisted types get an empty description.
        string sRewardDesc = string.Empty;

        switch (RewardType)
        {
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME: sRewardDesc = "15 games in 1 plus fun slots"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_DOUBLEDOUBLE: sRewardDesc = "A fun number game"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_TOWERINGTILES: sRewardDesc = "Get started stacking!"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_OCTAGLOW: sRewardDesc = "An endless puzzler"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MOREGAMES: sRewardDesc = "New fun ways to play!"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BLISSFUL: sRewardDesc = "How good is your shot?"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_COUNTERQUEST: sRewardDesc = "Looking for an adventure?"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_JAZZBALL: sRewardDesc = "Remembering the classic"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BRAINBATTLE: sRewardDesc = "How smart are you?"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MANNEQUIN: sRewardDesc = "Fun mannequin challenge!"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SABERSLASH: sRewardDesc = "Fruit Frenzy + Cash!"; break;
        }

        return sRewardDesc;
    }

    /// <summary>
    /// MOREGAMES maps to an empty id on purpose. CallbackFenleTraOffers treats an empty id as the
    /// cue to open the general more-games page.
    /// </summary>
    private string GetRewardStoreID()
    {
        if (RewardType == PlatformOfferRewardsManager.REWARDTYPE.NONE)
            return string.Empty;

        // Any type missing from this switch also yields an empty id, so it takes the more-games
        // branch in CallbackFenleTraOffers.
        string sStoreID = string.Empty;

        switch (RewardType)
        {
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME: sStoreID = "com.fenletra.bigtime"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_DOUBLEDOUBLE: sStoreID = "com.fenletra.doubledouble"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_TOWERINGTILES: sStoreID = "com.fenletra.toweringtiles"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_OCTAGLOW: sStoreID = "com.fenletra.tenten"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MOREGAMES: sStoreID = string.Empty; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BLISSFUL: sStoreID = "com.fenletra.basketball"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_COUNTERQUEST: sStoreID = "com.fenletra.counterquest"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_JAZZBALL: sStoreID = "com.fenletra.jazzball"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BRAINBATTLE: sStoreID = "com.fenletra.brainbattle"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MANNEQUIN: sStoreID = "com.fenletra.mannequin"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SABERSLASH: sStoreID = "com.fenletra.superslash"; break;
        }

        return sStoreID;
    }

    public void CallbackFenleTraOffers()
    {
        // The tap is logged before the reward type and the connection are checked, so offline taps
        // are counted as well.
        RecordButtonClicked();

        if (RewardType != PlatformOfferRewardsManager.REWARDTYPE.NONE)
        {
            // Only an online device is sent out to a store; otherwise a popup explains the
            // failure.
            if (NetworkCommunication.Instance.isOnline == true)
            {
                string sStoreID = GetRewardStoreID();

                // Only an exact empty string selects the more-games page; any other id goes
                // straight to its store listing.
                if (sStoreID != string.Empty)
                {
                    Singleton<AppstoreHandler>.Instance.openAppInStore(sStoreID);
                    // This "Free Stuff" event fires only on the store-id path, not on the
                    // more-games path.
                    Analytics.CustomEvent("Free Stuff", new Dictionary<string, object>
                    {
                        { "Type", "Offer" },
                        { "Action", "Get TALNETRO Game" }
                    });
                }
                else
                {
                    // The arguments are fixed, so every type without a store id opens the same
                    // page.
                    OpenAppStore.MoreGames("YOUR_APP_STORE_ID", "com.fenletra.bigtime");
                }
            }
            else
            {
                // The null arguments mean the popup gets no values and no close callback.
                ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null);
            }
        }
    }

    /// <summary>
    /// Sends a "New Game Button Clicked" event naming the promoted game. Some names here differ
    /// from the button titles, e.g. OPEN_MANNEQUIN.
    /// </summary>
    private void RecordButtonClicked()
    {
        string sName = string.Empty;

        switch (RewardType)
        {
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BIGTIME: sName = "Big Time"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_DOUBLEDOUBLE: sName = "Double Double"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_TOWERINGTILES: sName = "Towering Tiles"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_OCTAGLOW: sName = "Octa Glow"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MOREGAMES: sName = "More Games"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BLISSFUL: sName = "Blissful Blobs"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_COUNTERQUEST: sName = "Counter Quest"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_JAZZBALL: sName = "Jazz Ball"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_BRAINBATTLE: sName = "Brain Battle"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_MANNEQUIN: sName = "Mannequin Challenge"; break;
            case PlatformOfferRewardsManager.REWARDTYPE.OPEN_SABERSLASH: sName = "Super Slash"; break;
        }

        // NONE and unlisted types produce no event.
        if (sName != string.Empty)
        {
            Analytics.CustomEvent("New Game Button Clicked", new Dictionary<string, object>
            {
                { "Name", sName }
            });
        }
    }
}
