/// <summary>
/// Build constants: the platform number sent to the server (Constants.PLATFORM) and the Resources
/// folder of the data files (dialog, character).
/// </summary>
public static class Constant
{
#if UNITY_IPHONE
	public const int PLATFORM = 1;
#else
	public const int PLATFORM = 2;
#endif

	public const string DATA_FILE_DIR = "TALNETRO/Data";
}
