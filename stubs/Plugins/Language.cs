// Stand-in for the localisation plugin: the strings of the chosen language come from the text asset "Languages"
// (Resources/Languages.txt), one per line as code|key|text; a key without a string answers the key itself.
using System.Collections.Generic;
using UnityEngine;

public static class Language
{
	static Dictionary<string, string> strings = new Dictionary<string, string>();

	public static void SwitchLanguage(string languageCode)
	{
		strings = new Dictionary<string, string>();
		TextAsset file = languageCode == null ? null : Resources.Load("Languages") as TextAsset;
		if (file == null)
			return;
		foreach (string line in file.text.Split('\n'))
		{
			string[] fields = line.TrimEnd('\r').Split('|', 3);
			if (fields.Length == 3 && fields[0] == languageCode)
				strings[fields[1]] = fields[2];
		}
	}

	public static string Get(string key)
	{
		return strings.TryGetValue(key, out string text) ? text : key;
	}
}
