/*
 * Drives the slot-machine screen: button clicks go to the scene's Slot and its credits object, and
 * events the Slot raises after a spin show line wins, open the bonus panel, play the big-win and
 * flying-ticket animations, and chain the next auto spin. Between OnSpinDoneWithBonus and the
 * animation that pays it out, the win is held encrypted in _totalWon and then reset to 0. _isPause
 * gates the timer and credit refresh in Update and every auto-spin continuation while ads, popups,
 * the bonus or animations are showing. Each spin queues the bet as a negative score and each
 * positive result queues the win. All event subscriptions are made in OnEnable and dropped in
 * OnDisable.
 */
using System;
using System.Collections;
using LanlaTix;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

namespace Slot001
{
    public class SlotUIManager : MonoBehaviour
    {
        #region Move_To_PlatformUIManager
        private const int kBonusIndex = 9;
        /// <summary>
        /// Win threshold: wins up to 100 fly two tickets in ShowTicketAnimation. The same value is
        /// passed to AdMediator.ShowVideo from the not-enough-tickets popup.
        /// </summary>
        private const int kLowWinTicket = 100;
        /// <summary>
        /// Wins of 1500 or more open the BigWin popup before the ticket animation. Wins from 101 up
        /// to this value fly four tickets.
        /// </summary>
        private const int kBigWinTicket = 1500;
        private const float OFFSET = 100;
        #endregion

        #region Serialized
        public Button SpinButton;
        public Button BetIncButton;
        public Button BetDecButton;
        public Button HomeButton;
        public Button HelpButton;

        public AutoSpinButton AutoSpinBtn;
        public AutoSpin AutoSpinObj;
        public BigWinPopup BigWin;

        public Text CurrentTicket;
        public Text BetTicket;
        public Text WinTicket;

        public HelpPanel Help;

        public BonusPanel Bonus;

        public Transform CurrentTicketPos;
        public Transform WinTicketPos;

        #endregion

        #region Private_Field
        private Slot _slot;
        #endregion

        #region Move_To_PlatformUIManager

        /// <summary>
        /// True while the help panel is shown. Most click handlers clear it and close the panel
        /// before doing their own work.
        /// </summary>
        private bool _togglePays;
        /// <summary>
        /// Set once in Update when the slot first reports ready. Until then, the helpers below
        /// leave the line emitters and the lines readout alone.
        /// </summary>
        private bool _isReady;
        /// <summary>
        /// Stops the timer and credit-text refresh in Update, and blocks automatic spins and bonus
        /// line display while an ad, popup, bonus or win animation is running.
        /// </summary>
        private bool _isPause;
        /// <summary>
        /// Set by OnAddedCredit from the offline level update. CheckingScore and the ad-finished
        /// handlers consume it to refresh the level bar and check unlocks before continuing.
        /// </summary>
        private bool _isLevelup;
        /// <summary>
        /// Makes only the first HideHelp call light every payline and show the lines-played
        /// readout.
        /// </summary>
        private bool _isInit;

        private Animator _winTxtAni;
        private Animator _ticketTxtAni;

        /// <summary>
        /// Spins started since the last ad. CheckingScore shows an ad and resets it once it reaches
        /// 5.
        /// </summary>
        private int _spinCount;

        /// <summary>
        /// True from a bonus-winning spin until the bonus panel closes. While it is set, Update
        /// stops rewriting CurrentTicket, line display follows _isPause, and EnableDisableButton
        /// disables bet, home and help even during an auto run.
        /// </summary>
        private bool _toggleBonus;

        /// <summary>
        /// Encrypted net result of the last scored spin, which is the win minus the total bet.
        /// </summary>
        private string _currentWon = string.Empty;
        /// <summary>
        /// Encrypted win still to be paid out. AddBonusTicket adds to it, and UpdateCurrentTicket
        /// resets it to 0 after the fly animation.
        /// </summary>
        private string _totalWon = string.Empty;

        /// <summary>
        /// Seconds of unpaused play since the last spin, stored encrypted as a float. It is
        /// reported as GamePlayTime, rounded up, on each spin and then reset to 0.
        /// </summary>
        private EncryptedGameVariable _timeSinceLastSpin = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);
        #endregion
        
        #region Property
        public Slot Slot
        {
            get {return _slot;}
        }
        #endregion

        #region MonoBehaviour_Method
        #region Move_To_PlatformUIManager
        /// <summary>
        /// Paired with RemoveListeners in OnEnable and OnDisable. RemoveAllListeners also clears
        /// any listener added to these buttons elsewhere.
        /// </summary>
        private void AddListeners()
        {
            SpinButton.onClick.AddListener (SpinButtonClick);
            BetIncButton.onClick.AddListener (BetIncButtonClick);
            BetDecButton.onClick.AddListener (BetDecButtonClick);
            AutoSpinBtn.onClick.AddListener (AutoSpinButtonClick);
            HomeButton.onClick.AddListener(HomeButtonClick);
            HelpButton.onClick.AddListener (HelpButtonClick);
        }
        
