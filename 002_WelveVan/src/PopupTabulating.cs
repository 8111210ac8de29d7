/// <summary>
/// "Tabulating tickets" notice shown around the draw. Close calls the callback and removes it.
/// </summary>
public class PopupTabulating : StaticPopup
{
}
