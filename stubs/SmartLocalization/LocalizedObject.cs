// Stands in for the LocalizedObject of the maker's copy of Smart Localization: fills {0}, {1}, ... in a localized text.
namespace SmartLocalization
{
	public class LocalizedObject
	{
		/// <summary>
		/// Replaces each {i} in text with values[i]; text without a placeholder is returned as it is.
		/// </summary>
		public static string GetNewString(string text, string[] values)
		{
			if (text == null || values == null)
			{
				return text;
			}
			string result = text;
			for (int i = 0; i < values.Length; ++i)
			{
				result = result.Replace("{" + i + "}", values[i]);
			}
			return result;
		}
	}
}
