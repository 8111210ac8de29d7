using System;
using System.Collections.Generic;
using TALNETRO;
using UnityEngine;
using Xunit;

/// <summary>
/// The free-stuff panel's app reward (OffersPanelContent, PlatformOfferRewardsManager) through the
/// server stand-in, and the cross-app shared store (PlatformSharedDataManager, SharedAppData).
/// </summary>
public class FreeStuffTests : EngineTest
{
	/// <summary>The scene's free-stuff panel: the offers list with a Double Double offer button.</summary>
	static NewGameRewardButton FreeStuffPanel()
	{
		GameObject canvas = new GameObject("Canvas");
		GameObject panel = new GameObject("FreeStuff");
		panel.transform.SetParent(canvas.transform);
		panel.SetActive(false);
		Set(panel.AddComponent<Panel>(), "_panelType", PANEL.FREE_STUFF);
		GameObject list = new GameObject("Offers");
		list.AddComponent<RectTransform>();
		list.transform.SetParent(panel.transform);
		GameObject button = new GameObject("DoubleDouble");
		button.transform.SetParent(list.transform);
		NewGameRewardButton offer = button.AddComponent<NewGameRewardButton>();
		offer.ButtonType = FreeButton.TYPE.GAME_REWARD;
		offer.RewardType = PlatformOfferRewardsManager.REWARDTYPE.OPEN_DOUBLEDOUBLE;
		list.AddComponent<OffersPanelContent>().freeButtons = new FreeButton[] { offer };
		return offer;
	}

	static long DrawPoints()
	{
		return Encryption.DecryptLong("k", "s", PlayerProfile.DrawPoints);
	}

	/// <summary>Opens the free-stuff panel from another panel; true when it offers the app reward.</summary>
	static bool OpenFreeStuff(Popup popup)
	{
		PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
		StandInPlayer.Run(2);
		PanelManager.Instance.OpenPanel(PANEL.FREE_STUFF);
		StandInPlayer.Run(30);
		return popup.gameObject.activeSelf && popup.type == POPUP.TICKET_EARNED;
	}

	/// <summary>Takes the reward popup and steps until the credit has been judged.</summary>
	static void TakeReward(Popup popup)
	{
		popup.ClickButton1();
		Assert.True(StandInPlayer.RunUntil(() => !PlatformSharedDataManager.Instance.PlayerAttemptingToGetBonusReward, FRAMES), "reward not judged");
	}

	[Fact]
	public void AppRewardIsGrantedOnceThroughTheServer()
	{
		Popup popup = Foreground();
		LoginGuest();
		NetworkCommunication.Instance.GetUserStart();
		NewGameRewardButton offer = FreeStuffPanel();
		long before = UserInfo().currentCredit;
		Assert.Equal(0, before);
		long drawBefore = DrawPoints();
		Assert.Equal(500, Constants.APP_BONUS_CREDIT);

		// First time: user_bonus_sp01 is credited and the client adds the same to its tickets.
		Assert.True(OpenFreeStuff(popup), "no reward popup");
		Assert.True(offer.gameObject.activeSelf);
		TakeReward(popup);
		Assert.Equal(new List<int> { 1 }, PlatformOfferRewardsManager.Instance.getReceivedTicketList());
		Assert.Equal(before + 500, UserInfo().currentCredit);
		Assert.Equal(drawBefore + 500, DrawPoints());

		// Not offered again.
		Assert.False(OpenFreeStuff(popup));

		// A client that lost its list asks again: the server adds nothing, the client only records it.
		UnityEngine.Object.Destroy(PlatformOfferRewardsManager.Instance.gameObject);
		PlayerPrefs.DeleteKey("BT_RGTickets");
		StandInPlayer.Step();
		Assert.True(OpenFreeStuff(popup), "no reward popup on the fresh client");
		TakeReward(popup);
		Assert.Equal(new List<int> { 1 }, PlatformOfferRewardsManager.Instance.getReceivedTicketList());
		Assert.Equal(before + 500, UserInfo().currentCredit);
		Assert.Equal(drawBefore + 500, DrawPoints());
	}

	[Fact]
	public void SharedStoreLogsTheNextAppInAndCarriesTheChallenges()
	{
		// MainScene.Start makes the store before any login.
		Assert.False(PlatformSharedDataManager.Instance.AutomaticallyLogInCurrentUser());
		StandInPlayer.Step();
		LoginGuest();
		// The store logs in an email or Facebook user, not a guest: the guest registers an email.
		LoginManager.Instance.LoginUser(LOGIN_TYPE.REGISTER_EMAIL, null, false);
		NetworkCommunication.Instance.RegisterWithEmail("Ann", "Lee", Guid.NewGuid().ToString("N") + "@test", "secret");
		Assert.True(StandInPlayer.RunUntil(() => LoginManager.Instance.loginType == LOGIN_TYPE.EMAIL, FRAMES), "not registered");
		string userId = PlayerPrefs.GetString("BigTimeUserID", string.Empty);
		UserInfo();
		SceneManager.Instance.SetChallenge(new Dictionary<string, int> { { "DynamicDash-Challenge", 2 }, { "GustyGrove-Challenge", 1 } });
		StandInPlayer.Step();
		StandInPlayer.Pause(true);
		Assert.Empty(StandInPlayer.Errors);

		// Another of the maker's apps, booted as the host boots: its first scene holds the store,
		// which reads the shared file before the main scene looks for a user, and it logs that user
		// in. A shared challenge count only raises the server's.
		string dataPath = Application.persistentDataPath;
		StandInPlayer.Reset();
		Application.persistentDataPath = dataPath;
		SceneManager shell = FirstScene(new GameInfo[0]);
		new GameObject("PlatformSharedDataManager").AddComponent<PlatformSharedDataManager>();
		Assert.True(StandInPlayer.RunUntil(() => PanelManager.Instance.type == PANEL.FIRST_TUTORIAL || PanelManager.Instance.type == PANEL.GAME_SELECTION, 600), "not logged in");
		Assert.Equal(userId, PlayerPrefs.GetString("BigTimeUserID", string.Empty));
		shell.SetChallenge(new Dictionary<string, int> { { "DynamicDash-Challenge", 0 }, { "GustyGrove-Challenge", 4 } });
		Assert.Equal(2, shell.Challenges["DynamicDash-Challenge"]);
		Assert.Equal(4, shell.Challenges["GustyGrove-Challenge"]);
	}
}
