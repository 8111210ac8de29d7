/// <summary>
/// Older name of BoosterType, still compared with Booster.Type: its values are BoosterType values.
/// </summary>
public static class BOOSTER
{
	public const BoosterType NONE = BoosterType.NONE;
}
