using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reel engine of the slot screen. spin takes the bet from refs.credits, the reels stop on random
/// positions after spinTime (one reel every reelStopDelay), each played line pays left to right by
/// the pay table of its best symbol set, and the wins are added to the credits. Then
/// OnSpinDoneWithBonus is raised and, when something was won, the wins are shown one line at a
/// time in cycles (OnLineWinDisplayed, OnBeginDelayBetweenLineWinDisplayed, and
/// OnWinDisplayedCycle after each full cycle) until the next spin.
/// </summary>
public class Slot : MonoBehaviour
{
	/// <summary>Raised after each full cycle of win lines with the number of cycles shown so far.</summary>
	public static event Action<int> OnWinDisplayedCycle;
	/// <summary>Raised when the reels have stopped: total won, lines won, bonus won.</summary>
	public static event Action<int, int, bool> OnSpinDoneWithBonus;
	/// <summary>Raised when a win starts showing; the flag is true during the first cycle.</summary>
	public static event Action<SlotWinData, bool> OnLineWinDisplayed;
	/// <summary>Raised when a win stops showing, before the pause to the next one.</summary>
	public static event Action<SlotWinData> OnBeginDelayBetweenLineWinDisplayed;

	/// <summary>Reel strips: the symbol indices of each reel, top to bottom, wrapping around.</summary>
	public List<int[]> reels = new List<int[]>();
	/// <summary>Rows shown of each reel.</summary>
	public int rows = 3;
	/// <summary>Pay lines: the row of each reel a line crosses.</summary>
	public List<int[]> lines = new List<int[]>();
	/// <summary>Symbol sets: the symbol indices that pay together.</summary>
	public List<int[]> symbolSets = new List<int[]>();
	/// <summary>Pay table of each symbol set, in the order of symbolSets.</summary>
	public List<PaysWrapper> setPays = new List<PaysWrapper>();
	/// <summary>Symbol that stands for any other on a line; -1 for none.</summary>
	public int wildSymbol = -1;
	/// <summary>Symbol that wins the bonus when bonusSymbolCount of it are shown anywhere; -1 for none.</summary>
	public int bonusSymbol = -1;
	public int bonusSymbolCount = 3;

	public float spinTime = 1f;
	public float reelStopDelay = 0.2f;
	public float lineWinDisplayTime = 1f;
	public float delayBetweenLineWins = 0.25f;

	public SlotRefs refs = new SlotRefs();

	private SlotState _state = SlotState.ready;
	private bool _stopNow;
	private int[] _stops = new int[0];
	private readonly List<SlotWinData> _wins = new List<SlotWinData>();
	private Coroutine _winsRoutine;

	public SlotState state
	{
		get { return _state; }
	}

	/// <summary>
	/// Starts a spin when ready or showing wins; a free spin takes no bet. Called while spinning,
	/// it stops the reels at once.
	/// </summary>
	public void spin(bool free)
	{
		if (_state == SlotState.spinning)
		{
			_stopNow = true;
			return;
		}

		if (!free)
		{
			if (refs.credits.totalCredits() < refs.credits.totalBet())
			{
				return;
			}
			refs.credits.setCredits(refs.credits.totalCredits() - refs.credits.totalBet());
		}

		if (_winsRoutine != null)
		{
			StopCoroutine(_winsRoutine);
			_winsRoutine = null;
		}
		_wins.Clear();
		_stopNow = false;
		_state = SlotState.spinning;

		_stops = new int[reels.Count];
		for (int i = 0; i < reels.Count; i++)
		{
			_stops[i] = UnityEngine.Random.Range(0, reels[i].Length);
		}
		StartCoroutine(SpinReels());
	}

