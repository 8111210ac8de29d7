using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Sends a diagnostic line to the server's trace log. Any status other than 200 fails it, so
	/// it never reports itself.
	/// </summary>
	public class RestBackup : BasicRequest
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

		protected override void ResponseStatusNoInternet()
		{
			CallFailed();
		}
	}
}
