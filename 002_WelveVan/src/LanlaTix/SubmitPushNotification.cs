/*
 * Sends the stored push token and the platform after the access token, and fails the call outright
 * when there is no internet.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Sends the device's push token for the logged-in user.
	/// </summary>
	public class SubmitPushNotification : TokenRequest
	{
		public SubmitPushNotification(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
		}

		protected override void Initialize()
		{
			// Runs first so that the access token is the first field, as TokenRequest requires.
			base.Initialize();
			AddField("pushToken", PlayerProfile.notificationString);
			AddField("platform", Constants.PLATFORM);
		}

		protected override void ResponseStatusNoInternet()
		{
			CallFailed();
		}
	}
}
