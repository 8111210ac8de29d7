/*
 * Drives the client's network calls against a running game server and steps the engine frame by
 * frame until each call's popup, event or state change appears. Most tests log in a fresh guest
 * first, so each test's server-side user starts from a new account. Event-based calls go through
 * the inherited Await helper, which takes a subscribe action, an unsubscribe action, a handler,
 * the call and a condition to wait for. Credit and Answer wrap Await for the ticket credit and for
 * the success-or-failure events. Stored session data is checked through PlayerPrefs keys.
 */
using System;
using Facebook.Unity;
using TALNETRO;
using UnityEngine;
using Xunit;

/// <summary>
/// The client's server calls (NetworkCommunication and the LanlaTix requests) against the running
/// game server stand-in, stepped frame by frame on the engine stand-in.
/// </summary>
public class NetworkTests : EngineTest
{
	[Fact]
	public void StaleUserTokenExpiresTheSession()
	{
		Popup popup = Foreground();
		LoginGuest();
		// Overwriting the saved token makes the next user-info request fail on the server, which
		// should raise the session-expired popup rather than return data.
		PlayerPrefs.SetString("BigTimeUserAccessToken", "stale");
		NetworkCommunication.Instance.GetUserInfo();
		// RunUntil steps frames until the condition holds or FRAMES runs out, and returns false on
		// timeout, so the message names what never appeared.
		Assert.True(StandInPlayer.RunUntil(() => popup.gameObject.activeSelf, FRAMES), "no session popup");
		Assert.Equal(POPUP.SESSION_EXPIRED, popup.type);
		Assert.True(NetworkCommunication.Instance.isSessionExpired);

		// The popup's button does the logout: the stored id, the token and the registered flag are
		// all cleared only after this click.
		popup.ClickButton1();
		Assert.Equal("", PlayerPrefs.GetString("BigTimeUserID", ""));
		Assert.Equal("", PlayerPrefs.GetString("BigTimeUserAccessToken", ""));
		Assert.False(NetworkCommunication.Instance.registered);
	}

	[Fact]
	public void RefusedFacebookTokenLogsOut()
	{
		Popup popup = Foreground();
		LoginGuest();
		// A new GUID per run keeps the token unique on the server, so the first login with id
		// "fb-a-" binds it to that id.
		string token = "fbtoken-" + Guid.NewGuid().ToString("N");
		bool loggedIn = false;
		AccessToken.CurrentAccessToken = new AccessToken(token, "fb-a-" + token);
		Await<Action>(h => NetworkCommunication.OnLoginGameFinished += h, h => NetworkCommunication.OnLoginGameFinished -= h, () => loggedIn = true,
			() => LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false), () => loggedIn);
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimeFacebookUser", 0));

