/// <summary>
/// Holds a player's cash figures as strings encrypted with TALNETRO.Encryption and Constants.KEY_1
/// and KEY_2, decrypting them on every read, while the email stays plain. A getter returns 0 when
/// its backing string is null or empty, as in a default struct, except CashConstantAmount, which
/// falls back to 0.1. A withdrawal takes two calls: SetCashWithDraw stores the amount, then
/// UpdateCashData moves it from cash to pending, so balance 5, pending 1 and withdrawal 2 become 3
/// and 3. As a struct, it must be changed in place, such as Constants.CASH_DATA, because changes to
/// a copy are lost.
/// </summary>
public struct CashData
{
	private string _cashEmail;
	private string _cashBalance;
	private string _cashedoutBalance;
	private string _pendingBalance;
	
	private string _cashConAmt;	// in Dollar
	private string _cashConTkt;	// in number
	private string _cashWithDrawAmt; // in dollar

	
	public CashData(float cashBalance = 0f, float cashedoutBalance = 0f, float pendingBalance = 0f, float cashConAmt = 0.1f, string cashEmail = "", float cashWithDraw = 0, long cashConTkt = 10000)
	{
		_cashBalance = TALNETRO.Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, cashBalance);
		_cashedoutBalance = TALNETRO.Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, cashedoutBalance);
		_pendingBalance = TALNETRO.Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, pendingBalance);
		_cashConAmt = TALNETRO.Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, cashConAmt);
		
		_cashWithDrawAmt = TALNETRO.Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, cashWithDraw);

		_cashEmail = cashEmail;
		_cashConTkt = TALNETRO.Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, cashConTkt);
	}
	
	public void SetCashWithDraw(float withDraw)
	{
		_cashWithDrawAmt = TALNETRO.Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, withDraw);
	}
	
	public void UpdateCashData()
	{
		float withDraw = (string.IsNullOrEmpty(_cashWithDrawAmt))? 0: TALNETRO.Encryption.DecryptFloat(Constants.KEY_1, Constants.KEY_2, _cashWithDrawAmt);
		
		float remainingBalance = CashBalance - withDraw;
		float newPendingBal = PendingBalance + withDraw;
		
		_cashBalance = TALNETRO.Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, remainingBalance);
		_pendingBalance = TALNETRO.Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2,  newPendingBal);
	}
	
	public void AddCashBalance(float amount)
	{
		float balance = CashBalance + amount;
		_cashBalance = TALNETRO.Encryption.Encrypt(Constants.KEY_1, Constants.KEY_2, balance);
	}
	
	public string CashEmail
	{
		get{ return (string.IsNullOrEmpty(_cashEmail))?string.Empty:_cashEmail;}
		set{ _cashEmail = value;}
	}
	
	public float CashBalance
	{
		get
		{ 
			if(!string.IsNullOrEmpty(_cashBalance))
			{
				return TALNETRO.Encryption.DecryptFloat(Constants.KEY_1, Constants.KEY_2, _cashBalance);
			}
			else
			{
				return 0;
			}
		}
	}
	
	public float CashedOutBalance
	{
		get
		{ 
			if(!string.IsNullOrEmpty(_cashedoutBalance))
			{
				return TALNETRO.Encryption.DecryptFloat(Constants.KEY_1, Constants.KEY_2, _cashedoutBalance);
			}
			else
			{
				return 0;
			}
		}
	}
	
	public float PendingBalance
	{
		get
		{ 
			if(!string.IsNullOrEmpty(_pendingBalance))
			{
				return TALNETRO.Encryption.DecryptFloat(Constants.KEY_1, Constants.KEY_2, _pendingBalance);
			}
			else
			{
				return 0;
			}
		}
	}
	
	public long CashConstantTicket
	{
		get
		{ 
			if(!string.IsNullOrEmpty(_cashConTkt))
			{
				return TALNETRO.Encryption.DecryptLong(Constants.KEY_1, Constants.KEY_2, _cashConTkt);
			}
			else
			{
				return 0;
			}
		}
	}
	
	public float CashConstantAmount
	{
		get
		{ 
			if(!string.IsNullOrEmpty(_cashConAmt))
			{
				return TALNETRO.Encryption.DecryptFloat(Constants.KEY_1, Constants.KEY_2, _cashConAmt);
			}
			else
			{
				return 0.1f;
			}
		}
	}
}
