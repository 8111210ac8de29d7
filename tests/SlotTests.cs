using System;
using System.Collections.Generic;
using Slot001;
using TALNETRO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The slot screen (Slot001.SlotUIManager over the Slot reel engine) driven through its own
/// buttons on the engine stand-in, its spins submitted to the running game server stand-in.
/// </summary>
public class SlotTests : EngineTest
{
	private static readonly int[] Zeros = { 0, 0, 0 };
	private static readonly int[] Twos = { 2, 2, 2 };
	private GameObject _screen;

	/// <summary>Bet 2 a line on 9 lines; every line shows 0 0 0 0 2: four 0s pay 20 times the bet a line.</summary>
	[Fact]
	public void SpinTakesTheBetAndPaysTheLineWinsByThePayTable()
	{
		SlotUIManager ui = Build(5000, Zeros, Zeros, Zeros, Zeros, Twos);
		ui.BetIncButton.onClick.Invoke();
		Assert.Equal("18", ui.BetTicket.text);

		ui.SpinButton.onClick.Invoke();
		Assert.Equal(SlotState.spinning, ui.Slot.state);
		Assert.Equal(5000 - 18, ui.Slot.refs.credits.totalCredits());
		Assert.Equal(-18, ScoreManager.Instance.GetQueuedScore("", "slot_winning_losing"));

		StandInPlayer.RunSeconds(5f);
		Assert.Equal(5000 - 18 + 9 * 20 * 2, ui.Slot.refs.credits.totalCredits());
		Assert.Equal(360, ScoreManager.Instance.GetQueuedScore("", "slot_winning_losing"));
		Assert.Equal("360", ui.WinTicket.text);
		Assert.Equal("5,342", ui.CurrentTicket.text);
		Assert.True(ui.SpinButton.interactable && ui.SpinButton.enabled);
	}

	/// <summary>13 tickets pay for one 9-ticket spin; the next spin, by hand or by auto spin, is refused.</summary>
	[Fact]
	public void SpinWithoutEnoughTicketsIsRefusedAndStopsAutoSpin()
	{
		SlotUIManager ui = Build(13, Twos, Twos, Twos, Twos, Twos);
		ui.SpinButton.onClick.Invoke();
		StandInPlayer.RunSeconds(5f);
		Assert.Equal(4, ui.Slot.refs.credits.totalCredits());

		ui.SpinButton.onClick.Invoke();
		Assert.Equal(SlotState.ready, ui.Slot.state);
		Assert.Equal(4, ui.Slot.refs.credits.totalCredits());
		Assert.Single(OfflineCache.Instance.Data.QueueCredits);

		StartAutoSpin(ui, 10);
		Assert.Equal(SlotState.ready, ui.Slot.state);
		Assert.Equal(0, ui.AutoSpinBtn.Spincount);
		Assert.True(ui.SpinButton.interactable && ui.SpinButton.enabled && ui.HomeButton.enabled);
		Assert.Single(OfflineCache.Instance.Data.QueueCredits);
	}

	/// <summary>
	/// A line of 0 0 0 1 2 matches set 0 three times (5) and set 1 four times (4): it pays 5 once,
	/// not both, and showing the wins again cycle after cycle pays nothing more.
	/// </summary>
	[Fact]
	public void WinningLineIsPaidOnceByItsBestSet()
	{
		SlotUIManager ui = Build(1000, Zeros, Zeros, Zeros, new[] { 1, 1, 1 }, Twos);
		int cycles = 0;
		Action<int> counted = n => cycles = n;
		Slot.OnWinDisplayedCycle += counted;
		try
		{
			ui.SpinButton.onClick.Invoke();
			StandInPlayer.RunSeconds(40f);
		}
		finally
		{
			Slot.OnWinDisplayedCycle -= counted;
		}
		Assert.True(cycles >= 3, "win lines shown " + cycles + " cycles");
		Assert.Equal(SlotState.playingwins, ui.Slot.state);
		Assert.Equal(1000 - 9 + 9 * 5, ui.Slot.refs.credits.totalCredits());
		Assert.Equal(new[] { "-9", "45" }, OfflineCache.Instance.Data.QueueCredits.ConvertAll(e => e.Split('|')[1]));
	}

