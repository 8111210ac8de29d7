/*
 * Scene used at the main entry point; it routes the player into the app after launch. Start either
 * opens a panel requested through toPanel or auto-logs in with the user id and access token saved
 * in PlayerPrefs. When login finishes, the player goes to the agreement panel or to the
 * cached-score submission and first-time tutorial. Losing the connection with no panel open shows
 * a popup whose callback forces a logout. A credit event on first play triggers a one-time user
 * fetch.
 */
using UnityEngine;
using System;
using TALNETRO;

public class MainScene : Scene
{
	protected override void CheckConnection (bool isConnect, REST rest)
	{
		// While a panel is open, only that panel is told about the connection state; the popup
		// appears only when no panel is open.
		if (PanelManager.Instance.type != PANEL.NONE){
			PanelManager.Instance.currentPanel.isConnect = isConnect;
		}else{
			if (isConnect == false)
			{
				ForegroundManager.Instance.HideLoader();

				// The callback logs out to the last panel if there is one. Otherwise it picks a
				// panel from the login type: EMAIL goes to LOGIN_EMAIL, REGISTER_EMAIL goes to
				// REGISTER_EMAIL, and anything else goes to LOGIN_CHOICE.
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null, delegate(string type ) { 
					if (PanelManager.Instance.lastPanel == null)
					{
						if (LoginManager.Instance.loginType == LOGIN_TYPE.EMAIL){
							NetworkCommunication.Instance.ForceLogout(PANEL.LOGIN_EMAIL);
						}else if (LoginManager.Instance.loginType == LOGIN_TYPE.REGISTER_EMAIL){
							NetworkCommunication.Instance.ForceLogout(PANEL.REGISTER_EMAIL);
						}else{
							NetworkCommunication.Instance.ForceLogout(PANEL.LOGIN_CHOICE);
						}
					}else{
						NetworkCommunication.Instance.ForceLogout(PanelManager.Instance.lastPanel.type);
					}
				} );
			}
		}
	}
	protected override void OnLoginGameFinished ()
	{
		// Guests, by login type or by the saved flag, skip the terms check.
		if (LoginManager.Instance.loginType == LOGIN_TYPE.GUEST || PlayerPrefs.GetInt("BigTimeGuestUser",0) == 1)
		{
			SendCacheData();
			CheckFirstTimeTutorial();
		}else{
			if ( PlayerPrefs.GetInt("BigTimePlayerHasAgreedToTerms",0) == 1 || LoginManager.Instance.AgreementComplete)
			{
				SendCacheData();
				CheckFirstTimeTutorial();
			}else{
				// Without agreement, neither cached data nor the tutorial check runs here; only
				// the agreement panel opens.
				PanelManager.Instance.OpenPanel(PANEL.AGREEMENT);
				ForegroundManager.Instance.HideLoader();
			}
		}
	}

	private void HandleOnAddCreditDone (bool isSendingData)
	{
		Debug.Log("HandleOnAddCreditDone = "+isSendingData);
		// Both flags flip before GetUserStart, so later credit events with the same flags do
		// nothing.
		if (Constants.IS_FIRST_PLAY && Constants.IS_SEND_CACHE_DATA == false)
		{
			Constants.IS_FIRST_PLAY = false;
			Constants.IS_SEND_CACHE_DATA = true;
			ForegroundManager.Instance.ShowLoader();
			NetworkCommunication.Instance.GetUserStart();
		}
	}

	/// <summary>
	/// This OnEnable takes the place of Scene's, so it repeats Scene's two subscriptions and adds
	/// the credit one; OnDisable has to remove all three.
	/// </summary>
	void OnEnable (){
		NetworkCommunication.OnConnection += CheckConnection;
		NetworkCommunication.OnLoginGameFinished += OnLoginGameFinished;
		ScoreManager.OnAddCreditDone += HandleOnAddCreditDone;
	}
	void OnDisable (){
		NetworkCommunication.OnConnection -= CheckConnection;
		NetworkCommunication.OnLoginGameFinished -= OnLoginGameFinished;
		ScoreManager.OnAddCreditDone -= HandleOnAddCreditDone;
	}

	void Start (){
		ForegroundManager.Instance.HideLoader();
		// The result only decides whether a console line is printed.
		if(PlatformSharedDataManager.Instance.AutomaticallyLogInCurrentUser())
		{
			PlatformDebugConsole.Print("***** About to automically login in User");
		}

		// _toPanel is set through Scene.toPanel before Start runs; NONE means the normal login
		// flow.
		if (_toPanel == PANEL.NONE){
			AutoLogin();
		}else{
			// With no saved id or token, the requested panel is dropped, and AutoLogin opens
			// LOGIN_CHOICE.
			if (PlayerPrefs.GetString("BigTimeUserID",string.Empty) == string.Empty || PlayerPrefs.GetString("BigTimeUserAccessToken",string.Empty) == string.Empty)
			{
				_toPanel = PANEL.NONE;	
				AutoLogin();
			}else{
				NetworkCommunication.Instance.SetUserVariables(PlayerPrefs.GetString("BigTimeUserID",string.Empty), PlayerPrefs.GetString("BigTimeUserAccessToken",string.Empty));
				PanelManager.Instance.OpenPanel(_toPanel);
				if (Constants.NEED_SUBMIT_CREDIT){
					SendCacheData();
				}
			}
			// Cleared after use, so the request is handled once.
			_toPanel = PANEL.NONE;
		}
	}
	void AutoLogin ()
	{
		if (PlayerPrefs.GetString("BigTimeUserID",string.Empty) == string.Empty || PlayerPrefs.GetString("BigTimeUserAccessToken",string.Empty) == string.Empty)
		{
			PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);	
		}else{
			NetworkCommunication.Instance.SetUserVariables(PlayerPrefs.GetString("BigTimeUserID",string.Empty), PlayerPrefs.GetString("BigTimeUserAccessToken",string.Empty));
			// When online, a non-guest must have agreed before login, and Facebook is chosen over
			// email by the saved flag. When offline, the third argument is true and there is no
			// agreement check.
			if (NetworkCommunication.Instance.isOnline)
			{
				if (PlayerPrefs.GetInt("BigTimeGuestUser",0) == 1)
				{
					LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST,null ,false);
				}else{
					if ( PlayerPrefs.GetInt("BigTimePlayerHasAgreedToTerms",0) == 1 || LoginManager.Instance.AgreementComplete)
					{
						if (PlayerPrefs.GetInt("BigTimeFacebookUser",0) == 1)
						{
							LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK,null ,false);
						}else{
							LoginManager.Instance.LoginUser(LOGIN_TYPE.EMAIL,new EmailInfo() ,false);
						}
					}else{
						PanelManager.Instance.OpenPanel(PANEL.AGREEMENT);	
					}
				}
			}else{
				if (PlayerPrefs.GetInt("BigTimeGuestUser",0) == 1)
				{
					LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST,null, true);
				}else if (PlayerPrefs.GetInt("BigTimeFacebookUser",0) == 1){
					LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK ,null ,true);
				}else{
					LoginManager.Instance.LoginUser(LOGIN_TYPE.EMAIL,new EmailInfo() ,true);
				}
			}
		}	
	}
	void SendCacheData()
	{
		// The flag is cleared before the call, so SubmitLastQueue(true) is made once for each time
		// NEED_SUBMIT_CREDIT is set.
		if (Constants.NEED_SUBMIT_CREDIT){
			Constants.NEED_SUBMIT_CREDIT = false;
			ScoreManager.Instance.SubmitLastQueue(true);
		}else{
			ScoreManager.Instance.SubmitLastQueue();
		}
	}
}
