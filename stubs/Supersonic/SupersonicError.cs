// Stands in for the Supersonic ad SDK's SupersonicError: an error code and its description.
public class SupersonicError
{
	private int _code;
	private string _description;

	public int getCode()
	{
		return _code;
	}

	public string getDescription()
	{
		return _description;
	}
}
