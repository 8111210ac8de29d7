using System.Globalization;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Picks the language of the texts: the device's language when a language file for it ships under
/// Resources/Localization, English otherwise.
/// </summary>
public class LocalizationManager
{
	private const string DEFAULT_LANGUAGE = "en";

	private static LocalizationManager _instance;

	private string _languageCode = DEFAULT_LANGUAGE;

	public static LocalizationManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LocalizationManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The two-letter code of the language in use, e.g. "en".
	/// </summary>
	public string LanguageCode
	{
		get { return _languageCode; }
	}

	public void Initialize()
	{
		string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		if (Resources.Load<TextAsset>("Localization/Language." + code) == null)
		{
			code = DEFAULT_LANGUAGE;
		}
		LanguageManager.Instance.ChangeLanguage(code);
		_languageCode = code;
	}
}
