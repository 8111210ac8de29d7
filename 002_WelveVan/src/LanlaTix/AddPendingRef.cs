using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Records the friends the user invited, as names.
	/// </summary>
	public class AddPendingRef : TokenRequest
	{
		private string _nameAndLastNames;

		public AddPendingRef(REST restType, string url, string accessToken, string nameAndLastNames, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
			_nameAndLastNames = nameAndLastNames;
		}

		protected override void Initialize()
		{
			base.Initialize();
			AddField("names", _nameAndLastNames);
		}
	}
}
