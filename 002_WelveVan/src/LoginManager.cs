using System;
using UnityEngine;

/// <summary>
/// Logs the app (the device) and the player in through NetworkCommunication and remembers how the
/// player logged in.
/// </summary>
public class LoginManager
{
	private Action _onAppLoggedIn;

	private class Nested
	{
		static Nested()
		{
		}

		internal static readonly LoginManager instance = new LoginManager();
	}

	public static LoginManager Instance { get { return Nested.instance; } }

	public LOGIN_TYPE loginType { get; set; }

	/// <summary>
	/// Set once the player has agreed to the terms in this run (or the shared account says so).
	/// </summary>
	public bool AgreementComplete { get; set; }

	/// <summary>
	/// Registers the device with the server (app id and app token) and then runs the callback.
	/// With isCache an app already registered on this device is used as it is. The callback does
	/// not run when the registration fails; NetworkCommunication handles that failure.
	/// </summary>
	public void LoginApp(Action callback, bool isCache = false)
	{
		if (isCache && PlayerPrefs.GetString("BigTimeAppID", string.Empty) != string.Empty && PlayerPrefs.GetString("BigTimeAppToken", string.Empty) != string.Empty)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}
		_onAppLoggedIn = callback;
		NetworkCommunication.OnLoginAppFinished -= OnLoginAppFinished;
		NetworkCommunication.OnLoginAppFinished += OnLoginAppFinished;
		NetworkCommunication.Instance.RegisterApp();
	}

	private void OnLoginAppFinished()
	{
		NetworkCommunication.OnLoginAppFinished -= OnLoginAppFinished;
		Action callback = _onAppLoggedIn;
		_onAppLoggedIn = null;
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// isCache restores the stored session without a request (OnLoginGameFinished follows at
	/// once); it holds only while offline, so once the connection is back the login goes to the
	/// server. An email login with no address in info uses the stored address and password.
	/// Facebook logs in with the token of the Facebook session. REGISTER_EMAIL only sets the type:
	/// the registration form sends its own request. An app with no app token is registered first.
	/// </summary>
	public void LoginUser(LOGIN_TYPE type, EmailInfo info, bool isCache)
	{
		if (PlayerPrefs.GetString("BigTimeAppToken", string.Empty) == string.Empty)
		{
			LoginApp(() => LoginUser(type, info, isCache));
			return;
		}
		loginType = type;
		bool fromCache = isCache && !NetworkCommunication.Instance.isOnline;
		switch (type)
		{
			case LOGIN_TYPE.GUEST:
				NetworkCommunication.Instance.LoginWithGuest(fromCache);
				break;
			case LOGIN_TYPE.FACEBOOK:
				NetworkCommunication.Instance.LoginWithFacebook(fromCache);
				break;
			case LOGIN_TYPE.EMAIL:
				string email = info != null ? info.email : string.Empty;
				string password = info != null ? info.password : string.Empty;
				if (string.IsNullOrEmpty(email))
				{
					email = PlayerPrefs.GetString("BigTimeEmail", string.Empty);
					password = TALNETRO.Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", PlayerPrefs.GetString("BigTimePassword", string.Empty));
				}
				NetworkCommunication.Instance.LoginWithEmail(email, password, fromCache);
				break;
		}
	}
}
