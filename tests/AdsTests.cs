using System;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Ads, logins, push and rewards on the SDK stand-ins and the game server stand-in.
/// </summary>
public class AdsTests : EngineTest
{
	[Fact]
	public void ServerMediationPicksSupersonicAndAnAdWithNothingReadyFallsBack()
	{
		// IntroScene makes the mediator before login so it hears the mediation list.
		AdMediator mediator = AdMediator.Instance;
		LoginGuest();
		NetworkCommunication.Instance.GetUserStart();
		Assert.True(StandInPlayer.RunUntil(() => mediator.IsAdsLoaded, FRAMES), "no mediation list");
		// The list names AdMob (not in the platform) and Supersonic (videos).
		Assert.NotNull(mediator.GetComponent<BTAdsSuperSonic>());
		Assert.Null(mediator.GetComponent<BTAdsiAd>());
		// The server's bands (0, 1000]: a level 1 player sees an interstitial every 3, a video every 1.
		TALNETRO.PlayerProfile.Level.Number = TALNETRO.Encryption.Encrypt("<data-key-1>", "<data-key-2>", 1L);
		Assert.Equal(new[] { 3, 1 }, new[] { Constants.AD_LISTS.CountInterstitial(1), Constants.AD_LISTS.CountVideo(1) });

		int finished = 0;
		Action onFinished = () => finished++;
		AdMediator.onInterstitialFinished += onFinished;
		try
		{
			// Game over counts toward the level's frequencies: the video is due but not ready.
			mediator.ShowAds(true, true);
			StandInPlayer.Run(2);
			Assert.Equal(0, finished);
			// An ad wanted now with nothing ready: the caller is let go on the next frame.
			mediator.ShowAds();
			Assert.Equal(0, finished);
			StandInPlayer.Run(2);
			Assert.Equal(1, finished);
		}
		finally
		{
			AdMediator.onInterstitialFinished -= onFinished;
		}
	}

	[Fact]
	public void FacebookLoginTakesOverTheGuestAndFindsItOnAnotherDevice()
	{
		LoginGuest();
		string guestId = PlayerPrefs.GetString("BigTimeUserID", "");
		string fbId = "fb-" + Guid.NewGuid().ToString("N");
		try
		{
			foreach (bool otherDevice in new[] { false, true })
			{
				if (otherDevice)
				{
					LoginGuest();
					Assert.NotEqual(guestId, PlayerPrefs.GetString("BigTimeUserID", ""));
				}
				AccessToken.CurrentAccessToken = new AccessToken("token-" + fbId, fbId);
				bool loggedIn = false;
				Await<Action>(h => NetworkCommunication.OnLoginGameFinished += h, h => NetworkCommunication.OnLoginGameFinished -= h, () => loggedIn = true,
					() => LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false), () => loggedIn);
				Assert.Equal(guestId, PlayerPrefs.GetString("BigTimeUserID", ""));
				Assert.Equal(1, PlayerPrefs.GetInt("BigTimeFacebookUser", 0));
				Assert.Equal(0, PlayerPrefs.GetInt("BigTimeGuestUser", 1));
			}
		}
		finally
		{
			AccessToken.CurrentAccessToken = null;
		}
	}

	[Fact]
	public void PushTokenIsSubmittedOnceThePlayerAgrees()
	{
		Popup popup = Foreground();
		LoginGuest();
		new GameObject("PushManager").AddComponent<PushManager>();
		Assert.True(StandInPlayer.RunUntil(() => popup.gameObject.activeSelf, FRAMES), "no permission popup");
		popup.button1.onClick.Invoke();
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimePushPopup", 0));

		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			NativeManager.Instance.OnRegisterAndroidPush("tok");
			Assert.Equal("tok", TALNETRO.PlayerProfile.notificationString);
			// The submission waits 10 s; the server's answer is logged by the success handler.
			StandInPlayer.RunSeconds(10.5f);
			Assert.True(StandInPlayer.RunUntil(() => log.ToString().Contains("type = SUBMIT_PUSH_INFO"), FRAMES), "push info not accepted");
		}
		finally
		{
			Console.SetOut(console);
		}
	}

	[Fact]
	public void KiipMomentWithoutRewardEndsTheDrawOffer()
	{
		Foreground();
		Constants.IS_DRAWING = true;
		PlayerPrefs.SetString("BigTimeWinnerFirstName", "Ann");
		GameObject offer = new GameObject("KiipOffer");
		GameObject glow = new GameObject("Glow");
		glow.transform.SetParent(offer.transform);
		TALNETRO.AnimationEvent animation = glow.AddComponent<TALNETRO.AnimationEvent>();
		StandInPlayer.Step();

		// The offer's animation calls SwitchScene; no moment is saved on the Kiip stand-in.
		animation.SwitchScene();
		StandInPlayer.Step();
		Assert.False(Constants.IS_DRAWING);
		Assert.False(PlayerPrefs.HasKey("BigTimeWinnerFirstName"));
		Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
		Assert.True(offer == null);
	}
}
