using System.Security.Cryptography;
using System.Text;

namespace LanlaTix
{
	/// <summary>
	/// The MD5 check value, as lowercase hex, that ticket and bank requests send with their values
	/// and the salt.
	/// </summary>
	public static class RequestHash
	{
		public static string Get(string input)
		{
			MD5 md5Hasher = MD5.Create();
			byte[] hashed = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hashed.Length; i++)
			{
				sb.Append(hashed[i].ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