        private void RemoveListeners()
        {
            SpinButton.onClick.RemoveAllListeners();
            BetIncButton.onClick.RemoveAllListeners();
            BetDecButton.onClick.RemoveAllListeners();
            AutoSpinBtn.onClick.RemoveAllListeners();
            HomeButton.onClick.RemoveAllListeners();
            HelpButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Handle's interaction between UI's control with slot props
        /// </summary>
        private void InteractableButton(bool isEnable, bool showline = false)
        {
            SpinButton.interactable = isEnable;
            BetIncButton.interactable = isEnable;
            BetDecButton.interactable = isEnable;
            AutoSpinBtn.interactable = isEnable;
            HomeButton.interactable = isEnable;
            HelpButton.interactable = isEnable;

            // The lines readout is touched only after the slot has first reported ready.
            if (_isReady)
            {
                if (showline)
                {
                    _slot.refs.credits.DisplayLinesPlayed (_slot.lines.Count);
                }
                else
                {
                    _slot.refs.credits.HideLinesPlayed ();
                }
            }
        }

        /// <summary>
        /// Sets the Button components' enabled flag, not interactable. Disabling skips buttons that
        /// are already non-interactable. During an auto-spin run (Spincount &gt; 0), bet, home and
        /// help stay enabled unless a bonus is active, and AutoSpinBtn stays enabled so the run can
        /// be stopped. Enabling turns all six back on without conditions.
        /// </summary>
        private void EnableDisableButton(bool isEnable, bool showline = false)
        {
            if (!isEnable)
            {
                if (SpinButton.interactable)
                {
                    SpinButton.enabled = isEnable;
                }
                if (BetIncButton.interactable)
                {
                    if (AutoSpinBtn.Spincount == 0 || _toggleBonus)
                    {
                        BetIncButton.enabled = isEnable;
                    }
                }
                if (BetDecButton.interactable)
                {
                    if (AutoSpinBtn.Spincount == 0 || _toggleBonus)
                    {
                        BetDecButton.enabled = isEnable;
                    }
                }
                if (AutoSpinBtn.interactable)
                {
                    if (AutoSpinBtn.Spincount == 0)
                    {
                        AutoSpinBtn.enabled = isEnable;
                    }
                }
                if (HomeButton.interactable)
                {
                    if (AutoSpinBtn.Spincount == 0 || _toggleBonus)
                    {
                        HomeButton.enabled = isEnable;
                    }
                }
                if (HelpButton.interactable)
                {
                    if (AutoSpinBtn.Spincount == 0 || _toggleBonus)
                    {
                        HelpButton.enabled = isEnable;
                    }
                }
            }
            else
            {
                SpinButton.enabled = isEnable;
                BetIncButton.enabled = isEnable;
                BetDecButton.enabled = isEnable;
                AutoSpinBtn.enabled = isEnable;
                HomeButton.enabled = isEnable;
                HelpButton.enabled = isEnable;
            }

            // Showing lights every payline and the readout. Otherwise -1 is passed, which this
            // class uses throughout to mean no single line.
            if (_isReady)
            {
                if (showline)
                {
                    EmitterManager.Instance.ShowAllLines ();
                    _slot.refs.credits.DisplayLinesPlayed (_slot.lines.Count);
                }
                else
                {
                    _slot.refs.credits.HideLinesPlayed ();
                    EmitterManager.Instance.ShowLineAt (-1);
                }
            }
        }

        /// <summary>
        /// Lights one payline and its readout. The default of -1 clears both, as
        /// OnBeginDelayBetweenLineWinDisplayed uses it between line wins.
        /// </summary>
        private void DisplayLineAt(int lineIndex = -1)
        {
            if (_isReady)
            {
                EmitterManager.Instance.ShowLineAt (lineIndex);
                _slot.refs.credits.DisplayLinesAt (lineIndex);
            }
        }
        #endregion
        #endregion

        #region UI_Listener_Method
        private void SpinButtonClick ()
        {
            if (_togglePays)
            {
                _togglePays = false;
                HideHelp ();
            }

            // With no network, the method returns before any spin, credit change or button update.
            if (!NetworkListener.Instance.AbleToConnectWithNetwork())
            {
                ForegroundManager.Instance.OpenPopup1Btn(POPUP.SLOTS_NO_CONNECTION, "Sorry we were unable to connect to the server. Please connect to the internet to play slots.", "Info", "Ok", null);
                return;
            }

            // A spin starts only when the credits cover the total bet.
            if (_slot.refs.credits.totalCredits () >= _slot.refs.credits.totalBet ())
            {
                // Counts toward the ad shown in CheckingScore after five spins.
                _spinCount++;    
                AutoSpinObj.ClosePopup();
                // Uses up one auto spin. When none are left, the button goes back to its spin
                // look.
                AutoSpinBtn.DecreaseSpinCount();

                if (AutoSpinBtn.Spincount > 0)
                {
                    AutoSpinBtn.interactable = true;
                }
                else
                {
                    AutoSpinBtn.interactable = true;
                    AutoSpinBtn.UpdateToSpinButton();
                }

                _slot.spin(false);
                // The other buttons are disabled, and SpinButton stays enabled but
                // non-interactable. ContinueNextSpin or WaitForNewSpin makes it interactable
                // again.
                EnableDisableButton (false);
                SpinButton.enabled = true;
                SpinButton.interactable = false;
                
                // The bet is reported as a loss up front. For example, a total bet of 90 queues
                // -90, and any win is queued separately by CheckingScore.
                long gameScore = -_slot.refs.credits.totalBet();
                
                GamePlayTracker.Instance.ResetDataFromLastSpin();
                // Play time is rounded up, so 3.2 seconds is reported as 4.
                GamePlayTracker.Instance.GamePlayTime = Mathf.CeilToInt(_timeSinceLastSpin.GetDecryptedFloat);
                GamePlayTracker.Instance.GameScore = gameScore;
                
                ScoreManager.Instance.QueueCreditSlot(gameScore, "slot_winning_losing", 0,
                    GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime);
                
                ScoreManager.Instance.SubmitQueue();

                _timeSinceLastSpin.EncryptedVariable = string.Empty + 0;
            }
            else
            {
                // Not enough credits: any auto run is visually ended and controls are re-enabled.
                // The popup's accept action pauses and requests a video, and OnVideoWatched grants
                // the reward and clears _isPause.
                if (AutoSpinBtn.Spincount > 0)
                {
                    AutoSpinBtn.UpdateToSpinButton();
                    SpinButton.interactable = true;
                    EnableDisableButton(true);
                }

                ForegroundManager.Instance.OpenPopup2Btn(POPUP.VERSION_AVAILABLE
                        ,  "You don't have enough tickets to spin, watch videos or play more games for tickets!"
                        , "Info"
                        , "Watch Video Now!"
                        , "No Thanks!"
                        , (yes) =>
                            {
                                _isPause = true;
                                AdMediator.Instance.ShowVideo(kLowWinTicket);
                            }
                        , null
                        , TextAnchor.UpperCenter);
            }
        }
        
        private void BetIncButtonClick ()
        {
            if (_togglePays)
            {
                _togglePays = false;
                HideHelp ();
            }

            AutoSpinObj.ClosePopup();

            // Changing the bet during an auto-spin run stops the run through ResetAutoSpin.
            if (AutoSpinBtn.Spincount <= 0)
            {
                AutoSpinBtn.interactable = true;
                AutoSpinBtn.UpdateToSpinButton ();
            }
            else
            {
                ResetAutoSpin ();
            }
            // The bet text shows the total bet, so it reflects the per-line bet change together
            // with the lines played.
            _slot.refs.credits.incBetPerLine ();
            BetTicket.text = _slot.refs.credits.totalBet ().AddCommas ();
        }

        private void BetDecButtonClick ()
        {
            if (_togglePays)
            {
                _togglePays = false;
                HideHelp ();
            }

            AutoSpinObj.ClosePopup();

            // Same flow as BetIncButtonClick, but lowering the per-line bet.
            if (AutoSpinBtn.Spincount <= 0)
            {
                AutoSpinBtn.interactable = true;
                AutoSpinBtn.UpdateToSpinButton();
            }
            else
            {
                ResetAutoSpin ();
            }
            _slot.refs.credits.decBetPerLine ();
            BetTicket.text = _slot.refs.credits.totalBet ().AddCommas ();
        }

        private void AutoSpinButtonClick ()
        {
            if (_togglePays)
            {
                _togglePays = false;
                HideHelp ();
            }

            AutoSpinObj.ClosePopup();

            // With spins remaining, the button acts as stop. Otherwise it opens the count picker,
            // whose OnClickAutoSpinEvent turns this button into a stop button.
            if (AutoSpinBtn.Spincount > 0)
            {
                ResetAutoSpin ();
            }
            else
            {
                AutoSpinBtn.interactable = false;
                AutoSpinObj.OpenPopup();
            }
        }

        //Stop spinning and reset the animation of autospin button to autospin
        private void ResetAutoSpin ()
        {
            // Without network, the popup appears and the button keeps its stop look, so the run is
            // not ended here.
            if (!NetworkListener.Instance.AbleToConnectWithNetwork())
            {
                ForegroundManager.Instance.OpenPopup1Btn(POPUP.SLOTS_NO_CONNECTION, "Sorry we were unable to connect to the server. Please connect to the internet to play slots.", "Info", "Ok", null);
                return;
            }

            AutoSpinBtn.UpdateToSpinButton ();
            if (_slot.state == SlotState.spinning)
            {
                _slot.spin (false);
            }
            // Re-enables spin and all other buttons, whatever the slot's state.
            SpinButton.interactable = true;
            EnableDisableButton (true);
        }

        private void HomeButtonClick ()
        {
            if (_togglePays)
            {
                _togglePays = false;
                HideHelp ();
            }

            AutoSpinObj.ClosePopup();

            if (AutoSpinBtn.Spincount > 0)
            {
                ResetAutoSpin ();
            }

            // Any counted spin marks credits as needing submission before leaving the scene.
            if (_spinCount > 0)
            {
                Constants.NEED_SUBMIT_CREDIT = true;
                ResetAutoSpin ();
            }

            AdMediator.Instance.DestroyBanner(true);
            // The scene switcher depends on whether the app hosts a single game.
            if (Constants.SINGLE_GAME_PLATFORM)
            {
                PlatformPanelManager.Instance.SwitchScene (SCENE.MAIN, PANEL.GAME_SELECTION);
            }
            else
            {
                SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
            }
        }

        private void HelpButtonClick ()
        {
            // Toggles the help panel. Awake calls this once, so the panel starts open.
            _togglePays = !_togglePays;
            AutoSpinObj.ClosePopup();

            if (AutoSpinBtn.Spincount > 0)
            {
                ResetAutoSpin ();
            }

            if (_togglePays)
            {
                // Paylines are hidden while the help panel covers the reels.
                EmitterManager.Instance.HideAllLines ();
                Help.gameObject.SetActive(true);
            }
            else
            {
                HideHelp ();
            }
        }
        #endregion

        #region Private_Method

        private void HideHelp()
        {
            // The first close, usually of the panel opened in Awake, shows all played lines. Later
            // closes clear line display with -1.
            if (!_isInit)
            {
                _isInit = true;
                EmitterManager.Instance.ShowAllLines ();
                _slot.refs.credits.DisplayLinesPlayed (_slot.lines.Count);
            }
            else
            {
                EmitterManager.Instance.ShowLineAt (-1);
            }
            Help.gameObject.SetActive (false);
        }
        #endregion

        #region Listener_Method
        #region Move_To_PlatformUIManager
        private void OnEnable()
        {
            // A new tracking game starts each time the screen is enabled, and the spin timer
            // restarts from 0.
            GamePlayTracker.Instance.StartTrackinNewGame();

            _timeSinceLastSpin.EncryptedVariable = string.Empty + 0;

            Slot.OnWinDisplayedCycle += OnWinDisplayedCycle;
            Slot.OnSpinDoneWithBonus += OnSpinDoneWithBonus;
            Slot.OnLineWinDisplayed += OnLineWinDisplayed;
            Slot.OnBeginDelayBetweenLineWinDisplayed += OnBeginDelayBetweenLineWinDisplayed;
            AutoSpin.OnClickAutoSpinEvent += OnClickAutoSpinEvent;
            Bonus.OnCloseBonusEvent += HandleOnCloseBonusEvent;
            AddListeners();

            NetworkCommunication.OnUserInfoSucceed += HandleOnUserInfoSucceed;
            NetworkCommunication.OnUserInfoFailed += HandleOnUserInfoFailed;
            ScoreManager.OnAddCreditDone += OnAddedCredit;

            AdMediator.onVideoFinished += OnVideoWatched;
            AdMediator.onVideoFinishedNoReward += OnVideoFinishedNoReward;
            AdMediator.onInterstitialFinished += OnInterstitialFinishedNoReward;
        }

        private void OnDisable()
        {
            Slot.OnWinDisplayedCycle -= OnWinDisplayedCycle;
            Slot.OnSpinDoneWithBonus -= OnSpinDoneWithBonus;
            Slot.OnLineWinDisplayed -= OnLineWinDisplayed;
            Slot.OnBeginDelayBetweenLineWinDisplayed -= OnBeginDelayBetweenLineWinDisplayed;
            AutoSpin.OnClickAutoSpinEvent -= OnClickAutoSpinEvent;
            Bonus.OnCloseBonusEvent -= HandleOnCloseBonusEvent;
            RemoveListeners();

            NetworkCommunication.OnUserInfoSucceed -= HandleOnUserInfoSucceed;
            NetworkCommunication.OnUserInfoFailed -= HandleOnUserInfoFailed;
            ScoreManager.OnAddCreditDone -= OnAddedCredit;

            AdMediator.onVideoFinished -= OnVideoWatched;
            AdMediator.onVideoFinishedNoReward -= OnVideoFinishedNoReward;
            AdMediator.onInterstitialFinished -= OnInterstitialFinishedNoReward;
        }

        private void HandleOnCloseBonusEvent()
        {
            CloseBonus();
        }

        private void HandleOnUserInfoSucceed(UserInfo userInfo, UserRefInfo userRefInfo, UserDailyInfo userDailyInfo)
        {
            ForegroundManager.Instance.stripPanel.SetUserData(userInfo, userRefInfo, userDailyInfo);
            ForegroundManager.Instance.stripPanel.SetPlayerData(userInfo);
        }

        private void HandleOnUserInfoFailed()
        {
            ForegroundManager.Instance.stripPanel.SetPlayerOffline();
        }

        private void OnAddedCredit(bool isSendingData)
        {
            _isLevelup = false;
            // When online and credit data was sent with an ad loaded, the points are cached and
            // the level is updated locally, and the player is shown offline. Otherwise a user
            // fetch is started, and its success or failure handler updates the strip panel.
            if (NetworkCommunication.Instance.isOnline && isSendingData)
            {
                if (AdMediator.Instance.IsAdsLoaded) //does not update level to server yet if videoready
                {
                    OfflineCache.Instance.Data.DrawPoints = PlayerProfile.DrawPoints;
                    OfflineCache.Instance.Data.LifeTimePoints = PlayerProfile.LifeTimePoints;
                    OfflineCache.Instance.SaveSerializeOnly("bigtime-offline");
                    _isLevelup = OfflineCache.Instance.UpdateOfflineLevelData();
                    ForegroundManager.Instance.stripPanel.SetPlayerOffline();
                }
                else
                    NetworkCommunication.Instance.GetUserStart();
            }
            else
            {
                // Offline, the level is updated locally only for a non-empty name that does not
                // contain "no name". Other players trigger a user fetch instead.
                if (PlayerProfile.Name != null && PlayerProfile.Name != string.Empty && PlayerProfile.Name.IndexOf("no name") == -1)
                {
                    _isLevelup = OfflineCache.Instance.UpdateOfflineLevelData();
                    ForegroundManager.Instance.stripPanel.SetPlayerOffline();
                }
                else
                    NetworkCommunication.Instance.GetUserStart();
            }
            // Ticket text on the strip panel is refreshed on every path.
            ForegroundManager.Instance.stripPanel.UpdateTicketOnly();
        }

        private void OnVideoWatched()
        {
            string reward = TicketEvent.Events["AdMediation-WatchAVideo"].AddCommas();

            // Closing the reward popup grants the ad credit on the server. When online, the same
            // amount is also added to the local credits so the readout updates at once.
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.TICKET_EARNED, Constants.GetSpecialInfo("watched_video"), new long[] {TicketEvent.Events["AdMediation-WatchAVideo"] }, new string[] { reward }, (type)=>
            {
                ScoreManager.Instance.AddCredit("AdMediation", "AdMediation-WatchAVideo", 1, 0);
                if (NetworkCommunication.Instance.isOnline)
                { 
                    var credits = _slot.refs.credits.totalCreditsReadout () + (int)TicketEvent.Events["AdMediation-WatchAVideo"];
                    _slot.refs.credits.setCredits (credits);
                    CurrentTicket.text = _slot.refs.credits.totalCreditsReadout ().AddCommas ();
                }
                _isPause = false;
            }, null);
        }