	/// <summary>Auto spin 10 on reels that never win: ten spins, ten bets, then the button is Auto Spin again.</summary>
	[Fact]
	public void AutoSpinStopsAfterItsCount()
	{
		SlotUIManager ui = Build(1000, Twos, Twos, Twos, Twos, Twos);
		int spins = 0;
		Action<int, int, bool> counted = (won, lines, bonus) => spins++;
		Slot.OnSpinDoneWithBonus += counted;
		try
		{
			StartAutoSpin(ui, 10);
			StandInPlayer.RunSeconds(30f);
		}
		finally
		{
			Slot.OnSpinDoneWithBonus -= counted;
		}
		Assert.Equal(10, spins);
		Assert.Equal(1000 - 10 * 9, ui.Slot.refs.credits.totalCredits());
		Assert.Equal(10, OfflineCache.Instance.Data.QueueCredits.Count);
		Assert.Equal(0, ui.AutoSpinBtn.Spincount);
		Assert.True(ui.SpinButton.interactable && ui.AutoSpinBtn.enabled);
	}

	/// <summary>Auto spin stopped while a paid win shows: no further spin, no further bet.</summary>
	[Fact]
	public void AutoSpinStoppedDuringTheWinsPauseSpinsNoMore()
	{
		SlotUIManager ui = Build(1000, Zeros, Zeros, Zeros, Zeros, Twos);
		int spins = 0;
		Action<int, int, bool> counted = (won, lines, bonus) => spins++;
		Slot.OnSpinDoneWithBonus += counted;
		try
		{
			StartAutoSpin(ui, 10);
			Assert.True(StandInPlayer.RunUntil(() => spins == 1, 600));
			StandInPlayer.RunSeconds(1f);
			ui.AutoSpinBtn.onClick.Invoke();
			StandInPlayer.RunSeconds(10f);
		}
		finally
		{
			Slot.OnSpinDoneWithBonus -= counted;
		}
		Assert.Equal(1, spins);
		Assert.Equal(1000 - 9 + 9 * 20, ui.Slot.refs.credits.totalCredits());
	}

	/// <summary>The help opens on its first page with the pay tables and turns a page every 5 s, a tap holding it.</summary>
	[Fact]
	public void HelpShowsThePayTablesAndTurnsItsPages()
	{
		SlotUIManager ui = Build(1000, Twos, Twos, Twos, Twos, Twos);
		ui.HelpButton.onClick.Invoke();
		Assert.True(ui.Help.gameObject.activeSelf);
		PayObject[] pays = ui.Help.HelpPages[0].PayObjects;
		Func<PayObject, string> shown = pay => string.Join(" ", Array.ConvertAll(pay.PayLineInfos, l => l.PayIndex.text + ":" + l.PayAmount.text));
		Assert.Equal("3:5x 4:20x 5:100x", shown(pays[0]));
		Assert.Equal("3:2x 4:4x 5:8x", shown(pays[1]));
		Assert.True(ui.Help.ScrollSnap.dots.items[0].activeSelf);

		StandInPlayer.RunSeconds(5.1f);
		Assert.Equal(1, ui.Help.CurrentPageIndex);
		Assert.True(ui.Help.ScrollSnap.dots.items[1].activeSelf);
		Assert.False(ui.Help.ScrollSnap.dots.items[0].activeSelf);
		StandInPlayer.RunSeconds(4f);
		StandInPlayer.Click(Vector3.zero);
		StandInPlayer.RunSeconds(4f);
		Assert.Equal(1, ui.Help.CurrentPageIndex);
		StandInPlayer.RunSeconds(1.2f);
		Assert.Equal(0, ui.Help.CurrentPageIndex);
	}

	public override void Dispose()
	{
		// The screen's handlers on the static slot, ad and score events go with OnDisable.
		if (_screen != null)
		{
			_screen.SetActive(false);
		}
		base.Dispose();
	}

	/// <summary>Picks count on the auto spin popup (its close animation stood in) and presses Spin.</summary>
	private static void StartAutoSpin(SlotUIManager ui, int count)
	{
		ui.AutoSpinBtn.onClick.Invoke();
		ui.AutoSpinObj.AutoSpinAnimator.Play("Closed");
		ui.AutoSpinObj.Button10.onClick.Invoke();
		StandInPlayer.Run(3);
		Assert.Equal(count, ui.AutoSpinBtn.Spincount);
		ui.SpinButton.onClick.Invoke();
	}

