/*
 * Runs a reward offer through Kiip. SwitchScene shows the loader and saves a moment chosen by the
 * player's decrypted last draw credit; a successful save shows a poptart, and the content callback
 * keeps the reward quantity encrypted in _ticket. When the poptart is dismissed with a ticket
 * present, a popup shows the amount and its button adds the credit. Failures, a false save result
 * or a dismissal with no ticket go straight to EndOffer, which resets the drawing state, opens
 * game selection and destroys the parent object.
 */
using UnityEngine;
using TALNETRO;

namespace TALNETRO
{
	public class AnimationEvent : MonoBehaviour 
	{
		public Animator glowExplosion;

		private const string kKey1 = "TICKET_KEY_1_PLACEHOLDER";
		private const string kKey2 = "TICKET_KEY_2_PLACEHOLDER";
		/// <summary>
		/// Holds the encrypted reward quantity; empty means no reward was received for the current
		/// offer.
		/// </summary>
		private string _ticket = string.Empty;

		/************************KiipCallbacks*******************************************/

		void OnEnable()
		{
			// Kiip's events are reached through the class, so each handler added here has a
			// matching removal in OnDisable to stop callbacks into a destroyed object.
			Kiip.sessionFailedToStartEvent += sessionFailedToStartEvent;
			Kiip.sessionStartedEvent += sessionStartedEvent;
			Kiip.onSaveMomentFailedEvent += onSaveMomentFailedEvent;
			Kiip.onSaveMomentFinishedEvent += onSaveMomentFinishedEvent;
			Kiip.onContentEvent += onContentEvent;
			Kiip.onShowNotificationEvent += onShowNotificationEvent;
			Kiip.onClickNotificationEvent += onClickNotificationEvent;
			Kiip.onDismissNotificationEvent += onDismissNotificationEvent;
			Kiip.onShowModalEvent += onShowModalEvent;
			Kiip.onDismissModalEvent += onDismissModalEvent;
			Kiip.onShowPoptartEvent += onShowPoptartEvent;
			Kiip.onDismissPoptartEvent += onDismissPoptartEvent;
			Kiip.onVideoShowEvent += onVideoShowEvent;
			Kiip.onVideoDismissEvent += onVideoDismissEvent;
		}
		
		
		/// <summary>
		/// Runs when EndOffer destroys the parent, so later offers do not reach this instance.
		/// </summary>
		void OnDisable()
		{
			Kiip.sessionFailedToStartEvent -= sessionFailedToStartEvent;
			Kiip.sessionStartedEvent -= sessionStartedEvent;
			Kiip.onSaveMomentFailedEvent -= onSaveMomentFailedEvent;
			Kiip.onSaveMomentFinishedEvent -= onSaveMomentFinishedEvent;
			Kiip.onContentEvent -= onContentEvent;			
			Kiip.onShowNotificationEvent -= onShowNotificationEvent;
			Kiip.onClickNotificationEvent -= onClickNotificationEvent;
			Kiip.onDismissNotificationEvent -= onDismissNotificationEvent;
			Kiip.onShowModalEvent -= onShowModalEvent;
			Kiip.onDismissModalEvent -= onDismissModalEvent;
			Kiip.onShowPoptartEvent -= onShowPoptartEvent;
			Kiip.onDismissPoptartEvent -= onDismissPoptartEvent;
			Kiip.onVideoShowEvent -= onVideoShowEvent;
			Kiip.onVideoDismissEvent -= onVideoDismissEvent;
		}

		private void sessionFailedToStartEvent(string param)
		{
			Debug.Log("sessionFailedToStartEvent: " + param);
			EndOffer();
		}
		private void sessionStartedEvent()
		{

		}

		private void onSaveMomentFailedEvent(string param)
		{
			Debug.Log("onSaveMomentFailedEvent: " + param);
			EndOffer();
		} 

		private void onSaveMomentFinishedEvent(bool flag)
		{
			Debug.Log("onSaveMomentFinishedEvent ---- " + flag);

			// Only a true result moves on to the poptart; false closes the offer without a reward.
			if(flag)
			{
				Kiip.showPoptart();
			}
			else
			{
				EndOffer();
			}
		}
		private void onContentEvent(Kiip.Content content)
		{
			Debug.Log("onContentEvent = " + content);

			// The quantity stays encrypted until the poptart is dismissed.
			_ticket = Encryption.Encrypt (kKey1, kKey2, content.quantity);
		}

