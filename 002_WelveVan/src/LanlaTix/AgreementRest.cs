using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Records that the user accepted the terms, with the birthday given.
	/// </summary>
	public class AgreementRest : TokenRequest
	{
		private string _birthday;

		public AgreementRest(REST restType, string url, string accessToken, string birthday, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
			_birthday = birthday;
		}

		protected override void Initialize()
		{
			base.Initialize();
			AddField("birthday", _birthday);
		}
	}
}