	private IEnumerator SpinReels()
	{
		float duration = spinTime + Mathf.Max(0, reels.Count - 1) * reelStopDelay;
		float elapsed = 0f;
		while (elapsed < duration && !_stopNow)
		{
			yield return null;
			elapsed += Time.deltaTime;
		}

		int totalWon = 0;
		int linesWon = 0;
		CheckLines(ref totalWon, ref linesWon);
		bool bonusWon = CheckBonus();

		refs.credits.setCredits(refs.credits.totalCredits() + totalWon);
		_state = _wins.Count > 0 ? SlotState.playingwins : SlotState.ready;

		if (OnSpinDoneWithBonus != null)
		{
			OnSpinDoneWithBonus(totalWon, linesWon, bonusWon);
		}

		// A handler may already have started the next spin.
		if (_state == SlotState.playingwins)
		{
			_winsRoutine = StartCoroutine(PlayWins());
		}
	}

	/// <summary>Symbol shown on a reel at a row, counted from the reel's stop.</summary>
	private int SymbolAt(int reel, int row)
	{
		int[] strip = reels[reel];
		return strip[(_stops[reel] + row) % strip.Length];
	}

	/// <summary>
	/// Each played line pays once, by the set that pays it most: matching symbols (or wilds) in a
	/// row from the first reel, times the bet per line.
	/// </summary>
	private void CheckLines(ref int totalWon, ref int linesWon)
	{
		int played = Mathf.Min(refs.credits.linesPlayed, lines.Count);
		for (int l = 0; l < played; l++)
		{
			int[] line = lines[l];
			SlotWinData best = null;
			for (int s = 0; s < symbolSets.Count && s < setPays.Count; s++)
			{
				int matches = 0;
				while (matches < reels.Count && matches < line.Length)
				{
					int symbol = SymbolAt(matches, line[matches]);
					if (symbol != wildSymbol && Array.IndexOf(symbolSets[s], symbol) < 0)
					{
						break;
					}
					matches++;
				}

				List<int> pays = setPays[s].pays;
				if (matches == 0 || matches > pays.Count)
				{
					continue;
				}
				int paid = pays[matches - 1] * refs.credits.betPerLine;
				if (paid > 0 && (best == null || paid > best.paid))
				{
					best = new SlotWinData { lineNumber = l, paid = paid };
				}
			}

			if (best != null)
			{
				_wins.Add(best);
				totalWon += best.paid;
				linesWon++;
			}
		}
	}

	/// <summary>The bonus counts bonus symbols anywhere on the reels; it pays nothing itself.</summary>
	private bool CheckBonus()
	{
		if (bonusSymbol < 0)
		{
			return false;
		}
		int count = 0;
		for (int r = 0; r < reels.Count; r++)
		{
			for (int row = 0; row < rows; row++)
			{
				if (SymbolAt(r, row) == bonusSymbol)
				{
					count++;
				}
			}
		}
		if (count < bonusSymbolCount)
		{
			return false;
		}
		_wins.Add(new SlotWinData { lineNumber = -1, paid = 0 });
		return true;
	}

	private IEnumerator PlayWins()
	{
		SlotWinData[] wins = _wins.ToArray();
		int cycle = 0;
		while (true)
		{
			for (int i = 0; i < wins.Length; i++)
			{
				if (OnLineWinDisplayed != null)
				{
					OnLineWinDisplayed(wins[i], cycle == 0);
				}
				if (_state != SlotState.playingwins)
				{
					yield break;
				}
				yield return new WaitForSeconds(lineWinDisplayTime);

				if (OnBeginDelayBetweenLineWinDisplayed != null)
				{
					OnBeginDelayBetweenLineWinDisplayed(wins[i]);
				}
				if (_state != SlotState.playingwins)
				{
					yield break;
				}
				yield return new WaitForSeconds(delayBetweenLineWins);
			}

			cycle++;
			if (OnWinDisplayedCycle != null)
			{
				OnWinDisplayedCycle(cycle);
			}
			if (_state != SlotState.playingwins)
			{
				yield break;
			}
		}
	}
}