		// The same token for another Facebook id: the server answers 401.
		AccessToken.CurrentAccessToken = new AccessToken(token, "fb-b-" + token);
		LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false);
		Assert.True(StandInPlayer.RunUntil(() => popup.gameObject.activeSelf, FRAMES), "no facebook popup");
		Assert.Equal(POPUP.FB_FAILED, popup.type);
		// The client drops the Facebook token as soon as the refusal arrives, before the popup's
		// button is pressed.
		Assert.Null(AccessToken.CurrentAccessToken);

		popup.ClickButton1();
		Assert.Equal("", PlayerPrefs.GetString("BigTimeUserAccessToken", ""));
		Assert.Equal(0, PlayerPrefs.GetInt("BigTimeFacebookUser", 0));
	}

	[Fact]
	public void NoServerShowsNoInternetAndFailsTheCall()
	{
		Popup popup = Foreground();
		LoginGuest();
		bool failed = false;
		Application.internetReachability = NetworkReachability.NotReachable;
		Await<Action>(h => NetworkCommunication.OnAddedCreditFailed += h, h => NetworkCommunication.OnAddedCreditFailed -= h, () => failed = true, () =>
		{
			NetworkCommunication.Instance.AddCredit("Bonus", "user_bonus", 1);
			// Running these steps inside Await's call means the no-internet popup must show while
			// the failure event has not yet fired. The event fires only once the button is
			// pressed, which is what lets Await finish.
			Assert.True(StandInPlayer.RunUntil(() => popup.gameObject.activeSelf, FRAMES), "no popup");
			Assert.Equal(POPUP.NO_INTERNET, popup.type);
			Assert.False(failed);
			popup.ClickButton1();
		}, () => failed);
		Assert.False(NetworkCommunication.Instance.isOnline);
	}

	/// <summary>Credits the logged-in user that many daily deals (50 tickets each).</summary>
	static void Credit(int deals)
	{
		// Worked example: Credit(2) adds 2 × 50 = 100 tickets to the hand.
		bool added = false;
		Await<Action<string>>(h => NetworkCommunication.OnAddedCreditSucceed += h, h => NetworkCommunication.OnAddedCreditSucceed -= h, game => added = true,
			() => NetworkCommunication.Instance.AddCredit("DailyDeal", "user_daily_deal", deals), () => added);
	}

	/// <summary>Makes a call that the client answers with an event of success or failure; the answer.</summary>
	static bool Answer(Action<Action<bool>> attach, Action<Action<bool>> detach, Action call)
	{
		// A nullable result tells "no answer yet" apart from a false answer, so a failure event
		// still ends the wait and is returned as false.
		bool? ok = null;
		Await(attach, detach, answer => ok = answer, call, () => ok.HasValue);
		return ok.Value;
	}

	[Fact]
	public void CreditedTicketsAreReadBack()
	{
		LoginGuest();
		Credit(2);
		Assert.Equal(2 * TicketEvent.Events["user_daily_deal"], UserInfo().currentCredit);
	}

	[Fact]
	public void EmailRegisterForgottenPasswordAndLogin()
	{
		Popup popup = Foreground();
		BootToMenu(true);
		string userId = PlayerPrefs.GetString("BigTimeUserID", "");
		string email = "ann-" + Guid.NewGuid().ToString("N") + "@example.com";
		bool loggedIn = false;
		Action<Action> login = start => Await<Action>(h => NetworkCommunication.OnLoginGameFinished += h, h => NetworkCommunication.OnLoginGameFinished -= h,
			() => loggedIn = true, start, () => loggedIn);

		// The guest registers an email account from the register form: the same user, now by email.
		login(() =>
		{
			LoginManager.Instance.LoginUser(LOGIN_TYPE.REGISTER_EMAIL, null, false);
			NetworkCommunication.Instance.RegisterWithEmail("Ann", "Lee", email, "secret");
		});
		Assert.Equal(userId, PlayerPrefs.GetString("BigTimeUserID", ""));
		Assert.Equal(email, PlayerPrefs.GetString("BigTimeEmail", ""));
		// The default "secret" makes this fail both when the password is stored in plain text and
		// when it is not stored at all.
		Assert.NotEqual("secret", PlayerPrefs.GetString("BigTimePassword", "secret"));
		Assert.Equal(LOGIN_TYPE.EMAIL, LoginManager.Instance.loginType);

		// A wrong password: the failure popup; its button clears the session back to the email login.
		LoginManager.Instance.LoginUser(LOGIN_TYPE.EMAIL, new EmailInfo { email = email, password = "wrong" }, false);
		Assert.True(StandInPlayer.RunUntil(() => popup.gameObject.activeSelf, FRAMES), "no failure popup");
		Assert.Equal(POPUP.EMAIL_FAIL, popup.type);
		popup.ClickButton1();
		Assert.Equal(PANEL.LOGIN_EMAIL, PanelManager.Instance.type);
		// The failed login leaves no user id behind, so the next email login starts without a
		// session.
		Assert.Equal("", PlayerPrefs.GetString("BigTimeUserID", ""));

		// The forgot form (the app registered again) sends for a new password and returns to the email login.
		PanelManager.Instance.OpenPanel(PANEL.FORGOT);
		LoginManager.Instance.LoginApp(() => NetworkCommunication.Instance.ResetPasswordWithEmail(email));
		Assert.True(StandInPlayer.RunUntil(() => PanelManager.Instance.type == PANEL.LOGIN_EMAIL, FRAMES), "no email login");

		// The handler only ever sets the flag to true, so it must be reset before each reuse of
		// login or the wait would end at once.
		loggedIn = false;
		login(() => LoginManager.Instance.LoginUser(LOGIN_TYPE.EMAIL, new EmailInfo { email = email, password = "secret" }, false));
		// Logging in by email finds the guest's original user, not a new one.
		Assert.Equal(userId, PlayerPrefs.GetString("BigTimeUserID", ""));

		// The saved email session logs in again by itself.
		loggedIn = false;
		login(() => LoginManager.Instance.LoginUser(LOGIN_TYPE.EMAIL, null, false));
		Assert.Equal(userId, PlayerPrefs.GetString("BigTimeUserID", ""));
	}

	[Fact]
	public void BankDepositAndWithdrawalMoveTicketsBetweenHandAndBank()
	{
		LoginGuest();
		Credit(2);
		// Traced with the 100 credited tickets: deposit 60 leaves hand 40, bank 60; withdraw 20
		// leaves hand 60, bank 40. Withdrawing 50 then fails because the bank holds only 40, and
		// the balances stay at 60 and 40.
		Assert.True(Answer(h => NetworkCommunication.OnBankDeposit += h, h => NetworkCommunication.OnBankDeposit -= h, () => NetworkCommunication.Instance.DepositBank("60")));
		Action<Action<bool>> attach = h => NetworkCommunication.OnBankWithdraw += h, detach = h => NetworkCommunication.OnBankWithdraw -= h;
		Assert.True(Answer(attach, detach, () => NetworkCommunication.Instance.WithDrawBank("20")));
		Assert.False(Answer(attach, detach, () => NetworkCommunication.Instance.WithDrawBank("50")));
		LanlaTix.UserInfo user = UserInfo();
		Assert.Equal(60, user.currentCredit);
		Assert.Equal(40, user.bankCredit);
	}

	[Fact]
	public void TicketsTransferredToCashAreClaimedOnce()
	{
		LoginGuest();
		Credit(200);
		// Credit(200) gives 200 × 50 = 10000 tickets, so transferring 10000 empties the hand, as
		// the next assert checks.
		string tickets = Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", 10000L);
		Assert.True(Answer(h => NetworkCommunication.OnTransferTicket += h, h => NetworkCommunication.OnTransferTicket -= h, () => NetworkCommunication.Instance.TransferCash(tickets)));
		Assert.Equal(0, UserInfo().currentCredit);

		// The cash panel's balance (10000 tickets make 0.10 dollars) and PayPal address.
		Constants.CASH_DATA = new CashData(0.1f, cashEmail: "ann@example.com");
		Action<Action<bool>> attach = h => NetworkCommunication.OnCashClaim += h, detach = h => NetworkCommunication.OnCashClaim -= h;
		// The first claim is accepted; the second, with the same balance, is refused.
		Assert.True(Answer(attach, detach, NetworkCommunication.Instance.CashClaim));
		Assert.False(Answer(attach, detach, NetworkCommunication.Instance.CashClaim));
	}

	[Fact]
	public void ChosenCharityCountsThePlayersTickets()
	{
		LoginGuest();
		Credit(2);
		bool done = false;
		Action charities = () => Await<Action>(h => NetworkCommunication.OnCharityDone += h, h => NetworkCommunication.OnCharityDone -= h, () => done = true,
			NetworkCommunication.Instance.GetCharity, () => done);
		charities();
		// Index 1 needs at least two charities in the fetched list. Its count and the overall
		// total are read here, before the choice, for the later comparison.
		LanlaTix.CharityInfoData charity = Constants.CHARITY_DATA[1];
		float total = Constants.MAX_CHARITY_TICKETS;
		// The choice has no answer event: a frame lets its request finish.
		NetworkCommunication.Instance.UpdateCharity(charity.name, charity.id);
		StandInPlayer.Step();
		done = false;
		charities();
		// The player's 100 tickets are added both to the chosen charity and to the total across
		// charities.
		Assert.Equal(charity.currentCredit + 100, Constants.CHARITY_DATA[1].currentCredit);
		Assert.Equal(total + 100, Constants.MAX_CHARITY_TICKETS);
	}

	[Fact]
	public void ReferralCodeIsCreditedToThePlayer()
	{
		LoginGuest();
		LanlaTix.UserRefInfo owner;
		// The first guest only supplies its personal code; the second LoginGuest switches to a new
		// user who enters it.
		UserInfo(out owner);
		LoginGuest();
		NetworkCommunication.Instance.EnterReferralCode(owner.personalRefCode);
		Assert.True(StandInPlayer.RunUntil(() => PlayerProfile.refUsed, FRAMES), "code not taken");
		// The invite reward lands in the encrypted local draw points, while the server credits the
		// user_referral amount separately.
		Assert.Equal(Constants.INVITE_TICKET_AMOUNT, Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", PlayerProfile.DrawPoints));
		Assert.Equal(TicketEvent.Events["user_referral"], UserInfo().currentCredit);
	}

	[Fact]
	public void BonusReferralCodeAddsTheInviteTicketsOnce()
	{
		LoginGuest();
		NetworkCommunication.Instance.EnterReferralCode("WELCOME!");
		Assert.True(StandInPlayer.RunUntil(() => PlayerProfile.refUsed, FRAMES), "bonus not credited");
		Assert.Equal(Constants.INVITE_TICKET_AMOUNT, Encryption.DecryptLong("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", PlayerProfile.DrawPoints));
	}

	[Fact]
	public void ActivatedBoosterIsReportedBack()
	{
		LoginGuest();
		// Clearing the booster first means the wait can end only when the server's answer sets a
		// new one.
		BoosterManager.Instance.ActiveBooster = null;
		NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.MEGA2X);
		Assert.True(StandInPlayer.RunUntil(() => BoosterManager.Instance.ActiveBooster != null, FRAMES), "booster not activated");
		Booster booster = BoosterManager.Instance.ActiveBooster;
		// MEGA2X is reported back as type MEGA with influence 3. It lasts beyond nine minutes, and
		// the server keeps MEGA2X's number as the current booster.
		Assert.Equal(BoosterType.MEGA, booster.Type);
		Assert.Equal(3, booster.Influence);
		Assert.True(booster.ExpirationTime > DateTime.UtcNow.AddMinutes(9));
		Assert.Equal((int)BoosterType.MEGA2X, UserInfo().currentBooster);
	}
}
