using System.Security.Cryptography;
using System.Text;

/// <summary>
/// SHA-256 digests for request signing.
/// </summary>
public static class CryptoSHAHashHelper
{
	/// <summary>
	/// The SHA-256 of the text's UTF-8 bytes as 64 lower-case hex digits.
	/// </summary>
	public static string getHashSha256(string text)
	{
		byte[] hash;
		using (SHA256 sha = SHA256.Create())
		{
			hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
		}
		StringBuilder hex = new StringBuilder(hash.Length * 2);
		foreach (byte b in hash)
		{
			hex.Append(b.ToString("x2"));
		}
		return hex.ToString();
	}
}
