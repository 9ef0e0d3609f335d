// Replacement for the GoogleDocsLocalization reader: texts by key from the doc "Localization" (columns key,text).
using System.Collections.Generic;
using UnityEngine;

public class GoogleDocsLocalization
{
    private static GoogleDocsLocalization instance;

    private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

    public static GoogleDocsLocalization Instance
    {
        get
        {
            if (instance == null)
                instance = new GoogleDocsLocalization();
            return instance;
        }
    }

    public bool IsKorean
    {
        get { return false; }
    }

    private GoogleDocsLocalization()
    {
        List<string[]> rows = GoogleDocAPI.Rows(AppData.DOCS_LOCALIZATION);
        for (int i = 1; i < rows.Count; i++)
            texts[rows[i][0]] = rows[i].Length > 1 ? rows[i][1] : string.Empty;
    }

    /// <summary>
    /// An unknown key is logged and returned as it is.
    /// </summary>
    public string Get(string key)
    {
        string text;
        if (key != null && texts.TryGetValue(key, out text))
            return text;
        Debug.LogWarning("Localization: unknown key " + key);
        return key;
    }

    public string Format(string key, params object[] args)
    {
        return string.Format(Get(key), args);
    }
}