        /// <summary>
        /// Resumes the result that CheckingScore held back to show an ad. A pending level-up is
        /// shown first, then ContinueNextSpin pays out the stored win.
        /// </summary>
        private void OnVideoFinishedNoReward()
        {
            var totalWon = Encryption.DecryptInt("ENCRYPTION_KEY", "ENCRYPTION_SALT", _totalWon);

            if (_isLevelup)
            {
                _isLevelup = false;
                ForegroundManager.Instance.stripPanel.UpdateLevelBar();
                ForegroundManager.Instance.CheckUnlockedGame(()=> {
                    ContinueNextSpin(totalWon);
                });
            }
            else
            {
                ContinueNextSpin(totalWon);
            }
        }

        /// <summary>
        /// Same resume path as OnVideoFinishedNoReward, for interstitial ads.
        /// </summary>
        private void OnInterstitialFinishedNoReward()
        {
            var totalWon = Encryption.DecryptInt("ENCRYPTION_KEY", "ENCRYPTION_SALT", _totalWon);

            if (_isLevelup)
            {
                _isLevelup = false;
                ForegroundManager.Instance.stripPanel.UpdateLevelBar();
                ForegroundManager.Instance.CheckUnlockedGame(() => {
                    ContinueNextSpin(totalWon);
                });
            }
            else
            {
                ContinueNextSpin(totalWon);
            }
        }