	/// <summary>
	/// The slot screen as its scene holds it, with credits in the player's profile; reels are the
	/// strips of each reel, nine lines across the rows, set 0 = symbol 0, set 1 = symbols 0 and 1.
	/// The help has two pages (a dot each) of two pay tables of three lines.
	/// </summary>
	private SlotUIManager Build(long tickets, params int[][] reels)
	{
		Assert.NotNull(ServerUrl);
		UnityEngine.Random.InitState(19);
		Idle();
		ScoreManager.Instance.ResetQueueCredit();
		OfflineCache.Instance.Data.QueueCredits = new List<string>();
		PlayerProfile.DrawPoints = Encryption.Encrypt("ENCRYPTION_KEY", "ENCRYPTION_SALT", tickets);
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		GameObject root = _screen = new GameObject("Slot001");
		root.SetActive(false);
		Slot slot = Child(root.transform, "Slot").AddComponent<Slot>();
		slot.reels = new List<int[]>(reels);
		slot.lines = new List<int[]>();
		for (int i = 0; i < 9; i++)
		{
			slot.lines.Add(new[] { i % 3, i % 3, i % 3, i % 3, i % 3 });
		}
		slot.symbolSets = new List<int[]> { new[] { 0 }, new[] { 0, 1 } };
		slot.setPays = new List<PaysWrapper> { new PaysWrapper { pays = new List<int> { 0, 0, 5, 20, 100 } }, new PaysWrapper { pays = new List<int> { 0, 0, 2, 4, 8 } } };
		Child(root.transform, "EmitterManager").AddComponent<EmitterManager>();
		SlotUIManager ui = Child(root.transform, "SlotUIManager").AddComponent<SlotUIManager>();
		Transform t = ui.transform;
		Func<string, Transform, Button> button = (name, parent) => Child(parent, name).AddComponent<Button>();
		Func<string, Text> text = name => Child(t, name).AddComponent<Text>();
		ui.SpinButton = button("Spin", t);
		ui.BetIncButton = button("BetInc", t);
		ui.BetDecButton = button("BetDec", t);
		ui.HomeButton = button("Home", t);
		ui.HelpButton = button("Help", t);
		ui.AutoSpinBtn = Child(t, "AutoSpinBtn").AddComponent<AutoSpinButton>();
		ButtonParams labels = ui.AutoSpinBtn.GetComponent<ButtonParams>();
		labels.SpinText = text("SpinText");
		labels.CountText = text("CountText");
		ui.AutoSpinObj = Child(t, "AutoSpin").AddComponent<AutoSpin>();
		ui.AutoSpinObj.AutoSpinAnimator = ui.AutoSpinObj.gameObject.AddComponent<Animator>();
		ui.AutoSpinObj.Button10 = button("Button10", ui.AutoSpinObj.transform);
		ui.AutoSpinObj.Button25 = button("Button25", ui.AutoSpinObj.transform);
		ui.AutoSpinObj.Button50 = button("Button50", ui.AutoSpinObj.transform);
		ui.AutoSpinObj.Button100 = button("Button100", ui.AutoSpinObj.transform);
		ui.BigWin = Child(t, "BigWin").AddComponent<BigWinPopup>();
		ui.CurrentTicket = text("CurrentTicket");
		ui.CurrentTicket.gameObject.AddComponent<Animator>();
		ui.WinTicket = text("WinTicket");
		ui.WinTicket.gameObject.AddComponent<Animator>();
		ui.BetTicket = text("BetTicket");
		ui.Help = Child(t, "Help").AddComponent<HelpPanel>();
		ui.Help.ScrollSnap = ui.Help.gameObject.AddComponent<ScrollRectSnap>();
		ui.Help.ScrollSnap.pages = new ScrollContent[0];
		ui.Help.ScrollSnap.dots.items = new[] { Child(t, "Dot0"), Child(t, "Dot1") };
		for (int p = 0; p < 2; p++)
		{
			GameObject page = Child(ui.Help.transform, "Page" + p, typeof(HelpPage));
			for (int o = 0; o < 2; o++)
			{
				GameObject pay = Child(page, "Pay" + o, typeof(PayObject));
				for (int l = 0; l < 3; l++)
				{
					Transform line = Child(pay, "Line" + l).transform;
					Add<Text>("index", line);
					Add<Text>("amount", line);
					line.gameObject.AddComponent<PayLineInfo>();
				}
			}
		}
		ui.Bonus = Child(t, "Bonus").AddComponent<BonusPanel>();
		ui.Bonus.MaskBackgrounds = new GameObject[0];
		ui.Bonus.MainBackground = Child(ui.Bonus.transform, "MainBackground").AddComponent<ZoomBlurSprite>();
		ui.Bonus.PickAShip = Child(ui.Bonus.transform, "PickAShip");
		ui.CurrentTicketPos = Child(t, "CurrentTicketPos").transform;
		ui.WinTicketPos = Child(t, "WinTicketPos").transform;
		root.SetActive(true);
		StandInPlayer.Run(2);
		ui.HelpButton.onClick.Invoke();
		return ui;
	}
}
