using UnityEngine;

/// <summary>
/// Invite-friends popup. The shells set its limits before opening it.
/// </summary>
public class PopupInvite : StaticPopup
{
	public static bool LimitFriends;
	public static bool Invite50;
	public static int LimitNumber;
}
