// Stands in for the MD5Core class bundled with Unity projects: hands on to System.Security.Cryptography.MD5.
using System;
using System.Security.Cryptography;
using System.Text;

public static class MD5Core
{
	/// <summary>
	/// MD5 of the UTF-8 bytes of input as 32 upper-case hex digits without dashes, as MD5Core gives it.
	/// </summary>
	public static string GetHashString(string input)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
	}
}
