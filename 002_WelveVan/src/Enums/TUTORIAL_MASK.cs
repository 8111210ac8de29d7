/// <summary>
/// The part of the top strip the first-time tutorial uncovers; NONE masks nothing.
/// </summary>
public enum TUTORIAL_MASK
{
	NONE = 0,
	TICKET,
	POT,
	CHARITY,
	HOME_BTN,
	BANK_BTN,
	CHARITY_BTN,
	WINRS_BTN
}
