using UnityEngine;
using Facebook.Unity;

/// <summary>
/// The Facebook side of the platform: the session, inviting friends and sharing a score. The game
/// session itself goes through NetworkCommunication with the token of the Facebook session.
/// </summary>
public class FacebookManager
{
	private class Nested
	{
		static Nested()
		{
		}

		internal static readonly FacebookManager instance = new FacebookManager();
	}

	public static FacebookManager Instance { get { return Nested.instance; } }

	/// <summary>
	/// False while an invite is open; a scene load started meanwhile waits for it.
	/// </summary>
	public static bool IsInviteDone { get; set; } = true;

	/// <summary>
	/// Ends the Facebook session on the device; the game session is ended by the caller.
	/// </summary>
	public void CallFBLogout()
	{
		AccessToken.CurrentAccessToken = null;
	}

	/// <summary>
	/// The server refused the Facebook token (401). The Facebook session is ended; with relogin
	/// the player logs in with Facebook again, otherwise a popup says so and the player is logged
	/// out to the login choice.
	/// </summary>
	public void FBTokenExpiration(bool relogin)
	{
		CallFBLogout();
		ForegroundManager.Instance.HideLoader();
		if (relogin)
		{
			LoginManager.Instance.LoginUser(LOGIN_TYPE.FACEBOOK, null, false);
		}
		else
		{
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.FB_FAILED, Constants.GetSpecialInfo("facebook_failed"), null, null, (type) =>
			{
				NetworkCommunication.Instance.ForceLogout(PANEL.LOGIN_CHOICE);
			});
		}
	}

	/// <summary>
	/// The invite popup limited to 50 friends.
	/// </summary>
	public void Invite50Friends()
	{
		PopupInvite.LimitFriends = true;
		PopupInvite.Invite50 = true;
		PopupInvite.LimitNumber = 50;
		InviteYourFriends(true);
	}

	/// <summary>
	/// Opens the invite popup; IsInviteDone turns true when it closes. Without a Facebook session
	/// there is no one to invite: asked by the player (showFailure) a popup says so, an automatic
	/// invite just ends.
	/// </summary>
	public void InviteYourFriends(bool showFailure)
	{
		IsInviteDone = false;
		if (!FB.IsLoggedIn)
		{
			if (showFailure)
			{
				ForegroundManager.Instance.OpenPopupSpecial(POPUP.FB_FAILED, Constants.GetSpecialInfo("facebook_failed"), null, null, (type) =>
				{
					IsInviteDone = true;
				});
			}
			else
			{
				IsInviteDone = true;
			}
			return;
		}
		ForegroundManager.Instance.OpenStaticPopup(POPUP.INVITE_FRIENDS, () =>
		{
			IsInviteDone = true;
		});
	}

	/// <summary>
	/// Shares a post with a picture, text, title and link. Without a Facebook session a popup says
	/// the share failed.
	/// </summary>
	public void ShareUsOnFacebook(string picture, string description, string title, string link)
	{
		if (!FB.IsLoggedIn)
		{
			ForegroundManager.Instance.OpenPopupSpecial(POPUP.FB_FAILED, Constants.GetSpecialInfo("facebook_failed"));
			return;
		}
		FB.ShareLink(new System.Uri(link), title, description, new System.Uri(picture));
	}
}
