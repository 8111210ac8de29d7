using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using TALNETRO;
using Xunit;

/// <summary>
/// The top strip and the daily bonus against the server stand-in: the bonus claimed through the
/// daily button and the DailyBonus scene's machine, the draw countdown and pots read into the
/// strip, a whole draw on a short server cycle, and the offline strip's reconnect button logging
/// in again.
/// </summary>
public class StripTests : EngineTest
{
	static Camera MakeCamera(string name)
	{
		Camera camera = new GameObject(name).AddComponent<Camera>();
		camera.orthographic = true;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		return camera;
	}

	static GameObject Place(string name, float x, float y, bool collider = false)
	{
		GameObject go = collider ? new GameObject(name, typeof(BoxCollider)) : new GameObject(name);
		go.transform.position = new Vector3(x, y, 0f);
		return go;
	}

	static void Tap(Camera camera, GameObject target)
	{
		StandInPlayer.Click(camera.WorldToScreenPoint(target.transform.position));
	}

	/// <summary>The 3D daily button on the main menu, as the Main scene holds it.</summary>
	static DailyButton MakeDailyButton(Camera camera)
	{
		GameObject go = Place("DailyButton", 0f, 0f, true);
		go.SetActive(false);
		DailyButton button = go.AddComponent<DailyButton>();
		button.myCamera = camera;
		button.animator = go.AddComponent<Animator>();
		button.particle = new GameObject("Particle").AddComponent<ParticleSystem>();
		go.SetActive(true);
		return button;
	}

	/// <summary>The DailyBonus scene's objects that its control finds by name; the lid's object.</summary>
	static GameObject MakeDailyScene()
	{
		MakeCamera("Main Camera");
		new GameObject("unofficial_winner_burst_of_rays").AddComponent<Animator>();
		Place("PrizeAwardedPos", 0f, 1f);
		for (int n = 1; n <= 6; n++)
		{
			GameObject pod = Place("Pod_" + n + "_Base", n * 2f - 7f, -3f, true);
			new GameObject("Lid").transform.SetParent(pod.transform, false);
			Place("Light_Beam_0" + n, 0f, 0f);
			Place("Point_Pod_" + n, n * 2f - 7f, -2f);
		}
		foreach (string prize in new[] { "Booster_2X", "Booster_3X", "Booster_4X", "Ticket_250", "Ticket_500", "Ticket_1000" })
			Place(prize, 0f, -6f);
		DailyBonusInfo info = new GameObject("DailyBonusInfo").AddComponent<DailyBonusInfo>();
		info.animator = info.gameObject.AddComponent<Animator>();
		info.bonusImages = new SpriteRenderer[0];
		info.bonusText = new GameObject("Bonus").AddComponent<TextMesh>();
		info.multiplyText = new GameObject("Multiply").AddComponent<TextMesh>();
		info.prizeText = new GameObject("Prize").AddComponent<TextMesh>();
		GameObject top = Place("Daily_Bonus_Machine_Top", 0f, 3f, true);
		new GameObject("Daily_Bonus_Machine", typeof(Animation)).AddComponent<dailyBonusControl>();
		return top;
	}

	/// <summary>
	/// The strip's online view as the Foreground prefab holds it under the StripPanel: pot, charity
	/// and ticket sections with their animators, backgrounds and particle points, the texts, icons
	/// and buttons.
	/// </summary>
	static StripBtnOnline MakeStrip()
	{
		StripPanel panel = ForegroundManager.Instance.stripPanel;
		GameObject go = new GameObject("Online", typeof(Button));
		go.SetActive(false);
		go.transform.SetParent(panel.transform, false);
		Transform t = go.transform;
		StripBtnOnline strip = go.AddComponent<StripBtnOnline>();
		strip.bigtimeAnimator = Add<Animator>("BigTime", Child(t, "PotSection").transform);
		strip.bigtimeAnimator.gameObject.AddComponent<Image>();
		Child(strip.bigtimeAnimator.transform, "particlePot");
		strip.charityAnimator = Add<Animator>("Charity", Child(t, "CharitySection").transform);
		strip.charityAnimator.gameObject.AddComponent<Image>();
		Child(strip.charityAnimator.transform, "particleCharity");
		Image ticketBg = Add<Image>("TicketBg", Child(t, "TicketSection").transform);
		strip.ticketAnimator = Add<Animator>("TicketIcon", ticketBg.transform);
		Child(ticketBg.transform, "particleTicket");
		strip.potSize = Add<Text>("PotSize", t);
		strip.charityPotSize = Add<Text>("CharityPotSize", t);
		strip.ticketSize = Add<Text>("TicketSize", t);
		strip.nameText = Add<Text>("Name", t);
		strip.drawText = Add<Text>("DrawText", t);
		strip.CountDownLocalText = strip.drawText.gameObject.AddComponent<LocalizedTextUI>();
		strip.drawTextAnimator = strip.drawText.gameObject.AddComponent<Animator>();
		strip.levelSlider = Add<LevelSlider>("LevelSlider", t);
		strip.levelSlider.levelText = Add<Text>("Level", strip.levelSlider.transform);
		strip.pauseIcon = Child(t, "Pause");
		strip.homeIcon = Child(t, "Home");
		strip.infoIcon = Child(t, "Info");
		strip.glow = Child(t, "Glow");
		strip.exclamation = Child(t, "Exclamation");
		strip.noConnectionAlert1 = Child(t, "NoConnection1");
		strip.noConnectionAlert2 = Child(t, "NoConnection2");
		strip.ticketLock = Child(t, "TicketLock");
		strip.homeButton = Child(t, "HomeButton").transform;
		strip.talnetroButton = Child(t, "TalnetroButton").transform;
		strip.charityButton = Child(t, "CharityButton").transform;
		strip.bankButton = Child(t, "BankButton").transform;
		strip.freeButton = Child(t, "FreeButton").transform;
		strip.settingButton = Child(t, "SettingButton").transform;
		strip.overlay = Child(t, "Overlay").transform;
		strip.particleName = "TicketParticleTop";
		panel.Online = strip;
		go.SetActive(true);
		strip.InitStripPanel();
		return strip;
	}

