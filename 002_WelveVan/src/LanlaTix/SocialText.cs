using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets the text used when sharing the game.
	/// </summary>
	public class SocialText : NetworkRequest
	{
		private string _userId;

		public SocialText(REST restType, string url, string userId, bool needToken = true) : base(restType, url, needToken)
		{
			_userId = userId;
		}

		protected override void Initialize()
		{
			if (!string.IsNullOrEmpty(_userId))
				AddField("userId", _userId);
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
