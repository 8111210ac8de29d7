/*
 * Records which numeric reward identifiers the player has received, stores that list encrypted in
 * PlayerPrefs, and grants a one-time ticket bonus. A single MonoBehaviour instance survives scene
 * loads, reads the "FreeStuffOffers" text resource on Awake, and listens for NetworkCommunication
 * credit events. CallForCurrentAppRewardCredit either asks the server to add the bonus or, when no
 * event id applies, just records identifier 1. A server success reply named "Bonus" leads to the
 * success handler, which records identifier 1 and adds the credit to the encrypted draw points.
 * The saved list is restored only when loadReceivedTicketsForGames is called, since Awake does not
 * read it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using UnityEngine.Analytics;

namespace TALNETRO
{	
	public class PlatformOfferRewardsManager : MonoBehaviour {
		
		private const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
		private const string EncryptionSalt = "ENCRYPTION_SALT_PLACEHOLDER";

		private static PlatformOfferRewardsManager _instance;
		private string _freeStuffOffersData = string.Empty;

		private List<int> _receivedTicketList = new List<int>();

		/// <summary>
		/// Reuses the cached instance, else finds one in the scene, else creates a new GameObject
		/// to host one.
		/// </summary>
		public static PlatformOfferRewardsManager Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType(typeof(PlatformOfferRewardsManager)) as PlatformOfferRewardsManager;
					// attach to a gameobject
					if (_instance == null) _instance = new GameObject("PlatformOfferRewardsManager").AddComponent<PlatformOfferRewardsManager>();
				}
				return _instance;
			}
		}

		public string freeStuffOffersData {
			get{ return _freeStuffOffersData;}
		}

		void Awake() {
			DontDestroyOnLoad(gameObject);
			PlayerPrefs.DeleteKey("BT_RewardedR");

            // These handlers are added only here in Awake and are removed in OnDisable.
            NetworkCommunication.OnAddedAppBonusCreditSucceed += OnAddedAppBonusCreditSucceed;
            NetworkCommunication.OnAddedAppBonusCreditFailed += OnAddedAppBonusCreditFailed;
			TextAsset textAsset = Resources.Load("FreeStuffOffers") as TextAsset;
			if (textAsset != null )
			{
				_freeStuffOffersData = textAsset.text;
			}
		}
		
		void OnDisable () {
            NetworkCommunication.OnAddedAppBonusCreditSucceed -= OnAddedAppBonusCreditSucceed;
            NetworkCommunication.OnAddedAppBonusCreditFailed -= OnAddedAppBonusCreditFailed;
		}

		public List<int>  getReceivedTicketList(){
			return _receivedTicketList;
		}

		/// <summary>
		/// Joins the list with commas and no trailing separator, e.g. [1, 3] gives "1,3"; an empty
		/// list gives an empty string.
		/// </summary>
		public string getReceivedTicketListsString(){
			string result = string.Empty;
			for (int i = 0; i < _receivedTicketList.Count; i++) {
				if ( i != 0){
					result += "," + _receivedTicketList[i] + string.Empty;
				} else {
					result += string.Empty + _receivedTicketList[i] + string.Empty;
				}
			}
			return result;
		}

		/// <summary>
		/// int.Parse throws on non-numeric text, and value 5 is never recorded. Returns true only
		/// when the value was newly added, yet the list is saved on every call that gets past the
		/// checks, duplicates included.
		/// </summary>
		public bool updateReceivedTickets(string appReward) {

			if (string.IsNullOrEmpty(appReward)) {
				return false;
			}
			bool isDistinct = false;

			int value = int.Parse(appReward);
			if (value == 5) {
				return false;
			}
		
			if (!_receivedTicketList.Contains(value)){
				_receivedTicketList.Add(value);
				isDistinct = true;
			}
			saveReceivedTicketsForGames();
			return isDistinct;
		}
		
		void saveReceivedTicketsForGames(){
			string encryptedValue = Encryption.Encrypt(EncryptionKey, EncryptionSalt, getReceivedTicketListsString());
			PlayerPrefs.SetString("BT_RGTickets", encryptedValue);
		}

		/// <summary>
		/// Each saved entry goes back through updateReceivedTickets, so duplicates collapse and the
		/// list is re-saved once per entry; an empty decrypted string splits into one empty entry,
		/// which is rejected.
		/// </summary>
		public void loadReceivedTicketsForGames(){
			string encryptedValue = PlayerPrefs.GetString("BT_RGTickets", string.Empty);
			if (encryptedValue != string.Empty){
				string decryptedValue = Encryption.Decrypt (EncryptionKey, EncryptionSalt, encryptedValue);
				string[] sbStringSplitArr = decryptedValue.Split(',');
				if (sbStringSplitArr.Length > 0 ){
					for (int i = 0; i < sbStringSplitArr.Length ; i++) {
						updateReceivedTickets (sbStringSplitArr [i]);
					}
				}
			}
		}

		/// <summary>
		/// Yields -1 once identifier 1 is recorded or when the network check fails, otherwise the
		/// bonus amount.
		/// </summary>
		public long GetReward()
		{
			int currentRewardIdentifier = 1;


			if (_receivedTicketList.Contains (currentRewardIdentifier)) {
				return -1;
			} 
			else {
				if (!NetworkListener.Instance.AbleToConnectWithNetwork (false)) {
					return -1;
				}
			}
			return Constants.APP_BONUS_CREDIT;
		}

		/// <summary>
		/// An unrecorded value counts as available, except identifier 1, which always reports
		/// false.
		/// </summary>
		public bool IsRewardAvailable (string rewardType)
		{
			if (string.IsNullOrEmpty (rewardType)) {
				return false;
			}
			int value = int.Parse (rewardType);
			if (_receivedTicketList.Contains (value)) {
				return false;
			}
			if(value == 1) {
				return false;
			}
			return true;
		}

		public void CallForCurrentAppRewardCredit()
		{
            if(NetworkListener.Instance.AbleToConnectWithNetwork(false))
            {
				// GetBonusEventID repeats the received and network checks, so it is empty once
				// identifier 1 is recorded; then identifier 1 is just re-recorded and no credit is
				// added.
				string bonusEventId = GetBonusEventID();
				if(bonusEventId != string.Empty) {
					string bonusEventCode = GetBonusEventCode();
					// The "Bonus" name sent here is the one OnAddedAppBonusCreditSucceed checks
					// before crediting.
					NetworkCommunication.Instance.AddAppBonusCredit("Bonus", bonusEventId, 1, bonusEventCode);
				} else {
					AddRewardToUserData();
				}
			}
		}
		
		public string GetBonusEventID() {
			int currentRewardIdentifier = 1;
			if (_receivedTicketList.Contains (currentRewardIdentifier) || !NetworkListener.Instance.AbleToConnectWithNetwork(false)) {
				return string.Empty;
			}
			return "user_bonus_sp01";
		}
		
		public string GetBonusEventCode() {
			int currentRewardIdentifier = 1;
			if (_receivedTicketList.Contains (currentRewardIdentifier) || !NetworkListener.Instance.AbleToConnectWithNetwork(false)) {
				return string.Empty;
			}
			return "sp01";
		}

        private void CallForCurrentAppRewardCreditSuccess()
        {
            bool isAlreadyRewarded = false;

            if (Constants.APP_BONUS_CREDIT > 0)
            {

                // True only when identifier 1 was newly added, so the credit is granted once per
                // stored list and a repeated success reply adds nothing.
                isAlreadyRewarded = updateReceivedTickets(1.ToString());
                if (isAlreadyRewarded)
                {

                    // DrawPoints is kept encrypted, so it is decrypted, raised by the bonus, and
                    // re-encrypted with the same key and salt.
                    long tickets =Encryption.DecryptLong(EncryptionKey, EncryptionSalt, PlayerProfile.DrawPoints) + Constants.APP_BONUS_CREDIT;
                    // Save tickets
                    PlayerProfile.DrawPoints = Encryption.Encrypt(EncryptionKey, EncryptionSalt, tickets);
                    ForegroundManager.Instance.stripPanel.UpdateTicketOnly(true);
                    ForegroundManager.Instance.stripPanel.UpdateLevelBar();

                    // Record custom analytical event.        

                    if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                    {
                        Analytics.CustomEvent("Ads Completed Per User", new Dictionary<string, object> {
                        { "Game Name", PlatformPanelManager.Instance.gameInfo.GameName }});
                    }
                    else
                    {
                        Analytics.CustomEvent("Ads Completed Per User", new Dictionary<string, object> {
                        { "Game Name", "Big Time" }});
                    }

                }
            }
        }

        private void OnAddedAppBonusCreditSucceed(string gameName)
        {
            PlatformDebugConsole.Print("*** OnAddedAppBonusCreditSucceed gameName " + gameName, false);
            // Replies for any other game name are logged but award nothing.
            if (gameName == "Bonus")
            {
                Instance.AwardAddedAppBonusCredit();
            }
        }
        
        private void OnAddedAppBonusCreditFailed()
        {
            PlatformDebugConsole.Print("*** OnAddedAppBonusCreditFailed ", false);
        }

        public void AwardAddedAppBonusCredit()
        {
            CallForCurrentAppRewardCreditSuccess();
        }

		/// <summary>
		/// Records identifier 1 without adding credit, after which GetReward returns -1.
		/// </summary>
		public void AddRewardToUserData ()
		{
			updateReceivedTickets (1.ToString ());
		}
	}
}
