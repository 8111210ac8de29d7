using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Sends a diagnostic line to the server's trace log. Any status other than 200 fails it, so
	/// it never reports itself.
	/// </summary>
	public class RestBackup : NetworkRequest
	{
		private string _issue;

		public RestBackup(REST restType, string url, string issue, bool needToken = true) : base(restType, url, needToken)
		{
			_issue = issue;
		}

		protected override void Initialize()
		{
			AddField("issue", _issue);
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
