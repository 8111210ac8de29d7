/// <summary>
/// Kinds of panel state compared with PanelManager.type. IN_PLAY is the state with no panel open,
/// which SceneManager checks as PANEL.NONE in the same place.
/// </summary>
public static class PANEL_TYPE
{
	public const PANEL IN_PLAY = PANEL.NONE;
}
