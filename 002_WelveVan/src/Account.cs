using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The account panel; its buttons follow the login state (guest, e-mail, Facebook) and whether a
/// referral code was used.
/// </summary>
public class Account : Panel
{
	public Button registerButton;
	public Button facebookButton;
	public Button referralButton;

	public override void Init()
	{
		base.Init();
		_panelType = PANEL.ACCOUNT;
		_isShowStripPanel = true;
	}

	public override void OnPanelReady()
	{
		base.OnPanelReady();
		UpdateButtons();
	}

	public void UpdateButtons()
	{
		bool isGuest = PlayerPrefs.GetInt("BigTimeGuestUser", 0) == 1;
		bool isFacebook = PlayerPrefs.GetInt("BigTimeFacebookUser", 0) == 1;
		if (registerButton != null)
			registerButton.gameObject.SetActive(isGuest);
		if (facebookButton != null)
			facebookButton.gameObject.SetActive(!isFacebook);
		if (referralButton != null)
			referralButton.gameObject.SetActive(!Constants.IS_REF_DEVICE_USED);
	}
}
