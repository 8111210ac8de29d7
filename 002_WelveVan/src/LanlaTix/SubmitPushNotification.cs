using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Sends the device's push token for the logged-in user.
	/// </summary>
	public class SubmitPushNotification : NetworkRequest
	{
		private string _accessToken;

		public SubmitPushNotification(REST restType, string url, string accessToken, bool needToken = true) : base(restType, url, needToken)
		{
			_accessToken = accessToken;
		}

		protected override void Initialize()
		{
			AddField("accessToken", _accessToken);
			AddField("pushToken", PlayerProfile.notificationString);
			AddField("platform", Constants.PLATFORM);
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, false);
			}
		}

		protected override void ResponseStatus412()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}

		protected override void ResponseStatusFailed()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}
}
