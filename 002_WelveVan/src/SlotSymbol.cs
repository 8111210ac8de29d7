/*
 * Holds per-symbol data set by code and hidden from the Inspector: link state and position, wild
 * flag, clamp limits, symbol and reel indices.
 */
using UnityEngine;

public class SlotSymbol : MonoBehaviour {
    [HideInInspector]
    public bool linked;
    [HideInInspector]
    public LinkPosition linkPosition;
    [HideInInspector]
    public bool isWild;
    [HideInInspector]
    public int clampPerReel;
    [HideInInspector]
    public int clampTotal;
    [HideInInspector]
    public int symbolIndex;
    [HideInInspector]
    public bool perReelFrequency;
    [HideInInspector]
    public int reelIndex;
}
