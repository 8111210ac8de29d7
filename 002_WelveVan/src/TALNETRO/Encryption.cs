using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace TALNETRO
{
	/// <summary>
	/// Keeps values as encrypted text (AES, a fresh IV per value, Base64). A value is stored as its
	/// invariant text, so it can be read back with any Decrypt method whose type can parse it; text
	/// that cannot be decrypted or parsed gives the type's empty value (0 or "").
	/// The callers pass placeholder key and salt strings that differ between files for one and the
	/// same stored value (PlayerProfile.DrawPoints is written under three pairs and read under
	/// five), so the AES key is derived from this class's own key pair and the pair a caller passes
	/// does not change it.
	/// </summary>
	public static class Encryption
	{
		private const string KEY = "<ENCRYPTION_KEY>";
		private const string SALT = "<ENCRYPTION_SALT>";
		private const int KEY_ITERATIONS = 1000;
		private const int IV_SIZE = 16;

		private static byte[] _key;

		private static byte[] Key
		{
			get
			{
				if (_key == null)
				{
					_key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(KEY), Encoding.UTF8.GetBytes(SALT), KEY_ITERATIONS, HashAlgorithmName.SHA256, 32);
				}
				return _key;
			}
		}

		public static string Encrypt(string password, string salt, string value)
		{
			byte[] plain = Encoding.UTF8.GetBytes(value ?? string.Empty);
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key;
				aes.GenerateIV();
				byte[] cipher = aes.EncryptCbc(plain, aes.IV);
				byte[] result = new byte[IV_SIZE + cipher.Length];
				Buffer.BlockCopy(aes.IV, 0, result, 0, IV_SIZE);
				Buffer.BlockCopy(cipher, 0, result, IV_SIZE, cipher.Length);
				return Convert.ToBase64String(result);
			}
		}

		public static string Encrypt(string password, string salt, int value)
		{
			return Encrypt(password, salt, value.ToString(CultureInfo.InvariantCulture));
		}

		public static string Encrypt(string password, string salt, long value)
		{
			return Encrypt(password, salt, value.ToString(CultureInfo.InvariantCulture));
		}

		public static string Encrypt(string password, string salt, float value)
		{
			return Encrypt(password, salt, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static string Encrypt(string password, string salt, double value)
		{
			return Encrypt(password, salt, value.ToString("R", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The text stored by Encrypt, or "" when value is empty or not a value encrypted here.
		/// </summary>
		public static string Decrypt(string password, string salt, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			try
			{
				byte[] data = Convert.FromBase64String(value);
				if (data.Length <= IV_SIZE)
				{
					return string.Empty;
				}
				byte[] iv = new byte[IV_SIZE];
				byte[] cipher = new byte[data.Length - IV_SIZE];
				Buffer.BlockCopy(data, 0, iv, 0, IV_SIZE);
				Buffer.BlockCopy(data, IV_SIZE, cipher, 0, cipher.Length);
				using (Aes aes = Aes.Create())
				{
					aes.Key = Key;
					return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv));
				}
			}
			catch (FormatException)
			{
				return string.Empty;
			}
			catch (CryptographicException)
			{
				return string.Empty;
			}
		}

		public static int DecryptInt(string password, string salt, string value)
		{
			return Parse<int>(Decrypt(password, salt, value), NumberStyles.Integer, int.TryParse);
		}

		public static long DecryptLong(string password, string salt, string value)
		{
			return Parse<long>(Decrypt(password, salt, value), NumberStyles.Integer, long.TryParse);
		}

		public static float DecryptFloat(string password, string salt, string value)
		{
			return Parse<float>(Decrypt(password, salt, value), NumberStyles.Float, float.TryParse);
		}

		public static double DecryptDouble(string password, string salt, string value)
		{
			return Parse<double>(Decrypt(password, salt, value), NumberStyles.Float, double.TryParse);
		}

		private delegate bool TryParser<T>(string text, NumberStyles style, IFormatProvider provider, out T result);

		/// <summary>
		/// The number in the invariant text, or the type's 0 when it does not parse.
		/// </summary>
		private static T Parse<T>(string text, NumberStyles style, TryParser<T> tryParse)
		{
			T result;
			if (tryParse(text, style, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return default(T);
		}
	}
}
