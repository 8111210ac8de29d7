/*
 * Holds one game value only as an encrypted string, with the value's type fixed when the object is
 * built. The setter parses the incoming text as that type and passes it to TALNETRO.Encryption.
 * Each getter decrypts the stored string through the matching TALNETRO.Encryption call, so callers
 * pick the getter that fits the constructor's type.
 */
using UnityEngine;
using TALNETRO;

namespace TALNETRO
{

public class EncryptedGameVariable 
{
	ENCRYPTTYPE _type;
	string _encryptedVariable;

	public EncryptedGameVariable( ENCRYPTTYPE type )
	{
		_type = type;
	}

	/// <summary>
	/// Write-only: the text goes through the standard Parse for the chosen type, so non-numeric or
	/// out-of-range text throws before anything is stored.
	/// </summary>
	public string EncryptedVariable
	{
		set
		{
			if(_type == ENCRYPTTYPE.DOUBLE)
			{
				_encryptedVariable = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", double.Parse(value));
			}
			else if(_type == ENCRYPTTYPE.FLOAT)
			{
				_encryptedVariable = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", float.Parse(value));
			}
			else if(_type == ENCRYPTTYPE.INT)
			{
				_encryptedVariable = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", int.Parse(value));
			}
			else if(_type == ENCRYPTTYPE.LONG)
			{
				_encryptedVariable = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", long.Parse(value));
			}
			else if(_type == ENCRYPTTYPE.STRING)
			{
				_encryptedVariable = TALNETRO.Encryption.Encrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", value);
			}
		}
	}

	/// <summary>
	/// Before the setter has run, the stored string is null and is passed to the decrypt call as
	/// is.
	/// </summary>
	public double GetDecryptedDouble 
	{
		get
		{
			return TALNETRO.Encryption.DecryptDouble("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", _encryptedVariable);
		}
	}

	public float GetDecryptedFloat 
	{
		get
		{
			return TALNETRO.Encryption.DecryptFloat("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", _encryptedVariable);
		}
	}

	public int GetDecryptedInt 
	{
		get
		{
			return TALNETRO.Encryption.DecryptInt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", _encryptedVariable);
		}
	}

	public long GetDecryptedLong 
	{
		get
		{
			return TALNETRO.Encryption.DecryptLong("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", _encryptedVariable);
		}
	}

	public string GetDecrypted 
	{
		get
		{
			return TALNETRO.Encryption.Decrypt("ENCRYPTION_PASSWORD", "ENCRYPTION_SALT", _encryptedVariable);
		}
	}
}

/// <summary>
/// NONE matches no branch in the setter, so a variable of that type never stores a value.
/// </summary>
public enum ENCRYPTTYPE
{
	NONE = 0,
	DOUBLE = 1,
	FLOAT = 2,
	INT = 3,
	STRING = 4,
	LONG = 5
}
}