        private void OnClickAutoSpinEvent(int number)
        {
            if (_togglePays)
            {
                _togglePays = false;
                HideHelp ();
            }

            AutoSpinBtn.interactable = true;
            // number is the chosen spin count, which the stop button takes over.
            AutoSpinBtn.UpdateToStopButton(number);
        }

        /// <summary>
        /// A bonus win only shows the amount and sets _toggleBonus, and OnWinDisplayedCycle opens
        /// the bonus after the first display cycle. Any other result is scored immediately.
        /// </summary>
        private void OnSpinDoneWithBonus (int totalWon, int timesWin, bool bonusWon)
        {
            _totalWon = Encryption.Encrypt("ENCRYPTION_KEY", "ENCRYPTION_SALT", totalWon);
            

            if (bonusWon)
            {
                WinTicket.text = GetWinTicket(totalWon);
                _toggleBonus = true;
            }
            else
            {
                CheckingScore(totalWon);
            }
        }

        /// <summary>
        /// Pausing here stops auto spins, line display and the credit refresh in Update until the
        /// bonus closes.
        /// </summary>
        private void OpenBonus()
        {
            _toggleBonus = true;
            AutoSpinBtn.interactable = false;
            Bonus.gameObject.SetActive(true);
            _isPause = true;
            EmitterManager.Instance.HideAllLines ();
            // The reels are moved far off along X while the panel is shown, and CloseBonus moves
            // them back to 0.
            _slot.transform.SetLocalX(10000);
            EnableDisableButton(false);
            Bonus.ShowBonus();
        }

