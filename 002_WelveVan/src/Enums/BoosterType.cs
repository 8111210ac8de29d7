/// <summary>
/// Booster families and tiers. NONE is 0: SharedAppData stores the type as an int and treats 0 as
/// no booster, and NetworkCommunication caches it in PlayerPrefs as an int. The server gets the
/// name (ToString), so names must stay as they are.
/// </summary>
public enum BoosterType
{
	NONE = 0,
	SUPER = 1,
	SUPER2X = 2,
	SUPER3X = 3,
	SUPER4X = 4,
	SUPER5X = 5,
	SUPER6X = 6,
	SUPER7X = 7,
	MEGA = 8,
	MEGA2X = 9,
	MEGA3X = 10,
	MEGA4X = 11,
	MEGA5X = 12,
	MEGA6X = 13,
	MEGA7X = 14,
	EPIC = 15,
	EPIC2X = 16,
	EPIC3X = 17,
	EPIC4X = 18,
	EPIC5X = 19,
	EPIC6X = 20,
	EPIC7X = 21
}
