using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Saved values as plain invariant strings in PlayerPrefs; a key with no value reads as "".
/// </summary>
public static class SecurityPlayerPrefs
{
    public static string GetRawValue(string key)
    {
        return PlayerPrefs.GetString(key, string.Empty);
    }

    public static void SetRawValue(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// An empty or unreadable value gives defaultValue.
    /// </summary>
    public static T Get<T>(string key, T defaultValue)
    {
        string value = GetRawValue(key);
        if (value.Length == 0)
            return defaultValue;
        try
        {
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        catch (FormatException)
        {
            return defaultValue;
        }
        catch (OverflowException)
        {
            return defaultValue;
        }
    }

    public static void Set<T>(string key, T value)
    {
        SetRawValue(key, Convert.ToString(value, CultureInfo.InvariantCulture));
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }
}
