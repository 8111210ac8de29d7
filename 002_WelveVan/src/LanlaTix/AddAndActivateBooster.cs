using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// Adds a booster and starts it; the answer is a SimpleActBooster.
	/// </summary>
	public class AddAndActivateBooster : TokenRequest
	{
		private string _boosterType;

		public AddAndActivateBooster(REST restType, string url, string boosterType, string userId, string accessToken, bool needToken = true) : base(restType, url, accessToken, needToken)
		{
			_boosterType = boosterType;
		}

		protected override void Initialize()
		{
			base.Initialize();
			AddField("boosterName", _boosterType);
		}
	}
}
