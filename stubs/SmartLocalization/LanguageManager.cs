// Stands in for Smart Localization's LanguageManager: looks keys up in Resources/Localization/Language.<code>.resx.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace SmartLocalization
{
	public class LanguageManager
	{
		private const string DefaultLanguage = "en";

		private static LanguageManager _instance;

		private Dictionary<string, string> _texts = new Dictionary<string, string>();
		private string _languageCode = string.Empty;

		public static LanguageManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new LanguageManager();
					_instance.ChangeLanguage(DefaultLanguage);
				}
				return _instance;
			}
		}

		/// <summary>
		/// Loads Resources/Localization/Language.{languageCode}.resx from beside the game's assembly; keeps the
		/// loaded texts when no such file exists.
		/// </summary>
		public void ChangeLanguage(string languageCode)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "Language." + languageCode + ".resx");
			if (!File.Exists(path))
			{
				UnityEngine.Debug.LogError("LanguageManager: no language file " + path);
				return;
			}
			Dictionary<string, string> texts = new Dictionary<string, string>();
			foreach (XElement data in XDocument.Load(path).Root.Elements("data"))
			{
				texts[(string)data.Attribute("name")] = (string)data.Element("value") ?? string.Empty;
			}
			_texts = texts;
			_languageCode = languageCode;
		}

		/// <summary>
		/// The text of key, or null (logged) when the language file lacks it, as Smart Localization does.
		/// </summary>
		public string GetTextValue(string key)
		{
			string text;
			if (key != null && _texts.TryGetValue(key, out text))
			{
				return text;
			}
			UnityEngine.Debug.LogError("LanguageManager: no text for key " + key);
			return null;
		}

		/// <summary>
		/// Plural lookup: key + "_" + the plural form of count (English: 0 for one, 1 otherwise). Falls back to the
		/// plain key when the file has no plural form of it.
		/// </summary>
		public string GetTextValue(string key, int count)
		{
			if (_languageCode == "en")
			{
				string pluralKey = key + "_" + (count != 1 ? 1 : 0);
				string text;
				if (_texts.TryGetValue(pluralKey, out text))
				{
					return text;
				}
			}
			return GetTextValue(key);
		}
	}
}