		private void onShowNotificationEvent()
		{

		}

		private void onClickNotificationEvent()
		{

		}

		private void onDismissNotificationEvent()
		{

		}
		
		private void onShowModalEvent()
		{

		}
		private void onDismissModalEvent()
		{

		} 
		
		private void onShowPoptartEvent()
		{

		}

		private void onDismissPoptartEvent()
		{
			Debug.Log("onDismissPoptartEvent");

			// An empty ticket means no content arrived, so the offer simply ends.
			if(!string.IsNullOrEmpty(_ticket))
			{
				int tickets = Encryption.DecryptInt(kKey1,kKey2, _ticket);
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.TICKET_EARNED, 
				                                            Constants.GetSpecialInfo("watched_video"),
				                                            new long[]{tickets},
				                                            new string[]{Conversion.AddCommas (tickets)},
				                                            (string type) => 
				{
					// Credit is granted only when the popup's button is pressed, and EndOffer runs
					// after it.
					ScoreManager.Instance.AddCredit("Rewards", "rewards", tickets, 0);
					EndOffer();
				},
				                                            null,
				                                            TextAnchor.UpperCenter,
				                                            BUTTON_NUM.ONE);
			}
			else 
			{
				EndOffer();
			}

		}

		private void onVideoShowEvent()
		{

		}
		private void onVideoDismissEvent()
		{

		}

		/*******************End KiipCallbacks*****************************************/

		public void SwitchScene()
		{
			ForegroundManager.Instance.ShowLoader(true);
			// Clearing the ticket keeps a reward from an earlier offer from being paid again.
			_ticket = string.Empty;

			long plays = Encryption.DecryptLong("PROFILE_KEY_1_PLACEHOLDER", "PROFILE_KEY_2_PLACEHOLDER", PlayerProfile.LastDrawCredit);
			
			// Brackets are tried in order, so 4500 plays gives "ticket_1K", 0 or negative gives
			// "ticket_0", and 100000 or more falls through to "ticket_100K".
			if (plays < 1)
				Kiip.saveMoment("ticket_0");
			
			else if (plays >= 1 && plays < 1000)
				Kiip.saveMoment("ticket_1");
			
			else if (plays >= 1000 && plays < 5000)
				Kiip.saveMoment("ticket_1K");
			
			else if (plays >= 5000 && plays < 10000)
				Kiip.saveMoment("ticket_5K");
			
			else if (plays >= 10000 && plays < 20000)
				Kiip.saveMoment("ticket_10K");
			
			else if (plays >= 20000 && plays < 50000)
				Kiip.saveMoment("ticket_20K");
			
			else if (plays >= 50000 && plays < 100000)
				Kiip.saveMoment("ticket_50K");
			
			else
				Kiip.saveMoment("ticket_100K");
		}

		private void EndOffer()
		{
			// Every exit path of the offer ends here, resetting the drawing flag first.
			Constants.IS_DRAWING = false;
			
			ForegroundManager.Instance.stripPanel.ShowDrawMessage();

			// Removes the stored big-winner details.
			PlayerPrefs.DeleteKey("BigTimeWinnerFirstName");
			PlayerPrefs.DeleteKey("BigTimeWinnerLastName");
			PlayerPrefs.DeleteKey("BigTimeWinnerPrize");
			PlayerPrefs.DeleteKey("BigTimeWinnerCharityFirstName");
			PlayerPrefs.DeleteKey("BigTimeWinnerCharityLastName");
			PlayerPrefs.DeleteKey("BigTimeWinnerCharityPrize");
			PlayerPrefs.DeleteKey("BigTimeWinnerCharityEnable");
			PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);

			// Destroying the parent also disables this component, which runs OnDisable and drops
			// the Kiip handlers.
			Destroy(transform.parent.gameObject);
		}
		
		public void ShowGlow()
		{
			glowExplosion.Play("Glow_ExplosionShort");
		}
	}
}
