using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Gets everything the client needs after login: a map of section name (events, adsdist,
	/// admed, pot, countdown, charities, summ, specialE, user) to data.
	/// </summary>
	public class GetUserInfoStart : TokenRequest
	{
		private string _eventType;

		public GetUserInfoStart(REST restType, string url, string eventType, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
			_eventType = eventType;
		}

		protected override void Initialize()
		{
			base.Initialize();
			AddField("eventType", _eventType);
		}
	}
}
