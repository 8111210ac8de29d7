using System.Globalization;

namespace TALNETRO
{
	/// <summary>
	/// Number formatting for display. AddCommas is also an extension method on int and long.
	/// </summary>
	public static class Conversion
	{
		/// <summary>
		/// The number with a comma between each group of three digits, e.g. 1234567 as "1,234,567".
		/// </summary>
		public static string AddCommas(this long value)
		{
			return value.ToString("#,##0", CultureInfo.InvariantCulture);
		}

		public static string AddCommas(this int value)
		{
			return AddCommas((long)value);
		}
	}
}
