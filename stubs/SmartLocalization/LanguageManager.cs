// Stand-in for SmartLocalization.LanguageManager and SmartCultureInfo (Smart Localization), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public string languageCode;
		public string englishName;
	}

	// Texts live beside the game in Languages/: languages.txt lists "code=English name" lines, and
	// each language has a "code.txt" file of "KEY=text" lines.
	public class LanguageManager : MonoBehaviour
	{
		static LanguageManager instance;

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("LanguageManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<LanguageManager>();
					instance.ChangeLanguage(instance.defaultLanguage);
				}
				return instance;
			}
		}

		public string defaultLanguage { get; set; } = "en";

		Dictionary<string, string> texts = new Dictionary<string, string>();

		static string Folder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Languages"); }
		}

		static Dictionary<string, string> ReadPairs(string file)
		{
			Dictionary<string, string> pairs = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					pairs[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
			}
			return pairs;
		}

		public List<SmartCultureInfo> GetSupportedLanguages()
		{
			List<SmartCultureInfo> list = new List<SmartCultureInfo>();
			foreach (KeyValuePair<string, string> pair in ReadPairs(Path.Combine(Folder, "languages.txt")))
				list.Add(new SmartCultureInfo { languageCode = pair.Key, englishName = pair.Value });
			return list;
		}

		// The code of the device language when it is supported, otherwise an empty string.
		public string GetSupportedSystemLanguageCode()
		{
			foreach (SmartCultureInfo culture in GetSupportedLanguages())
			{
				if (culture.englishName == Application.systemLanguage.ToString())
					return culture.languageCode;
			}
			return string.Empty;
		}

		public void ChangeLanguage(string languageCode)
		{
			string file = Path.Combine(Folder, languageCode + ".txt");
			if (!File.Exists(file))
			{
				Debug.LogError("LanguageManager: language not supported: " + languageCode);
				return;
			}
			texts = ReadPairs(file);
			Debug.Log("LanguageManager: language changed to " + languageCode);
		}

		// The text of key in the current language, or null when the language has no such key.
		public string GetTextValue(string key)
		{
			string value;
			if (key != null && texts.TryGetValue(key, out value))
				return value;
			if (!string.IsNullOrEmpty(key))
				Debug.LogWarning("LanguageManager: no text for key " + key);
			return null;
		}
	}
}
