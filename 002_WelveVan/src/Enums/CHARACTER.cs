/// <summary>
/// The playable characters. The mini-games index their per-character arrays (11 entries) with
/// (int)PlayerProfile.currentCharacter in this order, and the name is shown in the popups.
/// </summary>
public enum CHARACTER
{
	Frendal = 0,
	Flora = 1,
	Boady = 2,
	George = 3,
	Ayce = 4,
	Luna = 5,
	Pops = 6,
	Celeste = 7,
	Phil = 8,
	Nolyc = 9,
	Doge = 10
}
