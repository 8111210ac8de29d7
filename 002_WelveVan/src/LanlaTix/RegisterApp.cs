using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Registers the device (its id is in the url) and stores the app id and app token the
	/// server hands out; every later request signs in with them.
	/// </summary>
	public class RegisterApp : BasicRequest
	{
		public RegisterApp(REST restType, string url, bool needToken = true) : base(restType, url, needToken)
		{
		}

		protected override void Initialize()
		{
			AddField("secret", GetSecret());
			AddField("platform", Constants.PLATFORM);
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				Dictionary<string, string> app = JsonConvert.DeserializeObject<Dictionary<string, string>>(_responseData);
				NetworkID.AppID = app["appId"];
				NetworkID.AppToken = app["appToken"];
			}
			base.ResponseStatus200();
		}
	}
}
