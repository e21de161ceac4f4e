using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's texts in the selected language. Each language is a text file embedded in the game
/// ("Localization/English.txt", ...) of "ID=text" lines ("\n" in a text is a line break). The
/// selected language is kept in the PlayerPrefs key "SelectedLanguage" (English when none is
/// stored). GetText of an ID with no text gives the ID itself.
/// </summary>
public class LocalizationManager : TSingleton<LocalizationManager>
{
	/// <summary>
	/// ENGLISH first and INDONESIAN last, with no gaps: the options step through them in order.
	/// </summary>
	public enum ELanguageID
	{
		ENGLISH = 0,
		GERMAN,
		FRENCH,
		SPANISH,
		ITALIAN,
		PORTUGUESE,
		RUSSIAN,
		POLISH,
		TURKISH,
		JAPANESE,
		KOREAN,
		CHINESE,
		INDONESIAN
	}

	private const string SELECTED_LANGUAGE_KEY = "SelectedLanguage";

	/// <summary>
	/// The text file of each language, in the order of ELanguageID.
	/// </summary>
	private static readonly string[] LANGUAGE_FILES =
	{
		"English", "German", "French", "Spanish", "Italian", "Portuguese", "Russian",
		"Polish", "Turkish", "Japanese", "Korean", "Chinese", "Indonesian"
	};

	private ELanguageID					m_eSelectedLanguage = ELanguageID.ENGLISH;
	private Dictionary<string, string>	m_vTexts			= new Dictionary<string, string>();

	protected override void Awake()
	{
		base.Awake();

		if (TSingleton<LocalizationManager>.singleton == this)
		{
			DontDestroyOnLoad(gameObject);

			ReadLanguage((ELanguageID)PlayerPrefs.GetInt(SELECTED_LANGUAGE_KEY, (int)ELanguageID.ENGLISH));
		}
	}

	public ELanguageID SelectedLanguage
	{
		get { return m_eSelectedLanguage; }
	}

	/// <summary>
	/// Switches to the language and keeps the choice.
	/// </summary>
	public void LoadLanguage(ELanguageID eLanguage)
	{
		ReadLanguage(eLanguage);
		PlayerPrefs.SetInt(SELECTED_LANGUAGE_KEY, (int)m_eSelectedLanguage);
	}

	public string GetText(string strTextID)
	{
		string strText;
		if (strTextID != null && m_vTexts.TryGetValue(strTextID, out strText))
		{
			return strText;
		}
		return strTextID;
	}

	private void ReadLanguage(ELanguageID eLanguage)
	{
		m_eSelectedLanguage = eLanguage;
		m_vTexts.Clear();

		string strResource = "Localization/" + LANGUAGE_FILES[(int)eLanguage] + ".txt";
		Stream stream = typeof(LocalizationManager).Assembly.GetManifestResourceStream(strResource);

		if (stream == null)
		{
			Debug.LogError("LocalizationManager -> no texts for " + eLanguage + " (" + strResource + ")");
			return;
		}

		using (StreamReader reader = new StreamReader(stream))
		{
			string strLine;
			while ((strLine = reader.ReadLine()) != null)
			{
				int nSeparator = strLine.IndexOf('=');
				if (nSeparator > 0)
				{
					m_vTexts[strLine.Substring(0, nSeparator).Trim()] = strLine.Substring(nSeparator + 1).Replace("\\n", "\n");
				}
			}
		}
	}
}
