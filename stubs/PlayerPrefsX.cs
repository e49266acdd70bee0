// Stand-in for PlayerPrefsX (the game's typed wrapper over UnityEngine.PlayerPrefs), written for this project from its callers.
using UnityEngine;

public static class PlayerPrefsX
{
	// Booleans are stored as the ints 1 and 0.
	public static bool GetBool(string name, bool defaultValue)
	{
		return PlayerPrefs.HasKey(name) ? PlayerPrefs.GetInt(name) == 1 : defaultValue;
	}

	public static void SetBool(string name, bool value)
	{
		PlayerPrefs.SetInt(name, value ? 1 : 0);
	}

	public static int GetInt(string name, int defaultValue)
	{
		return PlayerPrefs.GetInt(name, defaultValue);
	}

	public static void SetInt(string name, int value)
	{
		PlayerPrefs.SetInt(name, value);
	}

	public static float GetFloat(string name, float defaultValue)
	{
		return PlayerPrefs.GetFloat(name, defaultValue);
	}

	public static void SetFloat(string name, float value)
	{
		PlayerPrefs.SetFloat(name, value);
	}

	public static string GetString(string name, string defaultValue)
	{
		return PlayerPrefs.GetString(name, defaultValue);
	}

	public static void SetString(string name, string value)
	{
		PlayerPrefs.SetString(name, value);
	}
}