        private void CloseBonus()
        {
            // The first callback restores the reels. The second scores the win, which by then
            // includes any bonus added through AddBonusTicket, and then hides the panel.
            Bonus.HideBonus(() =>
            {
                _slot.transform.SetLocalX(0);
            }, () =>
            {
                long totalWon = Encryption.DecryptInt("ENCRYPTION_KEY", "ENCRYPTION_SALT", _totalWon);

                _toggleBonus = false;
                AutoSpinBtn.interactable = true;
                CheckingScore(totalWon, true);
                Bonus.gameObject.SetActive(false);
            });
        }

        private void CheckingScore(long totalWon, bool isBonus = false)
        {
            // Cancels pending WaitForReady or WaitForNewSpin coroutines so a stale one cannot
            // start a spin after this result.
            StopAllCoroutines();

            // For example, a win of 300 on a bet of 90 gives a net of 210.
            var gameScore = totalWon - _slot.refs.credits.totalBet();
            _currentWon = Encryption.Encrypt("ENCRYPTION_KEY", "ENCRYPTION_SALT", gameScore);
            
            GamePlayTracker.Instance.GameScore = 0;
            GamePlayTracker.Instance.GamePlayTime = 0;
            
            // Only positive wins are queued, because the bet was already queued as a negative
            // score when the spin started.
            if (totalWon > 0)
            {
                ScoreManager.Instance.QueueCreditSlot(totalWon, "slot_winning_losing", 0, 
                    GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime);
                
                ScoreManager.Instance.SubmitQueue();
            }

            // After five or more spins an ad is shown, and ContinueNextSpin is deferred to the
            // ad-finished handlers.
            if (_spinCount >= 5)
            {
                Debug.Log("CALL WATCH VIDEO");
                _spinCount = 0;
                GamePlayTracker.Instance.StartTrackinNewGame();
                _isPause = true;
                AdMediator.Instance.ShowAds();
            }
            else if (_isLevelup)
            {
                _isLevelup = false;
                ForegroundManager.Instance.stripPanel.UpdateLevelBar();
                ForegroundManager.Instance.CheckUnlockedGame(() => {
                    ContinueNextSpin(totalWon);
                });
            }
            else
            {
                ContinueNextSpin(totalWon);
            }
        }

