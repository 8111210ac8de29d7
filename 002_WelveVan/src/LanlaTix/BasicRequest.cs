using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// The answer handling most requests share: code 0 passes the data to OnCallSucceed, any
	/// other code and a 412 that NetworkRequest does not handle itself are refused, and an
	/// unknown status fails. A request that sends no fields of its own needs no Initialize.
	/// </summary>
	public abstract class BasicRequest : NetworkRequest
	{
		protected BasicRequest(REST restType, string url, bool needToken) : base(restType, url, needToken)
		{
		}

		protected override void Initialize()
		{
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				CallSucceed(_responseData);
			}
			else
			{
				ResponseRefused();
			}
		}

		protected override void ResponseStatus412()
		{
			ResponseRefused();
		}

		protected override void ResponseStatusFailed()
		{
			CallFailed();
		}

		/// <summary>
		/// A 200 with a code other than 0, or a 412 with a code NetworkRequest leaves to the request.
		/// </summary>
		protected virtual void ResponseRefused()
		{
			CallFailed();
		}

		protected void CallSucceed(string data)
		{
			if (OnCallSucceed != null)
				OnCallSucceed(_restType, data);
		}

		protected void CallFailed()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
	}
}
