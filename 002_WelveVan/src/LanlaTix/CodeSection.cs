using System;

namespace LanlaTix
{
	/// <summary>
	/// First entry of every answer: the server's result code (0 is success).
	/// </summary>
	[Serializable]
	public class CodeSection
	{
		public int code;
	}
}
