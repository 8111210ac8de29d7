/*
 * Keeps a persistent, scene-surviving singleton that records which one-time app bonus rewards the
 * player has already received and credits the current app's bonus once. The received reward
 * numbers live in an in-memory list that is written to PlayerPrefs as an encrypted comma-separated
 * string on every update and restored with loadReceivedTicketsForGames. The current reward type
 * comes from whether the build is a single-game platform and, if so, which game
 * PlatformPanelManager reports. A credit request goes to NetworkCommunication with an event ID and
 * code chosen for that type. On the network success event the user info is requested, and
 * AwardAddedAppBonusCredit then adds the bonus to the encrypted draw points only if the reward was
 * not already recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;
using TALNETRO;

/// <summary>
/// A MonoBehaviour singleton, reached through Instance, that holds the received-reward list for the
/// whole session.
/// </summary>
public class PlatformOfferRewardsManager : MonoBehaviour
{
    /// <summary>
    /// The reward numbers follow declaration order: NONE is 0, OPEN_BIGTIME 1, OPEN_DOUBLEDOUBLE 2,
    /// OPEN_TOWERINGTILES 3, OPEN_OCTAGLOW 4, OPEN_MOREGAMES 5, and so on up to OPEN_SABERSLASH at
    /// 11. These integers are what get stored, so reordering members would change the meaning of
    /// saved data.
    /// </summary>
    public enum REWARDTYPE
    {
        NONE = 0,
        OPEN_BIGTIME,
        OPEN_DOUBLEDOUBLE,
        OPEN_TOWERINGTILES,
        OPEN_OCTAGLOW,
        OPEN_MOREGAMES,
        OPEN_BLISSFUL,
        OPEN_COUNTERQUEST,
        OPEN_JAZZBALL,
        OPEN_BRAINBATTLE,
        OPEN_MANNEQUIN,
        OPEN_SABERSLASH,

        /// <summary>
        /// TOTAL is the count of the members before it (12) and is not handled by any switch here.
        /// </summary>
        TOTAL 
    }

    static PlatformOfferRewardsManager _instance;
    /// <summary>
    /// The instance is created lazily: the first access looks for an existing component in the
    /// scene and, failing that, builds a new GameObject carrying one. Later accesses return the
    /// cached reference.
    /// </summary>
    public static PlatformOfferRewardsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // This reuses a manager that was placed in the scene or created earlier, so that
                // no second copy is built while one exists.
                _instance = FindObjectOfType(typeof(PlatformOfferRewardsManager)) as PlatformOfferRewardsManager;
                if (_instance == null)
                {
                    _instance = new GameObject("PlatformOfferRewardsManager").AddComponent<PlatformOfferRewardsManager>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Holds the integer values of received REWARDTYPE entries, with no duplicates because
    /// updateReceivedTickets checks Contains before adding. It starts empty until
    /// loadReceivedTicketsForGames restores the saved entries.
    /// </summary>
    List<int> _receivedTicketList = new List<int>();
    /// <summary>
    /// Set only when the network success event reports "Bonus".
    /// </summary>
    string _lastGameName = string.Empty;
    void Awake()
    {
        // Keeping the object across scene loads keeps the received list and the event
        // subscriptions alive for the whole session.
        DontDestroyOnLoad(gameObject);


        // This key is removed on every startup, so nothing stored under it survives from one run
        // to the next.
        PlayerPrefs.DeleteKey("BT_RewardedR");

        // Both handlers subscribe to static events on NetworkCommunication. This runs once per
        // instance, in Awake.
        NetworkCommunication.OnAddedAppBonusCreditSucceed += OnAddedAppBonusCreditSucceed;
        NetworkCommunication.OnAddedAppBonusCreditFailed += OnAddedAppBonusCreditFailed;

    }

    /// <summary>
    /// Detaching here stops the static events from calling back into a disabled or destroyed
    /// component.
    /// </summary>
    void OnDisable()
    {
        NetworkCommunication.OnAddedAppBonusCreditSucceed -= OnAddedAppBonusCreditSucceed;
        NetworkCommunication.OnAddedAppBonusCreditFailed -= OnAddedAppBonusCreditFailed;
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes made by a caller alter this manager's state
    /// directly, although nothing is saved until the next updateReceivedTickets call.
    /// </summary>
    public List<int> getReceivedTicketList()
    {
        return _receivedTicketList;
    }

    /// <summary>
    /// Joins the list with commas and no trailing separator. For example, a list holding 1 and 3
    /// gives "1,3", and an empty list gives an empty string. This is the exact format that
    /// loadReceivedTicketsForGames splits on.
    /// </summary>
    public string getReceivedTicketListsString()
    {
        string receivedTicksetListsString = string.Empty;

        for (int i = 0; i < _receivedTicketList.Count; ++i)
        {
            // The first item gets no leading comma and every later item is prefixed with one.
            if (i == 0)
            {
                receivedTicksetListsString += string.Empty + _receivedTicketList[i] + string.Empty;
                
            }
            else
            {
                receivedTicksetListsString += "," + _receivedTicketList[i] + string.Empty;
            }
        }

        return receivedTicksetListsString;
    }

    //return true if there's new reward
    public bool updateReceivedTickets(string appReward)
    {
        bool hasValue = false;

        // The input must be a decimal integer string, since it comes from ToString of an enum
        // value or from a saved entry. int.Parse throws on anything else.
        int rewardType = int.Parse(appReward);
        //excluding more games
        if (rewardType == 5) //OPEN_MOREGAMES
        {
            // A value of 5 (OPEN_MOREGAMES) is never recorded. It returns before the save, so the
            // stored data is left untouched.
            return false;
        }

        if (!_receivedTicketList.Contains(rewardType))  // if haven't receive reward
        {
            _receivedTicketList.Add(rewardType);
            hasValue = true;
        }

        // The list is saved even when nothing was added, so every call rewrites the stored string.
        saveReceivedTicketsForGames();

        return hasValue;
    }

    /// <summary>
    /// Writes the comma-joined list, encrypted with TALNETRO.Encryption, under the "BT_RGTickets"
    /// key. Each call replaces the previous value.
    /// </summary>
    void saveReceivedTicketsForGames()
    {
        string receivedTicketsListString = getReceivedTicketListsString();

        // The same two string arguments must be passed to Decrypt in loadReceivedTicketsForGames,
        // or the stored data cannot be read back.
        string encrypted = TALNETRO.Encryption.Encrypt("RESERVED_WORD_PLACEHOLDER", "ENCRYPTION_KEY_PLACEHOLDER", receivedTicketsListString);

        PlayerPrefs.SetString("BT_RGTickets", encrypted);

    }

    /// <summary>
    /// Restores the received list from PlayerPrefs. Each saved entry goes back through
    /// updateReceivedTickets, so duplicates and the OPEN_MOREGAMES value are dropped again, and the
    /// list is re-saved once per entry. It has to run before the reward checks for them to see
    /// earlier awards.
    /// </summary>
    public void loadReceivedTicketsForGames()
    {
        string loadedReceivedString = PlayerPrefs.GetString("BT_RGTickets", string.Empty);

        // A missing key yields the empty default, so a first run skips decryption and leaves the
        // list empty.
        if (loadedReceivedString != string.Empty)
        {
            string encrypted = TALNETRO.Encryption.Decrypt("RESERVED_WORD_PLACEHOLDER", "ENCRYPTION_KEY_PLACEHOLDER", loadedReceivedString);

            // Split always returns at least one element, so the Length check is always true. A
            // decrypted "2,7" yields the entries "2" and "7".
            string[] ticketsList = encrypted.Split(',');

            if (ticketsList.Length > 0)
            {
                for (int i=0; i < ticketsList.Length; ++i)
                {
                    // Entries already in the list, for example from a second call to this method,
                    // are skipped by the Contains check inside updateReceivedTickets.
                    updateReceivedTickets(ticketsList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns the bonus amount (Constants.APP_BONUS_CREDIT) that the current app would grant, or
    /// -1 when the reward is already recorded, the device is offline, or no reward type applies.
    /// </summary>
    public long GetReward()
    {
        // For a non-single-game build this is OPEN_BIGTIME. For a single-game build it is the type
        // matched to the current game, or NONE when no game matches.
        int rewardType = GetCurrentAppRewardIndex();

        if (_receivedTicketList.Contains(rewardType)) //already has that ticket
        {
            return -1;
        }

        if (!NetworkCommunication.Instance.isOnline)
        {
            return -1;
        }

        // Each case repeats the platform and game test that GetCurrentAppRewardIndex used to
        // choose the type, so a type reaching its case normally returns the credit. NONE has no
        // case and falls through to -1.
        switch ((REWARDTYPE)rewardType)
        {
            case REWARDTYPE.OPEN_BIGTIME:
                if (Constants.SINGLE_GAME_PLATFORM == false)
                {
                    return Constants.APP_BONUS_CREDIT;
                }
                break;
            case REWARDTYPE.OPEN_DOUBLEDOUBLE:
                // The OPEN_DOUBLEDOUBLE type is tied to GameId.Game2048. The later cases pair each
                // type with its own GameId in the same way.
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.Game2048))
                {
                    return Constants.APP_BONUS_CREDIT;
                }
                break;
            case REWARDTYPE.OPEN_TOWERINGTILES:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameStack))
                {
                    return Constants.APP_BONUS_CREDIT;
                }
                break;
            case REWARDTYPE.OPEN_OCTAGLOW:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameTenTen))
                {
                    return Constants.APP_BONUS_CREDIT;
                }
                break;
            case REWARDTYPE.OPEN_BLISSFUL:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBuckets))
                {
                    return Constants.APP_BONUS_CREDIT;
                }
                break;
            case REWARDTYPE.OPEN_COUNTERQUEST:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameCounterQuest))
                {
                    return Constants.APP_BONUS_CREDIT;
                }
                break;
            case REWARDTYPE.OPEN_JAZZBALL:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameJazzBall))
                {
                    return Constants.APP_BONUS_CREDIT;
                }
                break;
            case REWARDTYPE.OPEN_BRAINBATTLE:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBrainBattle))
                {
                    return Constants.APP_BONUS_CREDIT;
                }
                break;
            case REWARDTYPE.OPEN_MANNEQUIN:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameMannequinChallenge))
                {
                    return Constants.APP_BONUS_CREDIT;
                }
                break;
            case REWARDTYPE.OPEN_SABERSLASH:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameSaberSlash))
                {
                    return Constants.APP_BONUS_CREDIT;
                }
                break;
        }

        // Reached for NONE or when a case's condition does not hold.
        return -1;

    }
    /// <summary>
    /// Returns false when the given type is already recorded. It also returns false when the type
    /// is the one matching the current platform or game (for example OPEN_BIGTIME in a
    /// non-single-game build). Every other type, including NONE and OPEN_MOREGAMES, returns true.
    /// It does not check whether the device is online.
    /// </summary>
    public bool IsRewardAvailable(REWARDTYPE rewardType)
    {
        int rewardInt = (int)rewardType;
        // The enum is compared by its integer value because the list stores ints.
        if (_receivedTicketList.Contains(rewardInt)) //already has that ticket
        {
            return false;
        }

        // Each case returns false only when the type is the current app's own reward. In all other
        // situations it breaks out and reaches the final true.
        switch (rewardType)
        {
            case REWARDTYPE.OPEN_BIGTIME:
                if (Constants.SINGLE_GAME_PLATFORM == false)
                {
                    return false;
                }
                break;
            case REWARDTYPE.OPEN_DOUBLEDOUBLE:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.Game2048))
                {
                    return false;
                }
                break;
            case REWARDTYPE.OPEN_TOWERINGTILES:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameStack))
                {
                    return false;
                }
                break;
            case REWARDTYPE.OPEN_OCTAGLOW:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameTenTen))
                {
                    return false;
                }
                break;
            case REWARDTYPE.OPEN_BLISSFUL:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBuckets))
                {
                    return false;
                }
                break;
            case REWARDTYPE.OPEN_COUNTERQUEST:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameCounterQuest))
                {
                    return false;
                }
                break;
            case REWARDTYPE.OPEN_JAZZBALL:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameJazzBall))
                {
                    return false;
                }
                break;
            case REWARDTYPE.OPEN_BRAINBATTLE:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBrainBattle))
                {
                    return false;
                }
                break;
            case REWARDTYPE.OPEN_MANNEQUIN:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameMannequinChallenge))
                {
                    return false;
                }
                break;
            case REWARDTYPE.OPEN_SABERSLASH:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameSaberSlash))
                {
                    return false;
                }
                break;
        }

        return true;
    }

    /// <summary>
    /// Maps the running build to one reward type. Any non-single-game build gives OPEN_BIGTIME. A
    /// single-game build is matched against nine GameId values in order, and the first match wins.
    /// </summary>
    int GetCurrentAppRewardIndex()
    {
        // The SINGLE_GAME_PLATFORM test inside each else-if below is always true at that point,
        // because this branch has already excluded the false case.
        if (Constants.SINGLE_GAME_PLATFORM == false)
        {
            return (int)REWARDTYPE.OPEN_BIGTIME;
        }
        else
        {
            if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.Game2048))
            {
                return (int)REWARDTYPE.OPEN_DOUBLEDOUBLE;
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameStack))
            {
                return (int)REWARDTYPE.OPEN_TOWERINGTILES;
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameTenTen))
            {
                return (int)REWARDTYPE.OPEN_OCTAGLOW;
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBuckets))
            {
                return (int)REWARDTYPE.OPEN_BLISSFUL;
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameCounterQuest))
            {
                return (int)REWARDTYPE.OPEN_COUNTERQUEST;
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameJazzBall))
            {
                return (int)REWARDTYPE.OPEN_JAZZBALL;
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBrainBattle))
            {
                return (int)REWARDTYPE.OPEN_BRAINBATTLE;
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameMannequinChallenge))
            {
                return (int)REWARDTYPE.OPEN_MANNEQUIN;
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameSaberSlash))
            {
                return (int)REWARDTYPE.OPEN_SABERSLASH;
            }
        }

        // A single-game build whose game matches none of the listed ids gives NONE (0), which no
        // switch here handles.
        return (int)REWARDTYPE.NONE;
    }

  

    /// <summary>
    /// Sends the credit request only while online. The first argument, "Bonus", is the name
    /// OnAddedAppBonusCreditSucceed checks for when the network reports success.
    /// </summary>
    public void CallForCurrentAppRewardCredit()
    {
        if (NetworkCommunication.Instance.isOnline)
        {
            // If the reward is already recorded, both the event ID and the code come back as empty
            // strings, and the request is still sent with them.
            NetworkCommunication.Instance.AddAppBonusCredit("Bonus", GetBonusEventID(), 1, GetBonusEventCode());
        }
    }

    /// <summary>
    /// Picks the server event ID for the current reward type, for example "user_bonus_sp01" for
    /// OPEN_BIGTIME. Note that OPEN_SABERSLASH uses sp05 and the later types shift up by one, so
    /// the numbering does not follow enum order.
    /// </summary>
    string GetBonusEventID()
    {
        int rewardType = GetCurrentAppRewardIndex();

        // When the reward is already recorded or the device is offline, the result is an empty ID.
        if (_receivedTicketList.Contains(rewardType) || !NetworkCommunication.Instance.isOnline) //already has that ticket
        {
            return string.Empty;
        }

        string eventID = string.Empty;

        // Each case assigns an ID only when its platform and game test holds. Otherwise, and for
        // NONE, the ID stays empty.
        switch ((REWARDTYPE)rewardType)
        {
            case REWARDTYPE.OPEN_BIGTIME:
                if (Constants.SINGLE_GAME_PLATFORM == false)
                {
                    eventID = "user_bonus_sp01";
                }
                break;
            case REWARDTYPE.OPEN_DOUBLEDOUBLE:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.Game2048))
                {
                    eventID = "user_bonus_sp02";
                }
                break;
            case REWARDTYPE.OPEN_TOWERINGTILES:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameStack))
                {
                    eventID = "user_bonus_sp03";
                }
                break;
            case REWARDTYPE.OPEN_OCTAGLOW:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameTenTen))
                {
                    eventID = "user_bonus_sp04";
                }
                break;
            case REWARDTYPE.OPEN_SABERSLASH:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameSaberSlash))
                {
                    eventID = "user_bonus_sp05";
                }
                break;
            case REWARDTYPE.OPEN_BLISSFUL:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBuckets))
                {
                    eventID = "user_bonus_sp06";
                }
                break;
            case REWARDTYPE.OPEN_COUNTERQUEST:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameCounterQuest))
                {
                    eventID = "user_bonus_sp07";
                }
                break;
            case REWARDTYPE.OPEN_JAZZBALL:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameJazzBall))
                {
                    eventID = "user_bonus_sp08";
                }
                break;
            case REWARDTYPE.OPEN_BRAINBATTLE:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBrainBattle))
                {
                    eventID = "user_bonus_sp09";
                }
                break;
            case REWARDTYPE.OPEN_MANNEQUIN:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameMannequinChallenge))
                {
                    eventID = "user_bonus_sp10";
                }
                break;
        }

        return eventID;
    }
    /// <summary>
    /// Returns the short code matching GetBonusEventID, such as "sp01" for OPEN_BIGTIME. The
    /// numbering and empty-string cases are the same, so the ID and the code always agree for a
    /// given state.
    /// </summary>
    string GetBonusEventCode()
    {
        int rewardType = GetCurrentAppRewardIndex();

        if (_receivedTicketList.Contains(rewardType) || !NetworkCommunication.Instance.isOnline) //already has that ticket
        {
            return string.Empty;
        }

        string eventID = string.Empty;

        // The local variable is named eventID, but it holds the short code, not the full event ID.
        switch ((REWARDTYPE)rewardType)
        {
            case REWARDTYPE.OPEN_BIGTIME:
                if (Constants.SINGLE_GAME_PLATFORM == false)
                {
                    eventID = "sp01";
                }
                break;
            case REWARDTYPE.OPEN_DOUBLEDOUBLE:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.Game2048))
                {
                    eventID = "sp02";
                }
                break;
            case REWARDTYPE.OPEN_TOWERINGTILES:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameStack))
                {
                    eventID = "sp03";
                }
                break;
            case REWARDTYPE.OPEN_OCTAGLOW:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameTenTen))
                {
                    eventID = "sp04";
                }
                break;
            case REWARDTYPE.OPEN_SABERSLASH:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameSaberSlash))
                {
                    eventID = "sp05";
                }
                break;
            case REWARDTYPE.OPEN_BLISSFUL:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBuckets))
                {
                    eventID = "sp06";
                }
                break;
            case REWARDTYPE.OPEN_COUNTERQUEST:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameCounterQuest))
                {
                    eventID = "sp07";
                }
                break;
            case REWARDTYPE.OPEN_JAZZBALL:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameJazzBall))
                {
                    eventID = "sp08";
                }
                break;
            case REWARDTYPE.OPEN_BRAINBATTLE:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBrainBattle))
                {
                    eventID = "sp09";
                }
                break;
            case REWARDTYPE.OPEN_MANNEQUIN:
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameMannequinChallenge))
                {
                    eventID = "sp10";
                }
                break;
        }

        return eventID;

    }

    /// <summary>
    /// Records the current app's reward and, only when it is new, adds Constants.APP_BONUS_CREDIT
    /// to the player's encrypted draw points, refreshes the ticket strip and level bar, and sends
    /// an analytics event.
    /// </summary>
    void CallForCurrentAppRewardCreditSuccess()
    {
        bool newReward = false;
        // When the configured credit is zero or negative, nothing is recorded or credited.
        if (Constants.APP_BONUS_CREDIT > 0)
        {
            if (Constants.SINGLE_GAME_PLATFORM == false)
            {
                int rewardType = (int)REWARDTYPE.OPEN_BIGTIME;
                // updateReceivedTickets returns true only the first time a type is added, which
                // keeps a repeated success from crediting twice.
                newReward = updateReceivedTickets(rewardType.ToString());
            }
            else
            {
                if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.Game2048))
                {
                    int rewardType = (int)REWARDTYPE.OPEN_DOUBLEDOUBLE;
                    newReward = updateReceivedTickets(rewardType.ToString());
                }
                else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameStack))
                {
                    int rewardType = (int)REWARDTYPE.OPEN_TOWERINGTILES;
                    newReward = updateReceivedTickets(rewardType.ToString());
                }
                else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameTenTen))
                {
                    int rewardType = (int)REWARDTYPE.OPEN_OCTAGLOW;
                    newReward = updateReceivedTickets(rewardType.ToString());
                }
                else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBuckets))
                {
                    int rewardType = (int)REWARDTYPE.OPEN_BLISSFUL;
                    newReward = updateReceivedTickets(rewardType.ToString());
                }
                else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameCounterQuest))
                {
                    int rewardType = (int)REWARDTYPE.OPEN_COUNTERQUEST;
                    newReward = updateReceivedTickets(rewardType.ToString());
                }
                else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameJazzBall))
                {
                    int rewardType = (int)REWARDTYPE.OPEN_JAZZBALL;
                    newReward = updateReceivedTickets(rewardType.ToString());
                }
                else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBrainBattle))
                {
                    int rewardType = (int)REWARDTYPE.OPEN_BRAINBATTLE;
                    newReward = updateReceivedTickets(rewardType.ToString());
                }
                else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameMannequinChallenge))
                {
                    int rewardType = (int)REWARDTYPE.OPEN_MANNEQUIN;
                    newReward = updateReceivedTickets(rewardType.ToString());
                }
                else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameSaberSlash))
                {
                    int rewardType = (int)REWARDTYPE.OPEN_SABERSLASH;
                    newReward = updateReceivedTickets(rewardType.ToString());
                }
            }

            // A single-game build whose game matches no listed id leaves newReward false, so
            // nothing is credited.
            if (newReward)
            {
                long newTickets = 0;

                // Draw points are stored encrypted in PlayerProfile, so they are decrypted to a
                // long, increased, and encrypted again. For example, a stored 120 with a credit of
                // 30 is saved back as 150.
                newTickets = TALNETRO.Encryption.DecryptLong("RESERVED_WORD_PLACEHOLDER", "ENCRYPTION_KEY_PLACEHOLDER", PlayerProfile.DrawPoints);

                newTickets += Constants.APP_BONUS_CREDIT;
                // The same argument pair as the decryption above has to be used here so the value
                // can be read back later.
                PlayerProfile.DrawPoints = TALNETRO.Encryption.Encrypt("RESERVED_WORD_PLACEHOLDER", "ENCRYPTION_KEY_PLACEHOLDER", newTickets);

                // The strip panel is refreshed after the new value has been written, so it shows
                // the updated total.
                ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
                ForegroundManager.Instance.stripPanel.UpdateLevelBar();

                // The analytics "Game Name" is the current game's name in a single-game build and
                // the fixed label "Big Time" otherwise.
                if (Constants.SINGLE_GAME_PLATFORM)
                {
                    Analytics.CustomEvent("Ads Completed Per User", new Dictionary<string, object>
                        {
                            { "Game Name", PlatformPanelManager.Instance.gameInfo.GameName }
                        });
                }
                else
                {
                    Analytics.CustomEvent("Ads Completed Per User", new Dictionary<string, object>
                        {
                            { "Game Name", "Big Time" }
                        });
                }

            }

        }

    }

    /// <summary>
    /// Handles the network success event. It acts only when the reported name is "Bonus", which is
    /// the name CallForCurrentAppRewardCredit sends, and then asks the server for user info. No
    /// credit is applied here; that happens through AwardAddedAppBonusCredit.
    /// </summary>
    void OnAddedAppBonusCreditSucceed(string gameName)
    {
        PlatformDebugConsole.Print("*** OnAddedAppBonusCreditSucceed gameName " + gameName);

        // Success events carrying any other name are only logged.
        if (gameName == "Bonus")
        {
            _lastGameName = gameName;
            NetworkCommunication.Instance.GetUserInfo();
        }
    }

    /// <summary>
    /// A failure is only logged to the debug console. The received list and the draw points are
    /// left unchanged.
    /// </summary>
    void OnAddedAppBonusCreditFailed()
    {
        PlatformDebugConsole.Print("*** OnAddedAppBonusCreditFailed ");
    }

    /// <summary>
    /// The public entry point that applies the local credit for the current app's reward, through
    /// the path that refuses to credit the same reward twice.
    /// </summary>
    public void AwardAddedAppBonusCredit()
    {
        CallForCurrentAppRewardCreditSuccess();
    }

    /// <summary>
    /// Marks the current app's reward as received and saves it without adding any draw points, so
    /// later checks return -1, false, or empty strings for it.
    /// </summary>
    public void AlreadyHasReward()
    {
        if (Constants.SINGLE_GAME_PLATFORM == false)
        {
            // In a non-single-game build the recorded type is OPEN_BIGTIME. A single-game build
            // records the type of the first matching game, and nothing when no game matches.
            updateReceivedTickets(((int)REWARDTYPE.OPEN_BIGTIME).ToString());
        }
        else
        {
            if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.Game2048))
            {
                updateReceivedTickets(((int)REWARDTYPE.OPEN_DOUBLEDOUBLE).ToString());
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameStack))
            {
                updateReceivedTickets(((int)REWARDTYPE.OPEN_TOWERINGTILES).ToString());
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameTenTen))
            {
                updateReceivedTickets(((int)REWARDTYPE.OPEN_OCTAGLOW).ToString());
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBuckets))
            {
                updateReceivedTickets(((int)REWARDTYPE.OPEN_BLISSFUL).ToString());
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameCounterQuest))
            {
                updateReceivedTickets(((int)REWARDTYPE.OPEN_COUNTERQUEST).ToString());
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameJazzBall))
            {
                updateReceivedTickets(((int)REWARDTYPE.OPEN_JAZZBALL).ToString());
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameBrainBattle))
            {
                updateReceivedTickets(((int)REWARDTYPE.OPEN_BRAINBATTLE).ToString());
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameMannequinChallenge))
            {
                updateReceivedTickets(((int)REWARDTYPE.OPEN_MANNEQUIN).ToString());
            }
            else if (Constants.SINGLE_GAME_PLATFORM && (PlatformPanelManager.Instance.gameInfo.Id == GameId.GameSaberSlash))
            {
                updateReceivedTickets(((int)REWARDTYPE.OPEN_SABERSLASH).ToString());
            }
        }
    }

}
