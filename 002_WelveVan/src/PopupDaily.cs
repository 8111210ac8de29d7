/// <summary>
/// Daily bonus popup; isCountDown tells the caller whether the bonus was still counting down
/// when the popup closed.
/// </summary>
public class PopupDaily : StaticPopup
{
	public bool isCountDown;
}