        /// <summary>
        /// Routes the payout by size. A win of 2000 opens BigWin first and then the ticket
        /// animation, and a win of 500 goes straight to the animation. With no win, the next auto
        /// spin starts at once or after WaitForReady, or the controls are re-enabled.
        /// </summary>
        private void ContinueNextSpin(long totalWon)
        {
            if (totalWon > 0)
            {
                if (totalWon >= kBigWinTicket)
                {
                    _isPause = true;
                    WinTicket.text = GetWinTicket(totalWon);
                    BigWin.Open(ShowTicketAnimation);
                }
                else
                {
                    ShowTicketAnimation();
                }
            }
            else
            {
                WinTicket.text = "0";
                _isPause = false;
                if (AutoSpinBtn.Spincount > 0)
                {
                    if (_slot.state != SlotState.ready)
                    {
                        StartCoroutine(WaitForReady());
                    }
                    else
                    {
                        SpinButtonClick();
                    }
                }
                else
                {
                    SpinButton.interactable = true;
                    EnableDisableButton(true);
                }
            }
        }

        private void BigWinCallBack()
        {
            _isPause = false;
            // Same ending as the no-win branch of ContinueNextSpin.
            if (AutoSpinBtn.Spincount > 0)
            {
                SpinButtonClick();
            }
            else
            {
                SpinButton.interactable = true;
                EnableDisableButton(true);
            }
        }

