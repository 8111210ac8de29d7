using System;
using Facebook.Unity;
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
		PlayerPrefs.SetString("BigTimeUserAccessToken", "stale");
		NetworkCommunication.Instance.GetUserInfo();
		Assert.True(StandInPlayer.RunUntil(() => popup.gameObject.activeSelf, FRAMES), "no session popup");
		Assert.Equal(POPUP.SESSION_EXPIRED, popup.type);
		Assert.True(NetworkCommunication.Instance.isSessionExpired);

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
			Assert.True(StandInPlayer.RunUntil(() => popup.gameObject.activeSelf, FRAMES), "no popup");
			Assert.Equal(POPUP.NO_INTERNET, popup.type);
			Assert.False(failed);
			popup.ClickButton1();
		}, () => failed);
		Assert.False(NetworkCommunication.Instance.isOnline);
	}

	[Fact]
	public void CreditedTicketsAreReadBack()
	{
		LoginGuest();
		bool added = false;
		Await<Action<string>>(h => NetworkCommunication.OnAddedCreditSucceed += h, h => NetworkCommunication.OnAddedCreditSucceed -= h, game => added = true,
			() => NetworkCommunication.Instance.AddCredit("DailyDeal", "user_daily_deal", 2), () => added);
		Assert.Equal(2 * TicketEvent.Events["user_daily_deal"], UserInfo().currentCredit);
	}

	[Fact]
	public void ActivatedBoosterIsReportedBack()
	{
		LoginGuest();
		BoosterManager.Instance.ActiveBooster = null;
		NetworkCommunication.Instance.AddAndActivateBooster(BoosterType.MEGA2X);
		Assert.True(StandInPlayer.RunUntil(() => BoosterManager.Instance.ActiveBooster != null, FRAMES), "booster not activated");
		Booster booster = BoosterManager.Instance.ActiveBooster;
		Assert.Equal(BoosterType.MEGA, booster.Type);
		Assert.Equal(3, booster.Influence);
		Assert.True(booster.ExpirationTime > DateTime.UtcNow.AddMinutes(9));
		Assert.Equal((int)BoosterType.MEGA2X, UserInfo().currentBooster);
	}
}
