/// <summary>
/// Ad networks the platform mediates.
/// </summary>
public enum AdProviders
{
	Flurry = 0,
	NativeX = 1,
	SuperSonicAds = 2
}
