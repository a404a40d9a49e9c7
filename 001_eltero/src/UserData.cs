using UnityEngine;

/// <summary>
/// The game's saved string and int values, kept across runs in PlayerPrefs. A missing key reads
/// string.Empty or 0.
/// </summary>
public class UserData
{
    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key, string.Empty);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
}