        private IEnumerator WaitForReady()
        {
            // Polls once per frame until the slot is ready or showing wins. The spin is dropped if
            // something paused the screen meanwhile.
            while (_slot.state != SlotState.ready && _slot.state != SlotState.playingwins)
            {
                yield return new WaitForEndOfFrame();
            }

            if (!_isPause)
            {
                SpinButtonClick();
            }
        }

        private void OnLineWinDisplayed(SlotWinData win, bool isFirstLoop)
        {
            // No line is lit while help is open. During a bonus, lines are lit only until
            // OpenBonus sets the pause.
            if (!_togglePays)
            {
                if (_toggleBonus)
                {
                    if (!_isPause)
                    {
                        DisplayLineAt(win.lineNumber);
                    }
                }
                else
                {
                    DisplayLineAt(win.lineNumber);
                }
            }
        }

        private void OnBeginDelayBetweenLineWinDisplayed(SlotWinData win)
        {
            if (!_togglePays)
            {
                if (_toggleBonus)
                {
                    if (!_isPause)
                    {
                        DisplayLineAt(-1);
                    }
                }
                else
                {
                    DisplayLineAt(-1);
                }
            }
        }

        /// <summary>
        /// Acts only on the first completed display cycle (count == 1) and when not paused. A
        /// pending bonus opens in both modes, but only an auto run starts the next spin here.
        /// </summary>
        private void OnWinDisplayedCycle(int count)
        {
            if (AutoSpinBtn.Spincount > 0)
            {
                if (count == 1)
                {
                    if (!_isPause)
                    {
                        if (_toggleBonus)
                        {
                            OpenBonus();
                        }
                        else
                        {
                            SpinButtonClick();
                        }
                    }
                }
            }
            else
            {
                if (count == 1)
                {
                    if (!_isPause)
                    {
                        if (_toggleBonus)
                        {
                            OpenBonus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// bonusTicket arrives encrypted. The amount is added both to the pending win and straight
        /// to credits: for example, a pending 200 plus a bonus of 50 shows 250. callback runs once
        /// the win text's animator returns to Default.
        /// </summary>
        public void AddBonusTicket(string bonusTicket, Action callback = null)
        {
            var bonus = Encryption.DecryptInt("ENCRYPTION_KEY", "ENCRYPTION_SALT", bonusTicket);
            var won = Encryption.DecryptInt("ENCRYPTION_KEY", "ENCRYPTION_SALT", _totalWon);
            var baseticket = won + bonus;
            _totalWon = Encryption.Encrypt("ENCRYPTION_KEY", "ENCRYPTION_SALT", baseticket); 
            WinTicket.text = GetWinTicket(baseticket);
            long credit = _slot.refs.credits.credits + bonus;
            _slot.refs.credits.setCredits(credit);
            _winTxtAni.Play("Scale");
            TimeManager.Instance.AnimatorDelayed(_winTxtAni, "Default", callback);
        }

        /// <summary>
        /// The pause holds through the animation and is cleared in UpdateCurrentTicket.
        /// </summary>
        private void ShowTicketAnimation()
        {
            _isPause = true;
            long won = Encryption.DecryptLong("ENCRYPTION_KEY", "ENCRYPTION_SALT", _totalWon);
            WinTicket.text = GetWinTicket(won);
            _winTxtAni.Play("Scale");
            TimeManager.Instance.AnimatorDelayed(_winTxtAni, "Default", () =>
            {
                Vector3 source = Camera.main.WorldToScreenPoint(CurrentTicketPos.position);
                Vector3 destination = Camera.main.WorldToScreenPoint(WinTicketPos.position);

                // Ticket sprites to fly: 2 for wins up to 100, 4 for 101 to 1500, and 7 above
                // that. Every waypoint is the same end point.
                long countTicket = 2;
                if (won <= kLowWinTicket)
                {
                    countTicket = 2;
                }
                else if (won > kLowWinTicket && won <= kBigWinTicket)
                {
                    countTicket = 4;
                }
                else
                {
                    countTicket = 7;
                }
            
                Vector3[] waypoints = new Vector3[countTicket];
                for (int i=0; i<countTicket; i++)
                {
                    waypoints[i] = destination;
                }
                
                // Flies from the CurrentTicketPos screen point toward WinTicketPos with a 0.125
                // interval argument, then calls UpdateCurrentTicket.
                ForegroundManager.Instance.PlayFlyTicket(waypoints, source, 0.125f, UpdateCurrentTicket);
            });
        }

        private void UpdateCurrentTicket()
        {
            // The pending win is cleared now that it has been shown as paid.
            _totalWon = Encryption.Encrypt("ENCRYPTION_KEY", "ENCRYPTION_SALT", 0);
            _ticketTxtAni.Play("Scale");
            TimeManager.Instance.AnimatorDelayed(_ticketTxtAni, "Default", () =>
            {
                _isPause = false;
                StartCoroutine(WaitForNewSpin());
            });
        }

        /// <summary>
        /// Shortens large wins by truncating digits, not rounding: 9999 shows with commas, 12345
        /// gives "12.3K", 123456 gives "123K", 1234567 gives "1.23M", 12345678 gives "12.3M", and
        /// 123456789 gives "123M".
        /// </summary>
        private string GetWinTicket(long won)
        {
            if (won < 10000)
            {
                return won.AddCommas();
            }
            else if (won >= 10000 && won < 100000)
            {
                return won.ToString().Substring(0, 2) + "." + won.ToString().Substring(2, 1) + "K";
            }
            else if (won >= 100000 && won < 1e6)
            {
                return won.ToString().Substring(0, 3) + "K";
            }
            else if (won >= 1e6 && won < 1e7)
            {
                return won.ToString().Substring(0, 1) + "." + won.ToString().Substring(1, 2) + "M";
            }
            else if (won >= 1e7 && won < 1e8)
            {
                return won.ToString().Substring(0, 2) + "." + won.ToString().Substring(2, 1) + "M";
            }
            else 
            {
                return won.ToString().Substring(0, 3) + "M"; 
            }
        }
        
        /// <summary>
        /// Manual play re-enables controls after 1 second. An auto run waits 2.5 seconds plus any
        /// time until the slot is ready, then spins only if auto spins remain.
        /// </summary>
        private IEnumerator WaitForNewSpin()
        {
            if (AutoSpinBtn.Spincount <= 0)
            {
                yield return new WaitForSeconds (1f);
                SpinButton.interactable = true;
                EnableDisableButton(true);
            }
            else
            {
                yield return new WaitForSeconds(2.5f);
                while (_slot.state != SlotState.ready && _slot.state != SlotState.playingwins)
                {
                    yield return new WaitForEndOfFrame();
                }
                if (AutoSpinBtn.Spincount > 0)
                {
                    SpinButtonClick();
                }
            }
        }
        #endregion
        #endregion

        #region Unity_Mono
        #region Move_To_PlatformUIManager
        void Awake ()
        {
            // Takes the first Slot found in the scene, and credits start from the player's stored
            // draw points.
            _slot = FindObjectOfType<Slot>();
            long credit = Encryption.DecryptLong("ENCRYPTION_KEY", "ENCRYPTION_SALT", PlayerProfile.DrawPoints);

            _currentWon = Encryption.Encrypt("ENCRYPTION_KEY", "ENCRYPTION_SALT", 0);
            _slot.refs.credits.setCredits (credit);
            _totalWon = Encryption.Encrypt("ENCRYPTION_KEY", "ENCRYPTION_SALT", 0);

            _winTxtAni = WinTicket.GetComponent<Animator>();
            _ticketTxtAni = CurrentTicket.GetComponent<Animator>();

            // Opens the help panel at launch, because _togglePays starts false.
            HelpButtonClick();
        }

        void Start()
        {
            AdMediator.Instance.ShowBanner();
        }

        void Update ()
        {
            // Nothing here runs while paused or while the reels are inactive.
            if (!_isPause && _slot.gameObject.activeSelf)
            {
                // The timer is read, increased by the frame time and stored back as a string.
                _timeSinceLastSpin.EncryptedVariable = string.Empty + (_timeSinceLastSpin.GetDecryptedFloat + Time.deltaTime);
                
                // Runs once, at the first ready frame: it enables the buttons, raises lines played
                // to at least 9 and shows the total bet.
                if (_slot.state == SlotState.ready && !_isReady)
                {
                    _isReady = true;
                    EnableDisableButton (true);
                    if (_slot.refs.credits.linesPlayed < 9)
                    {
                        _slot.refs.credits.linesPlayed = 9;
                    }
                    BetTicket.text = _slot.refs.credits.totalBet ().AddCommas ();
                }

                // During a bonus the credit text is not rewritten, so credit added by
                // AddBonusTicket shows only after the bonus closes.
                if (!_toggleBonus)
                {
                    CurrentTicket.text = _slot.refs.credits.totalCreditsReadout ().AddCommas ();
                }
            }
        }
        #endregion
        #endregion
    }
}
