/// <summary>
/// Extra asset bundles of the platform (SceneManager.extraAssets): the dialog assets, read from
/// extraAssets[0], and the daily bonus scene, read from the second bundle.
/// </summary>
public enum ASSET
{
	DIALOG = 0,
	DAILY = 1
}
