/*
 * Static wrappers over Unity's PlayerPrefs that serve as the game's save store; bools are stored
 * as ints, 1 for true and 0 for false, and any nonzero value reads back as true.
 */
using UnityEngine;

internal class SaveDataManage
{
	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key,value);
	}
	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}
	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key,defaultValue);	
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, (value)? 1 : 0 );
	}
	public static bool GetBool(string key)
	{
		return (PlayerPrefs.GetInt(key) == 0)? false : true;
	}
	public static bool GetBool(string key, bool defaultValue)
	{
		return (PlayerPrefs.GetInt(key, (defaultValue)? 1 : 0) == 0)? false : true;
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}
	public static string GetString(string key)
	{
		// A missing key reads as an empty string.
		return PlayerPrefs.GetString(key, string.Empty);
	}
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
	}
	
	public static void Save()
	{
		// Writes pending preference changes to disk.
		PlayerPrefs.Save();
	}
}
