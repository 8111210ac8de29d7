using System;
using UnityEngine;
using LanlaTix;
using TALNETRO;

/// <summary>
/// The strip across the top of the shell (tickets, pots, level bar, icons). It forwards to its
/// online view and keeps the user data the server last sent.
/// </summary>
public class StripPanel : MonoBehaviour
{
	public static event Action onUpdateDailyBonus;
	public static event Action onUpdateDailyButton;

	public StripBtnOnline Online;
	public StripBtnOffline Offline;

	private const string KEY = "<encryption-key>";
	private const string SALT = "<encryption-salt>";

	private bool _isReady;
	private UserInfo? _userInfo;

	/// <summary>
	/// True once the strip has finished its last show or hide.
	/// </summary>
	public bool isReady
	{
		get { return _isReady; }
	}

	void OnEnable()
	{
		NetworkCommunication.OnUserInfoSucceed += OnUserInfo;
	}

	void OnDisable()
	{
		NetworkCommunication.OnUserInfoSucceed -= OnUserInfo;
	}

	/// <summary>
	/// The server's user data (login and each refresh) goes into the profile and the strip.
	/// </summary>
	private void OnUserInfo(UserInfo userInfo, UserRefInfo userRefInfo, UserDailyInfo userDailyInfo)
	{
		SetUserData(userInfo, userRefInfo, userDailyInfo);
		SetPlayerData(userInfo);
		if (Online != null && Online.gameObject.activeInHierarchy)
			Online.UpdateStripPanel();
	}

	/// <summary>
	/// Default show/hide for a panel without its own animation; the callback runs when done.
	/// </summary>
	public void ShowAndHidePanel(bool isOpen, Action callback)
	{
		_isReady = true;
		if (callback != null)
			callback();
	}

	/// <summary>
	/// A panel with its own animation shows the strip only when it asks for it.
	/// </summary>
	public void CheckPanel(Panel panel, bool isOpen)
	{
		_isReady = true;
	}

	public void UpdateConnection(bool isConnect)
	{
		if (Offline != null)
			Offline.gameObject.SetActive(!isConnect);
	}

	/// <summary>
	/// True when the server's last credit for the user equals the local ticket count.
	/// </summary>
	public bool CheckTicketSync(long drawPoints)
	{
		return _userInfo.HasValue && _userInfo.Value.currentCredit == drawPoints;
	}

	public void ResetValue()
	{
		_userInfo = null;
		if (Online != null)
			Online.ResetValue();
	}

	public void SetUserData(UserInfo userInfo, UserRefInfo userRefInfo, UserDailyInfo userDailyInfo)
	{
		_userInfo = userInfo;
		PlayerProfile.IsDailyViewed = userInfo.dailyDealViewed;
		if (onUpdateDailyBonus != null)
			onUpdateDailyBonus();
		if (onUpdateDailyButton != null)
			onUpdateDailyButton();
	}

	public void SetPlayerData(UserInfo userInfo)
	{
		_userInfo = userInfo;
		// The profile takes the server's name, tickets, bank and level; the strip shows them.
		long level;
		long.TryParse(userInfo.level, out level);
		LevelInfo levelInfo = new LevelInfo();
		levelInfo.Number = Encryption.Encrypt(KEY, SALT, level);
		levelInfo.StartXp = Encryption.Encrypt(KEY, SALT, userInfo.minLevel);
		levelInfo.EndXp = Encryption.Encrypt(KEY, SALT, userInfo.maxLevel);
		PlayerProfile.Level = levelInfo;
		PlayerProfile.LevelName = userInfo.level;
		PlayerProfile.FirstName = userInfo.name;
		PlayerProfile.LastName = userInfo.lastName;
		PlayerProfile.Name = (userInfo.name + " " + userInfo.lastName).Trim();
		PlayerProfile.DrawPoints = Encryption.Encrypt(KEY, SALT, userInfo.currentCredit);
		PlayerProfile.LifeTimePoints = Encryption.Encrypt(KEY, SALT, userInfo.lifetimeCredit);
		PlayerProfile.BankTickets = Encryption.Encrypt(KEY, SALT, userInfo.bankCredit);
		if (Online != null && Online.nameText != null)
			Online.nameText.text = userInfo.name;
	}

	/// <summary>
	/// Offline the strip shows the locally kept profile.
	/// </summary>
	public void SetPlayerOffline()
	{
		UpdateTicketOnly(false);
		UpdateLevelBar();
		if (onUpdateDailyButton != null)
			onUpdateDailyButton();
	}

	public void ShowDrawMessage()
	{
		if (Online != null)
			Online.ShowDrawMessage();
	}

	/// <summary>
	/// Masks the strip for a tutorial step and returns the world position to highlight; NONE masks
	/// everything and returns zero.
	/// </summary>
	public Vector3 ShowMasking(TUTORIAL_MASK mask)
	{
		if (Online == null)
			return Vector3.zero;
		switch (mask)
		{
			case TUTORIAL_MASK.TICKET: return Online.MaskTicket();
			case TUTORIAL_MASK.POT: return Online.MaskPrizePot();
			case TUTORIAL_MASK.CHARITY: return Online.MaskCharityPot();
			case TUTORIAL_MASK.CHARITY_BTN: return Online.MaskCharityBtn();
			case TUTORIAL_MASK.WINRS_BTN: return Online.MaskTalnetroBtn();
			case TUTORIAL_MASK.HOME_BTN: return Online.MaskHomeBtn();
			case TUTORIAL_MASK.BANK_BTN: return Online.MaskBankBtn();
		}
		Online.MaskAll();
		return Vector3.zero;
	}

	public void UnMasking()
	{
		if (Online != null)
			Online.UnMask();
	}

	public void UpdateIcon()
	{
		if (Online != null)
			Online.UpdateIcon();
	}

	public void UpdateLevelBar()
	{
		if (Online != null)
			Online.UpdateLevelOnly();
	}

	public void UpdateOnlineBar()
	{
		UpdateTicketOnly(true);
	}

	public void UpdateTicketOnly(bool isShowAnimation = true)
	{
		if (Online != null)
			Online.UpdateTicket(isShowAnimation);
	}
}
