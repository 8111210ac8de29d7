using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	/// <summary>
	/// A ticket, bank or cash request: besides the access token it sends a hash of the user id,
	/// the values it changes and the salt.
	/// </summary>
	public abstract class HashedRequest : TokenRequest
	{
		private string _salt;

		private string _userId;

		protected HashedRequest(REST restType, string url, string accessToken, string salt, string userId, bool needToken) : base(restType, url, accessToken, needToken)
		{
			_salt = salt;
			_userId = userId;
		}

		protected void AddHash(string values)
		{
			AddField("hash", RequestHash.Get(_userId + values + _salt));
		}

		/// <summary>
		/// The amount moved, then the hash of it.
		/// </summary>
		protected void AddAmount(string amount)
		{
			AddField("amount", amount);
			AddHash(amount);
		}
	}
}
