/*
 * Turns Unity's Application.systemLanguage into a short language code through a fixed table, with
 * a fallback.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device language as a two-letter ISO 639-1 code ("en" when unknown).
/// </summary>
public static class LocalizedISO
{
	/// <summary>
	/// Keys must match SystemLanguage member names exactly as ToString writes them. All three
	/// Chinese entries share one code.
	/// </summary>
	static readonly Dictionary<string, string> codes = new Dictionary<string, string> {
		{ "Afrikaans", "af" }, { "Arabic", "ar" }, { "Basque", "eu" }, { "Belarusian", "be" }, { "Bulgarian", "bg" },
		{ "Catalan", "ca" }, { "Chinese", "zh" }, { "ChineseSimplified", "zh" }, { "ChineseTraditional", "zh" },
		{ "Czech", "cs" }, { "Danish", "da" }, { "Dutch", "nl" }, { "English", "en" }, { "Estonian", "et" },
		{ "Faroese", "fo" }, { "Finnish", "fi" }, { "French", "fr" }, { "German", "de" }, { "Greek", "el" },
		{ "Hebrew", "he" }, { "Hungarian", "hu" }, { "Icelandic", "is" }, { "Indonesian", "id" }, { "Italian", "it" },
		{ "Japanese", "ja" }, { "Korean", "ko" }, { "Latvian", "lv" }, { "Lithuanian", "lt" }, { "Norwegian", "no" },
		{ "Polish", "pl" }, { "Portuguese", "pt" }, { "Romanian", "ro" }, { "Russian", "ru" }, { "SerboCroatian", "sh" },
		{ "Slovak", "sk" }, { "Slovenian", "sl" }, { "Spanish", "es" }, { "Swedish", "sv" }, { "Thai", "th" },
		{ "Turkish", "tr" }, { "Ukrainian", "uk" }, { "Vietnamese", "vi" }
	};

	public static string Code {
		get {
			string code;
			// Any language missing from the table, such as Unknown, falls back to "en". The lookup
			// runs on every read, so a changed system language shows at once.
			return codes.TryGetValue(Application.systemLanguage.ToString(), out code) ? code : "en";
		}
	}
}
