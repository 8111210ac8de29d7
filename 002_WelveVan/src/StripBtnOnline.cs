/*
 * Drives the top strip of the UI. It shows the player name, the prize pot and charity pot amounts,
 * and the ticket count decrypted from the profile, and it runs a countdown text through the draw
 * cycle. Each frame, Update calls PotUpdate, which lowers the shared Constants.TIME_TO_DRAW
 * counters by elapsed wall-clock seconds, formats the time and hands it to AnimateCountDown. That
 * method picks the localized message and the animation state, and at fixed points asks the server
 * to resync. The phases move from countdown (SetAnouncementTicket) to announcement (SetDrawTicket)
 * to drawing (SetWinner), coordinated through the static flags IS_ANNOUNCEMENT and IS_DRAWING and
 * guarded by _isSynceTime. The Mask methods reorder siblings so one element sits above a tutorial
 * overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;

using Random = UnityEngine.Random;

/// <summary>
/// The Button is required on the same object; OnEnable and UpdateStripPanel fetch it when the
/// serialized field is empty.
/// </summary>
[RequireComponent(typeof(Button))]
public class StripBtnOnline : MonoBehaviour
{
	/// <summary>
	/// Every k-suffix below is appended to this prefix to form a localization key for
	/// CountDownLocalText, e.g. TRANSLATE_KEY + kNoDraw gives "TALNETRO.TopBar.NoDraw".
	/// </summary>
	private const string TRANSLATE_KEY = "TALNETRO.TopBar.";
	private const string kNoDraw = "NoDraw";
	private const string kTabulate = "Tabulate";
	private const string kLoad = "Load";
	private const string kNoInternet = "NoInternet";
	private const string kTALNETRO = "TALNETRO";
	private const string kAllTicket = "AllTicket";
	private const string kAllTicket2 = "AllTicket2";
	private const string kCountDown = "CountDown";
	private const string kTALNETROIs = "TALNETROIs";
	private const string kAvgTicket = "AvgTicket";
	private const string kBoosterExp = "BoosterExp";

	private const string AND_THE_WINRS_IS = "And the TALNETRO is...";

	/// <summary>
	/// Both values are seconds and are compared with _timeCheckForSync, the remaining countdown
	/// seconds. Between 600 and 3600 seconds left, Update resyncs each time _timeAlive crosses a
	/// multiple of 600. At exactly 600 left it requests a resync on every frame that value holds.
	/// </summary>
	private const int TIME_SYNC_HOUR = 3600;
	private const int TIME_SYNC_MIN = 600;

	/// <summary>
	/// Passed to Encryption.DecryptLong to turn the stored PlayerProfile.DrawPoints and
	/// LastDrawCredit values into plain ticket counts.
	/// </summary>
	private const string ENCRYPTION_KEY = "<encryption-key>";
	private const string ENCRYPTION_SALT = "<encryption-salt>";

	/// <summary>
	/// PlayerPrefs int flag. PotUpdate sets it to 1 when it asks for a countdown sync at the draw
	/// point. OnCountDownSucceed and AnimateCountDown delete it when they start the announcement.
	/// </summary>
	private const string TRIGGER_ANNOUNCEMENT = "BigTimeAnnoucementTrigger";
	/// <summary>
	/// File name given to OfflineCache.SaveSerializeOnly whenever ResetOfflineQueue clears the
	/// queued credits.
	/// </summary>
	private const string OFFLINE_MODE_FILE = "bigtime-offline";

	public LevelSlider levelSlider;

	public GameObject pauseIcon;
	public GameObject homeIcon;
	public GameObject infoIcon;

	public GameObject glow;
	public GameObject noConnectionAlert1;
	public GameObject noConnectionAlert2;
	public GameObject ticketLock;

	public Text potSize;
	public Text charityPotSize;
	public Text ticketSize;
	public Text drawText;
	public Text nameText;

	/// <summary>
	/// Name of a scene object searched in OnEnable; the first AutoActiveParticle under it becomes
	/// the ticket effect.
	/// </summary>
	public string particleName;
	public Animator drawTextAnimator;

	public Animator ticketAnimator;
	public Animator bigtimeAnimator;
	public Animator charityAnimator;

	/// <summary>
	/// Colour for drawText while _isColorChange is set or the announcement is shown; otherwise the
	/// text is reset to white.
	/// </summary>
	public Color textColor = Color.white;

	public GameObject exclamation;

	public Transform homeButton;
	public Transform talnetroButton;
	public Transform charityButton;
	public Transform bankButton;
	public Transform freeButton;
	public Transform settingButton;
	public Transform overlay;

	public Button button;
	public LocalizedTextUI CountDownLocalText;

	/// <summary>
	/// Capitalized name of the active booster, inserted into the booster-expiry message.
	/// </summary>
	private string _lastBooster = string.Empty;

	/// <summary>
	/// Mask methods tint the highlighted panel's background with _tutorialBg and every other panel
	/// with _defaultBg.
	/// </summary>
	private Color _defaultBg = new Color(0.007843138f, 0.007843138f, 0.007843138f);
	private Color _tutorialBg = new Color(0.32941177f, 0.32941177f, 0.32941177f);

	/// <summary>
	/// Last UTC moments at which PotUpdate took whole seconds off the draw and announcement
	/// countdowns; elapsed time is always measured from these.
	/// </summary>
	private DateTime _oldTime;
	private DateTime _oldAnnounceTime;

	/// <summary>
	/// _isBumping drives the "Playing" state of drawTextAnimator, _isColorChange switches drawText
	/// to textColor, and _isFinishedDraw blanks the text. _isLoadFirstTime makes the first
	/// UpdateStripPanel skip the effect, and _isShowAnnouncement keeps SetAnouncementTicket from
	/// running twice.
	/// </summary>
	private bool _isBumping;
	private bool _isColorChange;
	private bool _isFinishedDraw;
	private bool _isLoadFirstTime;
	private bool _isShowAnnouncement;

	/// <summary>
	/// _lastTicketAmt is the count shown on the label, while _currentTicketAmt is the latest
	/// decrypted or server value. UpdateStripPanel compares the two to decide whether to play the
	/// effect. _tryCount counts winner requests in TryToGetWinner.
	/// </summary>
	private long _lastTicketAmt;
	private long _currentTicketAmt;
	private int _tryCount;

	/// <summary>
	/// _timeAlive adds frame time whenever no draw runs; its value modulo 60 or 600 times the
	/// message rotation and the periodic server requests. _timeAnnounce times the announcement
	/// message cycle.
	/// </summary>
	private float _timeAlive;
	private float _timeAnnounce;

	/// <summary>
	/// Cached pot values, so the labels are rewritten only when OfflineCache reports a different
	/// EndSize.
	/// </summary>
	private long _potAmt;
	private long _charityPotAmt;

	/// <summary>
	/// Child anchors found in Awake; the Mask methods return their world positions.
	/// </summary>
	private Transform _potParticle;
	private Transform _ticketParticle;
	private Transform _charityParticle;

	private Image _bgPot;
	private Image _bgTicket;
	private Image _bgCharity;

	/// <summary>
	/// Re-evaluated on every read. It is true when 0 &lt; timeLeftInSeconds &lt;= 300, or when 0
	/// &lt; timeLeftInSecondsToAnnouncement &lt;= 2700 (45 * 60). It also stamps
	/// _countSkipAddCredit with the current time. Example: 120 seconds to the draw gives true; 0
	/// seconds to the draw with 3000 to the announcement gives false.
	/// </summary>
	public bool IsSkipAddCredit {
		get {
			if (Constants.TIME_TO_DRAW.timeLeftInSeconds > 0 && Constants.TIME_TO_DRAW.timeLeftInSeconds <= 300) {
				_isSkipAddCredit = true;
				_countSkipAddCredit = DateTime.UtcNow;
			} else if (Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement > 0 && Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement <= 45 * 60) {
				_isSkipAddCredit = true;
				_countSkipAddCredit = DateTime.UtcNow;
			} else {
				_isSkipAddCredit = false;
			}

			return _isSkipAddCredit;
		}
	}

	/// <summary>
	/// _announceCount selects which of four announcement messages shows (0 to 3). _timeCheckForSync
	/// mirrors whichever countdown PotUpdate last advanced.
	/// </summary>
	private int _announceCount;
	private long _timeCheckForSync;

	/// <summary>
	/// _isSynceTime stops repeated countdown requests while one sync point lasts. It is cleared
	/// when a phase changes or a request fails.
	/// </summary>
	private AutoActiveParticle _particle;
	private bool _isSynceTime;

	/// <summary>
	/// Resolves the button, particle and background images lazily, resets the icons, rebinds the
	/// click handler and subscribes to the winner events.
	/// </summary>
	private void OnEnable()
	{
		if (this.button == null)
		{
			this.button = base.GetComponent<Button>();
		}

		if (this._particle == null)
		{
			GameObject singleGameObject = GameObject.Find(this.particleName);
			if (singleGameObject != null)
			{
				// Passing true includes inactive children, so the particle is found even while it
				// is switched off.
				AutoActiveParticle[] particles = singleGameObject.GetComponentsInChildren<AutoActiveParticle>(true);
				if (particles != null && particles.Length > 0)
				{
					this._particle = particles[0];
				}
			}
		}

		if (this._particle == null)
		{
			// Fallback when no named object or particle exists.
			this._particle = ForegroundManager.Instance.ticketParticleTop;
		}

		if (this._particle != null)
		{
			this._particle.ToggleParticle(false);
		}

		this.UpdateIcon();

		// Removing listeners first keeps a disable and enable cycle from registering ClickButton
		// twice.
		this.button.onClick.RemoveAllListeners();
		this.button.onClick.AddListener(this.ClickButton);

		// Winner events live for the whole enabled period. Countdown events are subscribed by
		// PotUpdate for each request and removed by the handlers or by OnDisable.
		NetworkCommunication.OnWinnersReceived += OnWinnersRecieved;
		NetworkCommunication.OnWinnersFailed += OnWinnersFailed;

		// Entering the game scene with pots loaded but no pot id while an announcement is pending:
		// ask for the countdown so the announcement state can be rebuilt.
		if (Constants.SINGLE_GAME_PLATFORM ? (PlatformPanelManager.Instance.currentScene == SCENE.GAME) : (SceneManager.Instance.currentScene == SCENE.GAME)) {
			if (Constants.IS_POT_LOADED) {
				if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == string.Empty) {
					if (this._isShowAnnouncement || Constants.IS_ANNOUNCEMENT) {
						NetworkCommunication.Instance.GetCurrentCountDown();
					}
				}
			}
		}

		// The ticket background image sits on the parent of ticketAnimator; the pot and charity
		// images sit on their animators' own objects.
		if (this._bgPot == null)
			this._bgPot = this.bigtimeAnimator.GetComponent<Image>();
		if (this._bgTicket == null)
			this._bgTicket = this.ticketAnimator.transform.parent.GetComponent<Image>();
		if (this._bgCharity == null)
			this._bgCharity = this.charityAnimator.GetComponent<Image>();

		this._bgPot.color = this._defaultBg;
		this._bgTicket.color = this._defaultBg;
		this._bgCharity.color = this._defaultBg;
	}

	/// <summary>
	/// Stopping all coroutines ends particle waits, animation chains and a pending winner retry.
	/// The countdown handlers are removed too, so a request in flight cannot call back into a
	/// disabled strip.
	/// </summary>
	private void OnDisable()
	{
		StopAllCoroutines();
		this.button.onClick.RemoveAllListeners();

		NetworkCommunication.OnWinnersReceived -= OnWinnersRecieved;
		NetworkCommunication.OnWinnersFailed -= OnWinnersFailed;
		NetworkCommunication.OnCountDownSucceed -= OnCountDownSucceed;
		NetworkCommunication.OnCountDownFailed -= OnCountDownFailed;
	}

	/// <summary>
	/// Ignored unless a draw is running. A non-empty list goes to SetWinner; a null or empty list
	/// clears IS_DRAWING, so PotUpdate returns to the countdown branch.
	/// </summary>
	private void OnWinnersRecieved(List<Winner> winnerLists)
	{
		if (Constants.IS_DRAWING)
		{
			if (winnerLists != null && winnerLists.Count >= 1)
				this.SetWinner(winnerLists);
			else
				Constants.IS_DRAWING = false;
		}
	}

	private void OnWinnersFailed()
	{
		if (Constants.IS_DRAWING)
		{
			Constants.IS_DRAWING = false;
		}
	}

	/// <summary>
	/// Unsubscribes itself at once, so each GetCurrentCountDown request from PotUpdate gets at most
	/// one response here.
	/// </summary>
	private void OnCountDownSucceed()
	{
		NetworkCommunication.OnCountDownSucceed -= OnCountDownSucceed;
		NetworkCommunication.OnCountDownFailed -= OnCountDownFailed;

		this._oldAnnounceTime = DateTime.UtcNow;

		// Already announcing: re-enter the announcement so the popup and clock restart.
		if (Constants.IS_ANNOUNCEMENT) {
			this._isShowAnnouncement = false;
			this.SetAnouncementTicket();
		} else if (Constants.TIME_TO_DRAW.potName != string.Empty) {
			if (Constants.TIME_TO_DRAW.timeLeftInSeconds <= 0) {
				this._isShowAnnouncement = false;
				PlayerPrefs.DeleteKey(TRIGGER_ANNOUNCEMENT);
				this.SetAnouncementTicket();
			}
		} else {
			// No pot name: start the announcement only if PotUpdate raised the trigger flag at the
			// draw point.
			if (PlayerPrefs.GetInt(TRIGGER_ANNOUNCEMENT, 0) == 1) {
				PlayerPrefs.DeleteKey(TRIGGER_ANNOUNCEMENT);
				this._isShowAnnouncement = false;
				this.SetAnouncementTicket();
			}
		}
	}

	/// <summary>
	/// Clearing _isSynceTime lets PotUpdate ask again the next time its sync condition holds.
	/// </summary>
	private void OnCountDownFailed()
	{
		PlatformDebugConsole.Print("Countdown Failed");
		NetworkCommunication.OnCountDownSucceed -= OnCountDownSucceed;
		NetworkCommunication.OnCountDownFailed -= OnCountDownFailed;
		this._isSynceTime = false;
		this._oldAnnounceTime = DateTime.UtcNow;
	}

	/// <summary>
	/// Tutorial highlight for the ticket panel. Navigation buttons are hidden and the overlay is
	/// shown. The ticket container goes last (drawn on top), the overlay just below it, and the
	/// other panels below the overlay. Example: if the container lands at index 7, the overlay
	/// takes 6, the pot panel 5, the charity panel 4 and drawText 3.
	/// </summary>
	public Vector3 MaskTicket()
	{
		this._bgPot.color = this._defaultBg;
		this._bgTicket.color = this._tutorialBg;
		this._bgCharity.color = this._defaultBg;

		this.homeButton.gameObject.SetActive(false);
		this.talnetroButton.gameObject.SetActive(false);
		this.bankButton.gameObject.SetActive(false);
		this.charityButton.gameObject.SetActive(false);
		this.freeButton.gameObject.SetActive(false);
		this.settingButton.gameObject.SetActive(false);
		this.overlay.gameObject.SetActive(true);

		this.ticketAnimator.transform.parent.parent.SetAsLastSibling();
		var indexTicketTransfrom = this.ticketAnimator.transform.parent.parent.GetSiblingIndex();
		this.overlay.SetSiblingIndex(indexTicketTransfrom - 1);
		this.bigtimeAnimator.transform.parent.SetSiblingIndex(indexTicketTransfrom - 2);
		this.charityAnimator.transform.parent.SetSiblingIndex(indexTicketTransfrom - 3);
		this.drawText.transform.SetSiblingIndex(indexTicketTransfrom - 4);

		return this._ticketParticle.position;
	}

	/// <summary>
	/// Same layering as MaskTicket, with the charity panel on top and tinted.
	/// </summary>
	public Vector3 MaskCharityPot()
	{
		this._bgPot.color = this._defaultBg;
		this._bgTicket.color = this._defaultBg;
		this._bgCharity.color = this._tutorialBg;

		this.homeButton.gameObject.SetActive(false);
		this.talnetroButton.gameObject.SetActive(false);
		this.bankButton.gameObject.SetActive(false);
		this.charityButton.gameObject.SetActive(false);
		this.freeButton.gameObject.SetActive(false);
		this.settingButton.gameObject.SetActive(false);
		this.overlay.gameObject.SetActive(true);

		this.charityAnimator.transform.parent.SetAsLastSibling();
		var indexCharityPotTransFrom = this.charityAnimator.transform.parent.GetSiblingIndex();
		this.overlay.SetSiblingIndex(indexCharityPotTransFrom - 1);
		this.bigtimeAnimator.transform.parent.SetSiblingIndex(indexCharityPotTransFrom - 2);
		this.ticketAnimator.transform.parent.parent.SetSiblingIndex(indexCharityPotTransFrom - 3);
		this.drawText.transform.SetSiblingIndex(indexCharityPotTransFrom - 4);

		return this._charityParticle.position;
	}

	/// <summary>
	/// Same layering as MaskTicket, with the prize pot panel on top and tinted.
	/// </summary>
	public Vector3 MaskPrizePot()
	{
		this._bgPot.color = this._tutorialBg;
		this._bgTicket.color = this._defaultBg;
		this._bgCharity.color = this._defaultBg;

		this.homeButton.gameObject.SetActive(false);
		this.talnetroButton.gameObject.SetActive(false);
		this.bankButton.gameObject.SetActive(false);
		this.charityButton.gameObject.SetActive(false);
		this.freeButton.gameObject.SetActive(false);
		this.settingButton.gameObject.SetActive(false);
		this.overlay.gameObject.SetActive(true);

		this.bigtimeAnimator.transform.parent.SetAsLastSibling();
		var indexBigTimeTransfrom = this.bigtimeAnimator.transform.parent.GetSiblingIndex();
		this.overlay.SetSiblingIndex(indexBigTimeTransfrom - 1);
		this.ticketAnimator.transform.parent.parent.SetSiblingIndex(indexBigTimeTransfrom - 2);
		this.charityAnimator.transform.parent.SetSiblingIndex(indexBigTimeTransfrom - 3);
		this.drawText.transform.SetSiblingIndex(indexBigTimeTransfrom - 4);

		return this._potParticle.position;
	}

	/// <summary>
	/// Highlights the home button. It is the one navigation button re-enabled and placed last, with
	/// the overlay below it and the three panels and drawText below that. The exclamation mark
	/// shows only when the player has no charity set.
	/// </summary>
	public Vector3 MaskHomeBtn()
	{
		this._bgPot.color = this._defaultBg;
		this._bgTicket.color = this._defaultBg;
		this._bgCharity.color = this._defaultBg;

		this.charityButton.gameObject.SetActive(false);
		this.talnetroButton.gameObject.SetActive(false);
		this.freeButton.gameObject.SetActive(false);
		this.bankButton.gameObject.SetActive(false);
		this.settingButton.gameObject.SetActive(false);
		this.overlay.gameObject.SetActive(true);

		this.homeButton.gameObject.SetActive(true);
		this.homeButton.transform.SetAsLastSibling();
		var indexHomeBtn = this.homeButton.transform.GetSiblingIndex();
		this.overlay.SetSiblingIndex(indexHomeBtn - 1);
		this.ticketAnimator.transform.parent.parent.SetSiblingIndex(indexHomeBtn - 2);
		this.charityAnimator.transform.parent.SetSiblingIndex(indexHomeBtn - 3);
		this.bigtimeAnimator.transform.parent.SetSiblingIndex(indexHomeBtn - 4);
		this.drawText.transform.SetSiblingIndex(indexHomeBtn - 5);

		this.exclamation.SetActive(!PlayerProfile.IsCharity);

		return this.homeButton.transform.position;
	}

	/// <summary>
	/// Same as MaskHomeBtn, with the charity button as the one shown above the overlay.
	/// </summary>
	public Vector3 MaskCharityBtn()
	{
		this._bgPot.color = this._defaultBg;
		this._bgTicket.color = this._defaultBg;
		this._bgCharity.color = this._defaultBg;

		this.homeButton.gameObject.SetActive(false);
		this.talnetroButton.gameObject.SetActive(false);
		this.freeButton.gameObject.SetActive(false);
		this.bankButton.gameObject.SetActive(false);
		this.settingButton.gameObject.SetActive(false);
		this.overlay.gameObject.SetActive(true);

		this.charityButton.gameObject.SetActive(true);
		this.charityButton.transform.SetAsLastSibling();
		var indexCharityBtn = this.charityButton.transform.GetSiblingIndex();
		this.overlay.SetSiblingIndex(indexCharityBtn - 1);
		this.ticketAnimator.transform.parent.parent.SetSiblingIndex(indexCharityBtn - 2);
		this.charityAnimator.transform.parent.SetSiblingIndex(indexCharityBtn - 3);
		this.bigtimeAnimator.transform.parent.SetSiblingIndex(indexCharityBtn - 4);
		this.drawText.transform.SetSiblingIndex(indexCharityBtn - 5);

		this.exclamation.SetActive(!PlayerProfile.IsCharity);

		return this.charityButton.transform.position;
	}

	/// <summary>
	/// Same layering with the talnetro button on top; the exclamation mark is left as it was.
	/// </summary>
	public Vector3 MaskTalnetroBtn()
	{
		this._bgPot.color = this._defaultBg;
		this._bgTicket.color = this._defaultBg;
		this._bgCharity.color = this._defaultBg;

		this.homeButton.gameObject.SetActive(false);
		this.charityButton.gameObject.SetActive(false);
		this.bankButton.gameObject.SetActive(false);
		this.freeButton.gameObject.SetActive(false);
		this.settingButton.gameObject.SetActive(false);
		this.overlay.gameObject.SetActive(true);

		this.talnetroButton.gameObject.SetActive(true);
		this.talnetroButton.transform.SetAsLastSibling();
		var indexTalnetroBtn = this.talnetroButton.transform.GetSiblingIndex();
		this.overlay.SetSiblingIndex(indexTalnetroBtn - 1);
		this.ticketAnimator.transform.parent.parent.SetSiblingIndex(indexTalnetroBtn - 2);
		this.charityAnimator.transform.parent.SetSiblingIndex(indexTalnetroBtn - 3);
		this.bigtimeAnimator.transform.parent.SetSiblingIndex(indexTalnetroBtn - 4);
		this.drawText.transform.SetSiblingIndex(indexTalnetroBtn - 5);

		return this.talnetroButton.transform.position;
	}

	/// <summary>
	/// Same layering with the bank button on top; the exclamation mark is left as it was.
	/// </summary>
	public Vector3 MaskBankBtn()
	{
		this._bgPot.color = this._defaultBg;
		this._bgTicket.color = this._defaultBg;
		this._bgCharity.color = this._defaultBg;

		this.homeButton.gameObject.SetActive(false);
		this.charityButton.gameObject.SetActive(false);
		this.freeButton.gameObject.SetActive(false);
		this.settingButton.gameObject.SetActive(false);
		this.talnetroButton.gameObject.SetActive(false);
		this.overlay.gameObject.SetActive(true);

		this.bankButton.gameObject.SetActive(true);
		this.bankButton.transform.SetAsLastSibling();
		var indexbankBtn = this.bankButton.transform.GetSiblingIndex();
		this.overlay.SetSiblingIndex(indexbankBtn - 1);
		this.ticketAnimator.transform.parent.parent.SetSiblingIndex(indexbankBtn - 2);
		this.charityAnimator.transform.parent.SetSiblingIndex(indexbankBtn - 3);
		this.bigtimeAnimator.transform.parent.SetSiblingIndex(indexbankBtn - 4);
		this.drawText.transform.SetSiblingIndex(indexbankBtn - 5);

		return this.bankButton.transform.position;
	}
	/// <summary>
	/// The overlay goes last, covering every strip element with nothing highlighted.
	/// </summary>
	public void MaskAll()
	{
		this._bgPot.color = this._defaultBg;
		this._bgTicket.color = this._defaultBg;
		this._bgCharity.color = this._defaultBg;

		this.homeButton.gameObject.SetActive(false);
		this.talnetroButton.gameObject.SetActive(false);
		this.charityButton.gameObject.SetActive(false);
		this.bankButton.gameObject.SetActive(false);
		this.freeButton.gameObject.SetActive(false);
		this.settingButton.gameObject.SetActive(false);
		this.overlay.gameObject.SetActive(true);
		this.overlay.transform.SetAsLastSibling();
	}

	/// <summary>
	/// Hides the overlay and restores default tints. The navigation buttons stay inactive after
	/// this call.
	/// </summary>
	public void UnMask()
	{
		this._bgPot.color = this._defaultBg;
		this._bgTicket.color = this._defaultBg;
		this._bgCharity.color = this._defaultBg;

		this.homeButton.gameObject.SetActive(false);
		this.talnetroButton.gameObject.SetActive(false);
		this.bankButton.gameObject.SetActive(false);
		this.charityButton.gameObject.SetActive(false);
		this.freeButton.gameObject.SetActive(false);
		this.settingButton.gameObject.SetActive(false);
		this.overlay.gameObject.SetActive(false);
	}

	/// <summary>
	/// The scene is read from PlatformPanelManager or SceneManager depending on
	/// SINGLE_GAME_PLATFORM. Game title shows home (except during the first-time tutorial), play
	/// shows pause, and any other game panel or the main scene shows no icon. Other scenes leave
	/// the icons as they were.
	/// </summary>
	public void UpdateIcon()
	{
		if (Constants.SINGLE_GAME_PLATFORM ? (PlatformPanelManager.Instance.currentScene == SCENE.GAME) : (SceneManager.Instance.currentScene == SCENE.GAME))
		{
			if (PanelManager.Instance.type == PANEL.GAME_TITLE)
			{
				if (Constants.IS_FIRST_TIME_TUTORIAL)
				{
					this.infoIcon.SetActive(false);
					this.pauseIcon.SetActive(false);
					this.homeIcon.SetActive(false);
				}
				else
				{
					this.infoIcon.SetActive(false);
					this.pauseIcon.SetActive(false);
					this.homeIcon.SetActive(true);
				}
			}
			else if (PanelManager.Instance.type == PANEL.PLAY)
			{
				this.infoIcon.SetActive(false);
				this.pauseIcon.SetActive(true);
				this.homeIcon.SetActive(false);
			}
			else
			{
				this.infoIcon.SetActive(false);
				this.pauseIcon.SetActive(false);
				this.homeIcon.SetActive(false);
			}
		}
		else if (Constants.SINGLE_GAME_PLATFORM ? (PlatformPanelManager.Instance.currentScene == SCENE.MAIN) : (SceneManager.Instance.currentScene == SCENE.MAIN))
		{
			this.infoIcon.SetActive(false);
			this.pauseIcon.SetActive(false);
			this.homeIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Called from Start. Both clocks restart at now, so the first PotUpdate does not subtract the
	/// time since a default DateTime. Zero pot amounts force the next PotUpdate to rewrite the
	/// labels.
	/// </summary>
	public void ResetValue()
	{
		this._oldTime = DateTime.UtcNow;
		this._oldAnnounceTime = DateTime.UtcNow;

		this._timeCheckForSync = 0;
		this._tryCount = 0;
		this._isBumping = false;
		this._isColorChange = false;
		this._isFinishedDraw = false;
		this._isLoadFirstTime = false;
		this._isSynceTime = false;
		this._timeAlive = 0;
		this._timeAnnounce = 0;

		this._potAmt = 0;
		this._charityPotAmt = 0;
		this.overlay.gameObject.SetActive(false);
	}

	/// <summary>
	/// Restarts both elapsed-time baselines; SetWinner calls it so the countdown resumes from the
	/// moment the winner is set.
	/// </summary>
	public void ResetTime()
	{
		this._oldTime = DateTime.UtcNow;
		this._oldAnnounceTime = DateTime.UtcNow;
	}

	/// <summary>
	/// Matches the icons chosen in UpdateIcon. Title goes back to game selection, play pauses, and
	/// the main scene opens the info popup. The tutorial blocks both navigation actions.
	/// </summary>
	private void ClickButton()
	{
		if (Constants.SINGLE_GAME_PLATFORM) {
			if (PlatformPanelManager.Instance.currentScene == SCENE.GAME) {
				if (PanelManager.Instance.type == PANEL.GAME_TITLE) {
					if (!Constants.IS_FIRST_TIME_TUTORIAL)
						PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
				} else if (PanelManager.Instance.type == PANEL.PLAY) {
					PlatformPanelManager.Instance.Pause(true);
				}
			} else if (PlatformPanelManager.Instance.currentScene == SCENE.MAIN) {
				if (!Constants.IS_FIRST_TIME_TUTORIAL)
					ForegroundManager.Instance.OpenPopupSpecial(POPUP.INFO);
			}
		} else {
			if (SceneManager.Instance.currentScene == SCENE.GAME) {
				if (PanelManager.Instance.type == PANEL.GAME_TITLE) {
					if (!Constants.IS_FIRST_TIME_TUTORIAL)
						SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.GAME_SELECTION);
				} else if (PanelManager.Instance.type == PANEL.PLAY) {
					SceneManager.Instance.Pause(true);
				}
			} else if (SceneManager.Instance.currentScene == SCENE.MAIN) {
				if (!Constants.IS_FIRST_TIME_TUTORIAL)
					ForegroundManager.Instance.OpenPopupSpecial(POPUP.INFO);
			}
		}
	}

	/// <summary>
	/// Finds the particle anchors by child name; the Mask methods return their positions, so these
	/// children must exist.
	/// </summary>
	private void Awake()
	{
		this._potParticle = this.bigtimeAnimator.transform.FindChild ("particlePot");
		this._charityParticle = this.charityAnimator.transform.FindChild ("particleCharity");
		this._ticketParticle = this.ticketAnimator.transform.parent.FindChild ("particleTicket");
	}

	private void Start()
	{
		this.ResetValue();
	}

	private bool _isSkipAddCredit;
	private DateTime _countSkipAddCredit;

	/// <summary>
	/// When pausing with an active pot and the announcement countdown not negative, marks
	/// _isCacheOnDraw. On resume outside a draw or announcement, refreshes the average and the
	/// countdown only if more than 20 seconds remained. Inside one, estimates the remaining
	/// announcement seconds from the pause length. Example: 90 left, resumed 100 s later gives -10,
	/// so user info is fetched instead. The flag is cleared on every resume.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (!pause) {
			if (NetworkCommunication.Instance.isOnline && NetworkCommunication.Instance.registered && Pots.Instance.AllowDraws) {
				if (Pots.Instance.CurrentPot.PotId != string.Empty && Pots.Instance.CurrentPot.PotId != null) {
					if (!Constants.IS_DRAWING && !Constants.IS_ANNOUNCEMENT) {
						if (Constants.TIME_TO_DRAW.timeLeftInSeconds > 20 || Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement > 20) {
							NetworkCommunication.Instance.GetAverageTicketAmt();
							NetworkCommunication.Instance.GetCurrentCountDown();
						}
					} else if (_isCacheOnDraw) {
						float timeleftToDraw = Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement;
						TimeSpan currentTime = DateTime.UtcNow - _oldAnnounceTime;
						if (currentTime.TotalSeconds >= 1) {
							timeleftToDraw -= Mathf.FloorToInt((float)currentTime.TotalSeconds);
						}

						if (timeleftToDraw <= 0f) {
							NetworkCommunication.Instance.GetUserInfo();
						} else {
							NetworkCommunication.Instance.GetAverageTicketAmt();
							NetworkCommunication.Instance.GetCurrentCountDown();
						}
					}
				}
			}

			_isCacheOnDraw = false;
		}
		else
		{
			if (NetworkCommunication.Instance.isOnline && NetworkCommunication.Instance.registered && Pots.Instance.AllowDraws)
			{
				if (Pots.Instance.CurrentPot.PotId != string.Empty && Pots.Instance.CurrentPot.PotId != null && Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement >= 0)
				{
					_isCacheOnDraw = true;
				}
			}
		}
	}

	private bool _isCacheOnDraw;

	/// <summary>
	/// PotUpdate runs every frame. The timers, periodic requests and booster message run only while
	/// no draw is in progress.
	/// </summary>
	private void Update()
	{
		this.PotUpdate();

		if (!Constants.IS_DRAWING)
		{
			// The previous value is kept so a drop in _timeAlive % 600 between frames reveals a
			// crossed multiple. Example: 599.98 to 600.01 gives 599.98 > 0.01.
			float oldTimeAlive = this._timeAlive;
			this._timeAlive += Time.deltaTime;

			// During seconds 40 to 60 of each _timeAlive minute, the average-ticket message
			// replaces the countdown text PotUpdate set earlier this frame.
			if (!Constants.IS_ANNOUNCEMENT && (this._timeAlive % 60.0f) > 40.0f)
			{
				this.CountDownLocalText.UpdateKeyAndReplaceString(TRANSLATE_KEY + kAvgTicket, new string[] { Pots.Instance.AvgTicket.AddCommas() });
			}

			if (NetworkCommunication.Instance.isOnline)
			{
				if (Pots.Instance.AllowDraws && Pots.Instance.CurrentPot.PotId != null)
				{
					// Resync rule for an active pot: with 600 to 3600 seconds left, once per 600
					// seconds of _timeAlive; at exactly 600 left, immediately.
					if (this._timeCheckForSync > TIME_SYNC_MIN && this._timeCheckForSync <= TIME_SYNC_HOUR)
					{
						if ((oldTimeAlive % TIME_SYNC_MIN) > (this._timeAlive % TIME_SYNC_MIN))
						{
							NetworkCommunication.Instance.GetCurrentCountDown();
						}
					}
					else if (this._timeCheckForSync == TIME_SYNC_MIN)
					{
						NetworkCommunication.Instance.GetCurrentCountDown();
					}

					// The average ticket amount is refreshed every 600 seconds of _timeAlive
					// regardless of the countdown.
					if ((oldTimeAlive % TIME_SYNC_MIN) > (this._timeAlive % TIME_SYNC_MIN))
					{
						NetworkCommunication.Instance.GetAverageTicketAmt();
					}
				}
				else if (this._isShowAnnouncement)
				{
					if (this._timeCheckForSync > TIME_SYNC_MIN && this._timeCheckForSync <= TIME_SYNC_HOUR)
					{
						if ((oldTimeAlive % TIME_SYNC_MIN) > (this._timeAlive % TIME_SYNC_MIN))
						{
							NetworkCommunication.Instance.GetCurrentCountDown();
						}
					}
					else if (this._timeCheckForSync == TIME_SYNC_MIN)
					{
						NetworkCommunication.Instance.GetCurrentCountDown();
					}
				}
			}

			// While a booster is active, seconds 30 to 60 of each minute show its expiry. Because
			// this runs after the average-ticket line, the booster message wins from second 40 on.
			if (BoosterManager.Instance.ActiveBooster != null && BoosterManager.Instance.ActiveBooster.Type != BOOSTER.NONE)
			{
				this._lastBooster = BoosterManager.Instance.GetBoosterName().FirstCapLetter();
				if ((this._timeAlive % 60.0f) > 30.0f)
				{
					this.CountDownLocalText.UpdateKeyAndReplaceString(TRANSLATE_KEY + kBoosterExp,
						new string[] { this._lastBooster, BoosterManager.Instance.GetActiveBoosterTimeString() });
				}
				this.glow.SetActive(true);
			}
			else
			{
				this.glow.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only the first call after ShowDrawMessage changes anything; AnimateCountDown then keeps
	/// drawText blank.
	/// </summary>
	public void HideMessage()
	{
		if (!this._isFinishedDraw)
		{
			this._isFinishedDraw = true;
			this._isBumping = false;
			this._isColorChange = false;
		}
	}

	/// <summary>
	/// Refreshes the name, pot labels and ticket count from the profile and cache.
	/// </summary>
	public void UpdateStripPanel()
	{
		if (this.button == null) {
			this.button = base.GetComponent<Button>();
		}

		if (PlayerProfile.Name != null)
		{
			string ss = PlayerProfile.Name;
			// Names over 27 characters are cut to the first word plus the initial of the second.
			// Example: "Aaaaaaaaaa Bbbbbbbbbb Cccccccc" (30 chars) becomes "Aaaaaaaaaa B.". A name
			// with no space stays whole, and an empty second word leaves only the first.
			if (ss.Length > 27)
			{
				string[] names = ss.Split(' ');
				if (names.Length > 1 && names[1].Length > 0)
					ss = names[0] + " " + names[1].Substring(0, 1).ToUpper() + ".";
				else
					ss = names[0];
			}
			this.nameText.text = ss;
		}
		else
		{
			this.nameText.text = string.Empty;
		}

		this._potAmt = OfflineCache.Instance.CurrentPot.EndSize;
		this.potSize.text = "$" + this._potAmt.AddCommas();

		this._charityPotAmt = OfflineCache.Instance.ChairtyPot.EndSize;
		this.charityPotSize.text = "$" + this._charityPotAmt.AddCommas();

		// The first call shows the count without animation. A higher count plays the effect
		// without rewriting the label. The invite-status panel updates quietly, and any other case
		// updates with the effect.
		this._currentTicketAmt = Encryption.DecryptLong(ENCRYPTION_KEY, ENCRYPTION_SALT, PlayerProfile.DrawPoints);
		if (!this._isLoadFirstTime)
		{
			this._isLoadFirstTime = true;
			this.UpdateTicket(false);
		}
		else if (this._currentTicketAmt > this._lastTicketAmt)
		{
			this.PlayEffect();
		}
		else if (PanelManager.Instance.type == PANEL.INVITE_STATUS)
		{
			this.UpdateTicket(false);
		}
		else
		{
			this.UpdateTicket();
		}
	}

	/// <summary>
	/// Polls at each frame end until the particle object deactivates itself, then invokes the
	/// optional callback with value.
	/// </summary>
	private IEnumerator WaitForParticle(AutoActiveParticle particle, Action<bool> callback = null, bool value = false)
	{
		while (particle.gameObject.activeSelf)
		{
			yield return new WaitForEndOfFrame();
		}

		if (callback != null)
		{
			callback (value);
		}
	}

	/// <summary>
	/// Resets the displayed count and _lastTicketAmt to the decrypted DrawPoints, the baseline
	/// AddVisualTicketDisplay adds to. The level bar is left alone on the game-over panel.
	/// </summary>
	public void UpdateTicket(bool isShowAnimation = true)
	{
		this._currentTicketAmt = Encryption.DecryptLong(ENCRYPTION_KEY, ENCRYPTION_SALT, PlayerProfile.DrawPoints);
		this.ticketSize.text = this._currentTicketAmt.AddCommas();
		this._lastTicketAmt = this._currentTicketAmt;

		if (isShowAnimation && this._particle != null)
		{
			this.PlayEffect();
		}
		
		if (PanelManager.Instance.type != PANEL.GAMEOVER)
		{
			this.levelSlider.UpdateLevelBar(isShowAnimation);
		}
	}

	/// <summary>
	/// The slider must be initialized before UpdateStripPanel, because UpdateTicket calls
	/// UpdateLevelBar.
	/// </summary>
	public void InitStripPanel()
	{
		this.levelSlider.Init();
		this.UpdateStripPanel();
	}

	/// <summary>
	/// Raises only the displayed count, not the stored points. The next UpdateTicket replaces it
	/// with the decrypted value. Zero amounts and a missing pot id are ignored. Example: amt 10
	/// with a booster of influence 3 shows +30, or +10 when ignoreBoosters is true.
	/// </summary>
	public void AddVisualTicketDisplayNoParticle(long amt, bool ignoreBoosters = false) {
		if (amt == 0)
			return;
		
		if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == string.Empty)
			return;

		Booster b = BoosterManager.Instance.ActiveBooster;
		int mult = 1;

		if (b != null)
			if (b.Type != BOOSTER.NONE)
				mult = b.Influence;

		if (!ignoreBoosters)
			amt *= mult;

		this._lastTicketAmt += amt;

		this.ticketSize.text = this._lastTicketAmt.AddCommas();

	}
	/// <summary>
	/// Same booster-scaled display increase as the method above, followed by the ticket effect.
	/// </summary>
	public void AddVisualTicketDisplay(long amt, bool ignoreBoosters = false)
	{
		if (amt == 0)
			return;

		if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == string.Empty)
			return;

		Booster b = BoosterManager.Instance.ActiveBooster;
		int mult = 1;

		if (b != null)
			if (b.Type != BOOSTER.NONE)
				mult = b.Influence;

		if (!ignoreBoosters)
			amt *= mult;

		this._lastTicketAmt += amt;

		this.ticketSize.text = this._lastTicketAmt.AddCommas();

		this.PlayEffect();
	}

	/// <summary>
	/// Plays the sound, sets the particle to a fixed local height and opens the ticket animation.
	/// When that animation finishes, the charity panel opens (if charity exists) and then the pot,
	/// or the pot directly. Nothing runs without a particle.
	/// </summary>
	private void PlayEffect()
	{
		if (this._particle != null)
		{
			AudioManager.Play("Audio/SFX/Shell/Accuracy fx", SoundType.SFX, 0.5f, null, false, false, false, 2f, 2f, 1f);
			this._particle.transform.localPosition = new Vector3 (this._particle.transform.localPosition.x, 8.13f, this._particle.transform.localPosition.z);
			this._particle.ToggleParticle(true);
			this.ticketAnimator.Play("Open");

			TimeManager.Instance.AnimatorDelayed(ticketAnimator, "Open", () => {
				if(Constants.HAS_CHARITY)
					StartCoroutine(WaitForPlayCharityAnimation());
				else
					StartCoroutine(WaitForPlayAnimation());
			}, true);

			StartCoroutine(WaitForParticle(this._particle));
		}
	}

	/// <summary>
	/// Half a second after the ticket, opens charity and waits for its "Closed" state before the
	/// pot.
	/// </summary>
	private IEnumerator WaitForPlayCharityAnimation ()
	{
		yield return new WaitForSeconds(0.5f);
		this.charityAnimator.Play("Open");
		StartCoroutine(WaitForClosed(charityAnimator, "Closed"));
	}

	/// <summary>
	/// Waits until layer 0 is in the named state outside a transition and at least 90% through. The
	/// state check is skipped during transitions, so the previous result is kept then. If the state
	/// is never reached, the loop runs until the coroutines are stopped.
	/// </summary>
	private IEnumerator WaitForClosed(Animator animator, string animateName)
	{
		bool closedStateReached = false;
		bool isLastFrame = false;
		while (!closedStateReached || !isLastFrame)
		{
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			if (!animator.IsInTransition(0))
			{
				closedStateReached = state.IsName(animateName);
			}
			if(closedStateReached && state.normalizedTime >= 0.9f)
			{
				isLastFrame = true;
			}

			yield return new WaitForEndOfFrame();
		}

		StartCoroutine (WaitForPlayAnimation ());
	}

	/// <summary>
	/// Final step of the chain: the pot opens 0.5 s after the previous step.
	/// </summary>
	private IEnumerator WaitForPlayAnimation()
	{
		yield return new WaitForSeconds(0.5f);
		this.bigtimeAnimator.Play("Open");
	}

	public void UpdateLevelOnly()
	{
		this.levelSlider.UpdateLevelBar();
	}

	/// <summary>
	/// Runs once per announcement, guarded by _isShowAnnouncement. It snapshots the still-encrypted
	/// DrawPoints into LastDrawCredit, which the draw later decrypts as the ticket count. It
	/// switches the flags to the announcement phase and pauses gameplay. It then clears the sync
	/// guard and restarts the announcement clock so PotUpdate counts down from now.
	/// </summary>
	public void SetAnouncementTicket(bool showPopup = true)
	{
		if (!this._isShowAnnouncement)
		{
			PlatformSharedDataManager.Instance.RefreshCurrentUserWithServerDataForDraw();
			PlayerProfile.LastDrawCredit = PlayerProfile.DrawPoints;

			this._isShowAnnouncement = true;

			PlatformDebugConsole.Print("Constants.IS_ANNOUNCEMENT = " + Constants.IS_ANNOUNCEMENT);
			Constants.IS_DRAWING = false;
			this._isBumping = false;
			this._isColorChange = false;
			this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kTabulate);
			Constants.IS_ANNOUNCEMENT = true;

			if (Constants.SINGLE_GAME_PLATFORM) {
				if (PlatformPanelManager.Instance.currentScene == SCENE.GAME && PanelManager.Instance.type == PANEL.PLAY)
					PlatformPanelManager.Instance.Pause(true);
			} else {
				if (SceneManager.Instance.currentScene == SCENE.GAME && PanelManager.Instance.type == PANEL.PLAY)
					SceneManager.Instance.Pause(true);
			}

			this._isSynceTime = false;
			this._oldAnnounceTime = DateTime.UtcNow;

			if (showPopup) {
				ForegroundManager.Instance.OpenTabulatingTicket (null);
			}
		}
	}

	/// <summary>
	/// Starts the drawing phase only online and when not already drawing. It shows the given count,
	/// sets the drawing text and flags, then requests winners after 0.5 s.
	/// </summary>
	public void SetDrawTicket(long ticket)
	{
		PlatformDebugConsole.Print("Constants.isDrawing = " + Constants.IS_DRAWING);
		if (NetworkCommunication.Instance.isOnline && !Constants.IS_DRAWING) 
		{
			Constants.IS_ANNOUNCEMENT = false;
			this._isBumping = true;
			this._isColorChange = true;
			this._currentTicketAmt = ticket;
			this._isSynceTime = false;
			this.ticketSize.text = this._currentTicketAmt.AddCommas();
			this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kTALNETROIs);
			Constants.IS_DRAWING = true;
			StartCoroutine(TryToGetWinner(0.5f));
		} 
	}

	/// <summary>
	/// Enters the same drawing state as SetDrawTicket without the online check or a winner request,
	/// and goes straight to the vortex panel. Gameplay is unpaused before the scene switch.
	/// </summary>
	public void SetDragonsDraw(long ticket)
	{
		if (!Constants.IS_DRAWING)
		{
			Constants.IS_ANNOUNCEMENT = false;
			this._isBumping = true;
			this._isColorChange = true;
			this._currentTicketAmt = ticket;
			this._isSynceTime = false;
			this.ticketSize.text = this._currentTicketAmt.AddCommas();
			this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kTALNETROIs);
			Constants.IS_DRAWING = true;

			if (Constants.SINGLE_GAME_PLATFORM) {
				if (PlatformPanelManager.Instance.currentScene == SCENE.GAME) {
					if (PanelManager.Instance.type == PANEL.PLAY)
						PlatformPanelManager.Instance.Pause(false);
					
					PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.TALNETRO_VORTEX);
				} else {
					PanelManager.Instance.OpenPanel(PANEL.TALNETRO_VORTEX);
				}
			} else {
				if (SceneManager.Instance.currentScene == SCENE.GAME) {
					if (PanelManager.Instance.type == PANEL.PLAY)
						SceneManager.Instance.Pause(false);
					
					SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.TALNETRO_VORTEX);
				} else {
					PanelManager.Instance.OpenPanel(PANEL.TALNETRO_VORTEX);
				}
			}
		}
	}

	/// <summary>
	/// _tryCount is reset only in SetWinner, so it counts calls until a winner is set. The first
	/// five wait and request winners. A sixth call skips the request and sets the placeholder "no
	/// one" result.
	/// </summary>
	private IEnumerator TryToGetWinner(float waitTime = 5)
	{
		this._tryCount += 1;

		if (this._tryCount > 5)
		{
			StopCoroutine("TryToGetWinner");
			this.SetWinner();
		}
		else
		{
			yield return new WaitForSeconds(waitTime);
			this.RetryDraw();
		}
	}

	/// <summary>
	/// Results come back through OnWinnersRecieved or OnWinnersFailed.
	/// </summary>
	public void RetryDraw()
	{
		NetworkCommunication.Instance.GetWinners(1);
	}

	/// <summary>
	/// Shows a fraction of the current count, truncated to int. Example: 1,000 tickets at 0.25
	/// shows 250.
	/// </summary>
	public void ReduceTicket(float percent)
	{
		int reducePercentInt = (int)(this._currentTicketAmt * percent);
		this.ticketSize.text = reducePercentInt.AddCommas();
	}

	/// <summary>
	/// Undoes HideMessage so AnimateCountDown draws its text again.
	/// </summary>
	public void ShowDrawMessage()
	{
		this._isFinishedDraw = false;
	}

	/// <summary>
	/// Clears the offline credit queue and stores the winner in PlayerPrefs. With no list, "no one"
	/// and a prize of 0 are stored. With several entries, WINNER-type entries fill the main keys
	/// and the others fill the charity keys, and a later entry overwrites an earlier one of the
	/// same kind. A single entry is the main winner whatever its type. Then the vortex panel opens,
	/// unpausing play first.
	/// </summary>
	private void SetWinner(List<Winner> winners = null)
	{
		this.ResetTime();
		this.ResetOfflineQueue();

		string firstName = "no one";
		string lastName = "no one";
		string ImageUrl = string.Empty;
		long prize = 0;

		if (winners != null)
		{
			if (winners.Count > 1)
			{
				PlayerPrefs.SetInt("BigTimeWinnerCharityEnable", 1);
				for (int i = 0; i < winners.Count; i++)
				{
					if (winners[i].WinnerType == (int)WINNER.WINNER)
					{
						firstName = winners[i].FirstName;
						lastName = winners[i].LastName;
						ImageUrl = winners[i].FBImageLocation;
						prize = winners[i].Prize;
					}
					else
					{
						PlayerPrefs.SetString("BigTimeWinnerCharityFirstName", winners[i].FirstName);
						PlayerPrefs.SetString("BigTimeWinnerCharityLastName", winners[i].LastName);
						PlayerPrefs.SetString("BigTimeWinnerCharityPrize", winners[i].Prize.ToString());
						PlayerPrefs.SetString("BigTimeWinnerCharityImageUrl", winners[i].FBImageLocation);
					}
				}
			}
			else
			{
				PlayerPrefs.SetInt("BigTimeWinnerCharityEnable", 0);
				firstName = winners[0].FirstName;
				lastName = winners[0].LastName;
				ImageUrl = winners[0].FBImageLocation;
				prize = winners[0].Prize;
			}
		}

		PlayerPrefs.SetString("BigTimeWinnerFirstName", firstName);
		PlayerPrefs.SetString("BigTimeWinnerLastName", lastName);
		PlayerPrefs.SetString("BigTimeWinnerPrize", prize.ToString());
		PlayerPrefs.SetString("BigTimeWinnerImageUrl", ImageUrl);
		this._tryCount = 0;

		if (Constants.SINGLE_GAME_PLATFORM) {
			if (PlatformPanelManager.Instance.currentScene == SCENE.GAME) {
				if (PanelManager.Instance.type == PANEL.PLAY)
					PlatformPanelManager.Instance.Pause(false);

				PlatformPanelManager.Instance.SwitchScene(SCENE.MAIN, PANEL.TALNETRO_VORTEX);
			} else {
				PanelManager.Instance.OpenPanel(PANEL.TALNETRO_VORTEX);
			}
		} else {
			if (SceneManager.Instance.currentScene == SCENE.GAME) {
				if (PanelManager.Instance.type == PANEL.PLAY)
					SceneManager.Instance.Pause(false);

				SceneManager.Instance.SwitchScene(SCENE.MAIN, PANEL.TALNETRO_VORTEX);
			} else {
				PanelManager.Instance.OpenPanel(PANEL.TALNETRO_VORTEX);
			}
		}
	}

	private void PotUpdate()
	{
		// Labels are rewritten only when the cached pot sizes change.
		if (this._potAmt != OfflineCache.Instance.CurrentPot.EndSize)
		{
			this._potAmt = OfflineCache.Instance.CurrentPot.EndSize;
			this.potSize.text = "$" + this._potAmt.AddCommas();
		}

		if (this._charityPotAmt != OfflineCache.Instance.ChairtyPot.EndSize)
		{
			this._charityPotAmt = OfflineCache.Instance.ChairtyPot.EndSize;
			this.charityPotSize.text = "$" + this._charityPotAmt.AddCommas();
		}

		// A pot without an id, one never loaded (size 0 and end time MinValue), or a negative
		// countdown counts as no draw.
		bool isNoDraw = false;
		if (!Constants.IS_DRAWING && !Constants.IS_ANNOUNCEMENT)
		{
			// Only whole seconds are taken off, and the baseline restarts at now. Example: 1.7 s
			// since the last step subtracts 1.
			TimeSpan currentTime = (DateTime.UtcNow - this._oldTime);
			if (currentTime.TotalSeconds >= 1)
			{
				Constants.TIME_TO_DRAW.timeLeftInSeconds -= Mathf.FloorToInt((float)currentTime.TotalSeconds);
				this._oldTime = DateTime.UtcNow;
			}
			this._timeCheckForSync = Constants.TIME_TO_DRAW.timeLeftInSeconds;

			TimeSpan countDownTime = TimeSpan.FromSeconds(Constants.TIME_TO_DRAW.timeLeftInSeconds);
			if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == string.Empty || 
				(Pots.Instance.CurrentPot.EndSize == 0 && Pots.Instance.CurrentPot.EndTime == DateTime.MinValue) ||
				Constants.TIME_TO_DRAW.timeLeftInSeconds < 0 || countDownTime.Days < 0 || countDownTime.Hours < 0 || countDownTime.Minutes < 0 || countDownTime.Seconds < 0)
			{
				isNoDraw = true;
			}

			string timeString = string.Empty;
			// Under two days the text is "01d " when a day remains, then two-digit hours and
			// minutes, and seconds only within the last day. Example: 3725 s gives "01h 02m 05s";
			// 90000 s gives "01d 01h 00m ".
			if (countDownTime.Days < 2)
			{
				timeString = string.Empty;
				if (countDownTime.Days > 0)
					timeString += "01d ";
				
				if (countDownTime.Hours > 9)
					timeString += countDownTime.Hours + "h ";
				else if (countDownTime.Hours > 0)
					timeString += "0" + countDownTime.Hours + "h ";
				else
					timeString += "00h ";

				if (countDownTime.Minutes > 9)
					timeString += countDownTime.Minutes + "m ";
				else if (countDownTime.Minutes > 0)
					timeString += "0" + countDownTime.Minutes + "m ";
				else
					timeString += "00m ";
				
				if (countDownTime.Days == 0)
				{
					// At exactly 20 seconds left, once per guard cycle: raise the trigger flag and
					// request a countdown with one-shot handlers that may start the announcement.
					if (!isNoDraw && countDownTime.Hours == 0 && countDownTime.Minutes == 0 && countDownTime.Seconds == 20 && countDownTime.Seconds > 0 && !this._isSynceTime) {
						this._isSynceTime = true;

						if (PlayerPrefs.GetInt(TRIGGER_ANNOUNCEMENT, 0) == 0) {
							PlayerPrefs.SetInt(TRIGGER_ANNOUNCEMENT, 1);
						}

						NetworkCommunication.OnCountDownSucceed += OnCountDownSucceed;
						NetworkCommunication.OnCountDownFailed += OnCountDownFailed;
						NetworkCommunication.Instance.GetCurrentCountDown ();
					}

					if (countDownTime.Seconds > 9)
						timeString += countDownTime.Seconds + "s";
					else if (countDownTime.Seconds > 0)
						timeString += "0" + countDownTime.Seconds + "s";
					else
					{
						// At zero with a valid pot and online, the effects are reset and a sync is
						// requested. The method returns before AnimateCountDown so the text is not
						// redrawn this frame. Otherwise it falls through to "00s".
						if (!isNoDraw && countDownTime.Hours == 0 && countDownTime.Minutes == 0 && countDownTime.Seconds == 0)
						{
							if (!this._isSynceTime && NetworkCommunication.Instance.isOnline) {
								this._isSynceTime = true;
								this._isBumping = false;
								this._isColorChange = false;

								this._isShowAnnouncement = false;

								if (PlayerPrefs.GetInt(TRIGGER_ANNOUNCEMENT, 0) == 0) {
									PlayerPrefs.SetInt(TRIGGER_ANNOUNCEMENT, 1);
								}

								NetworkCommunication.OnCountDownSucceed += OnCountDownSucceed;
								NetworkCommunication.OnCountDownFailed += OnCountDownFailed;
								NetworkCommunication.Instance.GetCurrentCountDown ();
								return;	
							}
						}
						timeString += "00s";
					}

					// In the last hour, CheckingTime bumps the text under 10 minutes and changes
					// its colour from 5 minutes; before that both stay off.
					if (countDownTime.Hours == 0)
						this.CheckingTime(countDownTime, 10, 5);
					else {
						this._isBumping = false;
						this._isColorChange = false;
					}
				}
				else
				{
					this._isBumping = false;
					this._isColorChange = false;
				}
			}
			else
			{
				// Two days or more: days, hours and minutes without seconds, and no effects.
				// Example: 3 days 4 hours gives "03d 04h 00m ".
				this._isBumping = false;
				this._isColorChange = false;

				timeString = string.Empty;
				if (countDownTime.Days > 9)
					timeString += countDownTime.Days + "d ";
				else
					timeString += "0" + countDownTime.Days + "d ";
				
				if (countDownTime.Hours > 9)
					timeString += countDownTime.Hours + "h ";
				else if (countDownTime.Hours > 0)
					timeString += "0" + countDownTime.Hours + "h ";
				else
					timeString += "00h ";
				
				if (countDownTime.Minutes > 9)
					timeString += countDownTime.Minutes + "m ";
				else if (countDownTime.Minutes > 0)
					timeString += "0" + countDownTime.Minutes + "m ";
				else
					timeString += "00m ";
			}

			this.AnimateCountDown(isNoDraw, timeString);
		}
		else if (Constants.IS_ANNOUNCEMENT)
		{
			this._isBumping = true;
			this._isColorChange = true;

			if (Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement < 0)
			{
				this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kTabulate);
				this._oldAnnounceTime = DateTime.UtcNow;

				if (!_isSynceTime) {
					_isSynceTime = true;
					NetworkCommunication.Instance.GetCurrentCountDown();
					return;
				}
			}

			TimeSpan currentTime = (DateTime.UtcNow - this._oldAnnounceTime);
			if (currentTime.TotalSeconds >= 1)
			{
				Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement -= Mathf.FloorToInt((float)currentTime.TotalSeconds);
				this._oldAnnounceTime = DateTime.UtcNow;
			}
			this._timeCheckForSync = Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement;

			TimeSpan countDownTime = TimeSpan.FromSeconds(Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement);
			string timeString = string.Empty;
			if (!isNoDraw && countDownTime.Hours == 0 && countDownTime.Minutes == 0 && countDownTime.Seconds <= 20 && countDownTime.Seconds > 0 && !this._isSynceTime)
			{
				this._isSynceTime = true;
				NetworkCommunication.Instance.GetCurrentCountDown();
			}

			// Formatted as minutes and seconds only. Example: 125 s gives "02m 05s".
			if (countDownTime.Minutes > 9)
				timeString += countDownTime.Minutes + "m ";
			else if (countDownTime.Minutes > 0)
				timeString += "0" + countDownTime.Minutes + "m ";
			else
				timeString += "00m ";
			
			if (countDownTime.Seconds > 9)
				timeString += countDownTime.Seconds + "s";
			else if (countDownTime.Seconds > 0)
				timeString += "0" + countDownTime.Seconds + "s";
			else if (!isNoDraw && countDownTime.Hours == 0 && countDownTime.Minutes == 0 && countDownTime.Seconds == 0)
			{
				if (NetworkCommunication.Instance.isOnline && !PlayerProfile.IsDailyViewed) {
					long newTicket = Encryption.DecryptLong(ENCRYPTION_KEY, ENCRYPTION_SALT, PlayerProfile.LastDrawCredit);
					this.SetDrawTicket(newTicket);
					return;	
				}
			}
			else
				timeString += "00s";

			this.CheckingTime(countDownTime, 10, 5);
			this.AnimateCountDown(isNoDraw, timeString);
		}
		else
		{
			this.AnimateCountDown(false);
		}
	}

	/// <summary>
	/// Only minutes and seconds are compared. Example with 10 and 5: 10m00s bumps only, 9m59s bumps
	/// without colour, 5m01s bumps without colour, and 5m00s or less bumps and recolors.
	/// </summary>
	private void CheckingTime(TimeSpan timeSpan, int minBump, int minColor)
	{
		if (timeSpan.Minutes < minBump)
		{
			this._isBumping = true;

			if (timeSpan.Minutes == minColor && timeSpan.Seconds == 0)
				this._isColorChange = true;
			else if (timeSpan.Minutes < minColor)
				this._isColorChange = true;
			else
				this._isColorChange = false;
		}
		else
		{
			this._isColorChange = false;

			if (timeSpan.Minutes == minBump && timeSpan.Seconds == 0)
			{
				this._isBumping = true;
			}
			else
				this._isBumping = false;
		}
	}

	/// <summary>
	/// Checked in order: no player name shows the loading text, a finished draw blanks the text,
	/// and a no-draw state picks no-draw, tabulating or starting the announcement. Otherwise the
	/// bump and colour flags apply, and the text is chosen from drawing, announcement rotation or
	/// plain countdown.
	/// </summary>
	private void AnimateCountDown(bool isNoDraw, string timeString = "")
	{
		if (PlayerProfile.Name == null || PlayerProfile.Name == string.Empty)
		{
			if (this.drawTextAnimator.GetCurrentAnimatorStateInfo(0).IsName("Playing"))
				this.drawTextAnimator.Play("Idle");
			
			if (this.drawText.color != Color.white)
				this.drawText.color = Color.white;

			this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kLoad);
		}
		else
		{
			if (this._isFinishedDraw)
			{
				if (this.drawTextAnimator.GetCurrentAnimatorStateInfo(0).IsName("Playing"))
					this.drawTextAnimator.Play("Idle");
				
				if (this.drawText.color != Color.white)
					this.drawText.color = Color.white;

				this.drawText.text = string.Empty;
			}
			else
			{
				if (isNoDraw)
				{
					// Before pots load, the loading text shows. After loading, a set trigger flag
					// or a present pot id leads to the announcement: either it is displayed or
					// SetAnouncementTicket starts it.
					if (Constants.IS_POT_LOADED) {
						if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == string.Empty) {
							if (PlayerPrefs.GetInt(TRIGGER_ANNOUNCEMENT, 0) == 0) {
								if (this.drawTextAnimator.GetCurrentAnimatorStateInfo(0).IsName("Playing"))
									this.drawTextAnimator.Play("Idle");

								if (this.drawText.color != Color.white)
									this.drawText.color = Color.white;

								this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kNoDraw);
							} else {
								if (this._isShowAnnouncement) {
									if (!this.drawTextAnimator.GetCurrentAnimatorStateInfo(0).IsName("Playing"))
										this.drawTextAnimator.Play("Playing");

									if (this.drawText.color != this.textColor)
										this.drawText.color = this.textColor;
									
									this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kTabulate);
									this._oldAnnounceTime = DateTime.UtcNow;
								} else {
									PlayerPrefs.DeleteKey(TRIGGER_ANNOUNCEMENT);
									this.SetAnouncementTicket();
								}
							}
						} else {
							if (this._isShowAnnouncement) {
								if (!this.drawTextAnimator.GetCurrentAnimatorStateInfo(0).IsName("Playing"))
									this.drawTextAnimator.Play("Playing");

								if (this.drawText.color != this.textColor)
									this.drawText.color = this.textColor;

								this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kTabulate);
								this._oldAnnounceTime = DateTime.UtcNow;
							} else {
								PlayerPrefs.DeleteKey(TRIGGER_ANNOUNCEMENT);
								this.SetAnouncementTicket();
							}
						}
					} else {
						if (this.drawTextAnimator.GetCurrentAnimatorStateInfo(0).IsName("Playing"))
							this.drawTextAnimator.Play("Idle");

						if (this.drawText.color != Color.white)
							this.drawText.color = Color.white;

						this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kLoad);
					}
				}
				else
				{
					if (this._isBumping)
					{
						if (!this.drawTextAnimator.GetCurrentAnimatorStateInfo(0).IsName("Playing"))
						{
							this.drawTextAnimator.Play("Playing");
						}
					}
					else
					{
						if (this.drawTextAnimator.GetCurrentAnimatorStateInfo(0).IsName("Playing"))
							this.drawTextAnimator.Play("Idle");
					}

					if (this._isColorChange)
					{
						if (this.drawText.color != this.textColor)
							this.drawText.color = this.textColor;
					}
					else
					{
						if (this.drawText.color != Color.white)
							this.drawText.color = Color.white;
					}

					// An empty string comes from the drawing-phase call. Online with a named pot,
					// draw time remaining and the announcement passed, the draw starts; offline,
					// the no-internet text shows and queued credits are dropped.
					if (timeString == string.Empty)
					{
						this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kTALNETROIs);

						if (NetworkCommunication.Instance.isOnline) {
							if (Constants.TIME_TO_DRAW.timeLeftInSeconds > 0 && Constants.TIME_TO_DRAW.potName != string.Empty && Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement < 0 && !Constants.IS_DRAWING) {
								long newTicket = Encryption.DecryptLong(ENCRYPTION_KEY, ENCRYPTION_SALT, PlayerProfile.LastDrawCredit);
								this.SetDrawTicket(newTicket);
								return;
							}
						} else {
							this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kNoInternet);
							this.ResetOfflineQueue();
						}
					}
					else if (Constants.IS_ANNOUNCEMENT)
					{
						// Accumulated here and consumed by Annoucement to time the message
						// rotation.
						this._timeAnnounce += Time.deltaTime;

						if (!this._isShowAnnouncement)
						{
							this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kTabulate);
						}
						else
						{
							// When the announcement countdown reads zero, the same start-draw or
							// offline handling as above applies before any rotation.
							if (timeString == "00m 00s")
							{
								if (NetworkCommunication.Instance.isOnline) {
									if (Constants.TIME_TO_DRAW.timeLeftInSeconds > 0 && Constants.TIME_TO_DRAW.potName != string.Empty && Constants.TIME_TO_DRAW.timeLeftInSecondsToAnnouncement < 0 && !Constants.IS_DRAWING) {
										long newTicket = Encryption.DecryptLong(ENCRYPTION_KEY, ENCRYPTION_SALT, PlayerProfile.LastDrawCredit);
										this.SetDrawTicket(newTicket);
										return;
									}
								} else {
									this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kNoInternet);
									this.ResetOfflineQueue();
									return;
								}
							}

							// Message 1 (the time) holds for 5 s and the others for 2.5 s, cycling
							// 0, 1, 2, 3, 0.
							if (this._announceCount == 1)
								this.Annoucement(5f, 3f);
							else
								this.Annoucement(2.5f, 3f);

							switch (this._announceCount)
							{
							case 0:
								this.CountDownLocalText.UpdateKey(TRANSLATE_KEY + kTabulate);
								break;
							case 1:
								this.CountDownLocalText.UpdateKeyAndReplaceString(TRANSLATE_KEY + kTALNETRO, new string[] { timeString });
								break;
							case 2:
								this.CountDownLocalText.UpdateKey (TRANSLATE_KEY + kAllTicket);
								break;
							case 3:
								this.CountDownLocalText.UpdateKey (TRANSLATE_KEY + kAllTicket2);
								break;
							}
						}
					}
					else
					{
						this.CountDownLocalText.UpdateKeyAndReplaceString(TRANSLATE_KEY + kCountDown, new string[] { timeString });
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the queued offline credits and saves the cache file. A null queue still triggers a
	/// save; an empty list does not.
	/// </summary>
	private void ResetOfflineQueue() {
		if (OfflineCache.Instance.Data.QueueCredits == null) {
			OfflineCache.Instance.Data.QueueCredits = null;
			OfflineCache.Instance.SaveSerializeOnly(OFFLINE_MODE_FILE);
		} else if (OfflineCache.Instance.Data.QueueCredits.Count > 0) {
			OfflineCache.Instance.Data.QueueCredits.Clear();
			OfflineCache.Instance.Data.QueueCredits = null;
			OfflineCache.Instance.SaveSerializeOnly(OFFLINE_MODE_FILE);
		}
	}

	/// <summary>
	/// Advances the message index once _timeAnnounce mod 60 reaches checkingTime, then restarts the
	/// timer. Past maxText the index wraps. Example: index 3 goes to 4, which exceeds 3, so it
	/// becomes 0.
	/// </summary>
	private void Annoucement(float checkingTime, float maxText)
	{
		float currentTime = this._timeAnnounce % 60.0f;
		if (currentTime >= checkingTime)
		{
			this._announceCount++;
			if (this._announceCount > maxText)
				this._announceCount = 0;

			this._timeAnnounce = 0.0f;
		}
	}
}