	[Fact]
	public void StripShowsTheServersCountdownPotsAndTickets()
	{
		BootToMenu(true);
		bool added = false;
		Await<Action<string>>(h => NetworkCommunication.OnAddedCreditSucceed += h, h => NetworkCommunication.OnAddedCreditSucceed -= h, game => added = true,
			() => NetworkCommunication.Instance.AddCredit("DailyDeal", "user_daily_deal", 1), () => added);
		long tickets = UserInfo().currentCredit;
		Assert.True(tickets > 0);
		StripBtnOnline strip = MakeStrip();
		Assert.True(StandInPlayer.RunUntil(() => strip.drawText.text.StartsWith("Draw in"), 600), "no countdown: " + strip.drawText.text);

		// The server's draw is at the next UTC midnight, its pot the one the countdown names.
		LanlaTix.TimeToDraw draw = Constants.TIME_TO_DRAW;
		Assert.InRange(draw.timeLeftInSeconds, (DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds - 5, 86400);
		TimeSpan left = TimeSpan.FromSeconds(draw.timeLeftInSeconds);
		Assert.Equal(string.Format("Draw in {0:00}h {1:00}m {2:00}s", left.Hours, left.Minutes, left.Seconds), strip.drawText.text);
		Pot pot = Pots.Instance.CurrentPot;
		Assert.Equal(draw.potName, pot.PotId);
		Assert.True(pot.EndSize >= 1000);
		Assert.Equal("$" + pot.EndSize.AddCommas(), strip.potSize.text);
		Assert.Equal("$0", strip.charityPotSize.text);
		Assert.Equal(tickets.AddCommas(), strip.ticketSize.text);
	}

	/// <summary>Sets the server stand-in's draw cycle through its own route, as its start argument does.</summary>
	static void DrawCycle(long seconds)
	{
		using (HttpClient client = new HttpClient())
			Assert.True(client.PostAsync(ServerUrl + "/wgr/rest/standin/cycle/" + seconds, null).Result.IsSuccessStatusCode);
	}

	/// <summary>Steps frames as the clock runs (the strip counts the draw down in real time) until cond holds.</summary>
	static bool RunUntilInRealTime(Func<bool> cond, double seconds)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!cond() && DateTime.UtcNow < end)
		{
			StandInPlayer.Step();
			Thread.Sleep(5);
		}
		return cond();
	}

	[Fact]
	public void StripRunsAWholeDrawWithThePlayersTicketsToTheWinnerAndTheirKiipMoment()
	{
		DrawCycle(10);
		try
		{
			BootToMenu(true);
			bool added = false;
			Await<Action<string>>(h => NetworkCommunication.OnAddedCreditSucceed += h, h => NetworkCommunication.OnAddedCreditSucceed -= h, game => added = true,
				() => NetworkCommunication.Instance.AddCredit("DailyDeal", "user_daily_deal", 1), () => added);
			long tickets = UserInfo().currentCredit;
			Assert.InRange(tickets, 1, 999);
			StripBtnOnline strip = MakeStrip();
			string pot = strip.potSize.text;

			// The count ends after the server's draw: the announcement shows the player's tickets.
			Assert.True(RunUntilInRealTime(() => Constants.IS_ANNOUNCEMENT, 30), "no announcement: " + strip.drawText.text);
			Assert.Equal(tickets.AddCommas(), strip.ticketSize.text);

			// The announcement ends in the draw: the winner is read from the server and the vortex opens.
			Assert.True(RunUntilInRealTime(() => PanelManager.Instance.type == PANEL.TALNETRO_VORTEX, 30), "no winner: " + strip.drawText.text);
			Assert.Equal(tickets.AddCommas(), strip.ticketSize.text);
			Assert.Equal("Guest", PlayerPrefs.GetString("BigTimeWinnerFirstName"));
			Assert.Equal(pot, "$" + long.Parse(PlayerPrefs.GetString("BigTimeWinnerPrize")).AddCommas());

			// The vortex's Kiip offer: its animation calls SwitchScene, which picks the moment from the tickets.
			GameObject offer = new GameObject("KiipOffer");
			TALNETRO.AnimationEvent animation = Add<TALNETRO.AnimationEvent>("Glow", offer.transform);
			StandInPlayer.Step();
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				animation.SwitchScene();
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("Kiip: saveMoment ticket_1" + Environment.NewLine, log.ToString());
		}
		finally
		{
			DrawCycle(86400);
		}
	}

	[Fact]
	public void DailyBonusIsClaimedOnceThroughTheMachineAndRefusedTheSecondTime()
	{
		SceneManager shell = BootToMenu(true);
		long before = UserInfo().currentCredit;
		DailyButton button = MakeDailyButton(MakeCamera("MainCamera"));
		StandInPlayer.Run(2);
		Tap(button.myCamera, button.gameObject);
		Assert.True(StandInPlayer.RunUntil(() => shell.currentScene == SCENE.DAILY && UnityEngine.Object.FindObjectOfType<DailyScene>() != null, 120), "no daily scene");
		Assert.True(PlayerProfile.IsDailyViewed);
		LanlaTix.DailyInfo daily = Constants.DAILY_INFO.Value;

		// The machine: open the lid, pick the first pod, tap when the prize shows.
		GameObject top = MakeDailyScene();
		Camera camera = GameObject.Find("Main Camera").GetComponent<Camera>();
		StandInPlayer.Run(2);
		Tap(camera, top);
		Tap(camera, GameObject.Find("Pod_1_Base"));
		StandInPlayer.RunSeconds(1.2f);
		BoosterManager.Instance.ActiveBooster = null;
		Tap(camera, top);
		Assert.True(StandInPlayer.RunUntil(() => shell.currentScene == SCENE.MAIN && PanelManager.Instance.type == PANEL.GAME_SELECTION, 600), "did not leave the daily scene");

		if (daily.type == LanlaTix.DailyInfo.TYPE.CREDIT)
		{
			long tiers = daily.amount == 50 ? 1 : daily.amount == 100 ? 2 : 20;
			Assert.Equal(before + tiers * daily.multiplier * TicketEvent.Events["user_daily_deal"], UserInfo().currentCredit);
		}
		else
		{
			Assert.True(StandInPlayer.RunUntil(() => BoosterManager.Instance.ActiveBooster != null, 120), "no booster");
			Assert.Equal(new[] { BoosterType.SUPER, BoosterType.MEGA, BoosterType.EPIC }[daily.amount - 2], BoosterManager.Instance.ActiveBooster.Type);
		}

		// A stale client (the flag not yet synced) asks again the same day: the server refuses.
		long after = UserInfo().currentCredit;
		button = MakeDailyButton(MakeCamera("MainCamera"));
		PlayerProfile.IsDailyViewed = false;
		StandInPlayer.Run(2);
		Tap(button.myCamera, button.gameObject);
		Assert.True(StandInPlayer.RunUntil(() => PlayerProfile.IsDailyViewed, 120), "no refusal");
		StandInPlayer.Run(10);
		Assert.Equal(SCENE.MAIN, shell.currentScene);
		Assert.Null(Constants.DAILY_INFO);
		Assert.Equal(after, UserInfo().currentCredit);
	}
	[Fact]
	public void OfflineStripsReconnectButtonLogsTheGuestInAgainOnceTheServerIsBack()
	{
		BootToMenu(true);
		string user = PlayerPrefs.GetString("BigTimeUserID", "");
		GameObject go = new GameObject("Offline", typeof(Button));
		go.transform.SetParent(ForegroundManager.Instance.stripPanel.transform, false);
		StripBtnOffline offline = go.AddComponent<StripBtnOffline>();
		ForegroundManager.Instance.stripPanel.Offline = offline;

		// Offline, the session is dropped (logout keeps the app and the guest); a tap finds no network.
		Application.internetReachability = NetworkReachability.NotReachable;
		NetworkCommunication.Instance.ResetAllData();
		ForegroundManager.Instance.UpdateConnection(false);
		Assert.True(offline.gameObject.activeSelf);
		offline.Button.onClick.Invoke();
		StandInPlayer.Run(30);
		Assert.False(NetworkCommunication.Instance.registered);
		Assert.False(NetworkCommunication.Instance.isOnline);

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		offline.Button.onClick.Invoke();
		Assert.True(StandInPlayer.RunUntil(() => NetworkCommunication.Instance.registered && PlayerProfile.Name != "", 600), "not logged in again");
		Assert.True(NetworkCommunication.Instance.isOnline);
		Assert.Equal(user, PlayerPrefs.GetString("BigTimeUserID", ""));
		Assert.False(ForegroundManager.Instance.isLoading);
	}
}
