// Replacement for the GoogleDocAPI spreadsheet reader: reads the CSV docs under Resources/GoogleDocs (row 0 is the header).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CloudMacaca;
using UnityEngine;

namespace CloudMacaca
{
    public enum GDRanageDirection
    {
        Collumn
    }

    /// <summary>
    /// A run of cells from a start cell in A1 notation ("A1": column A, row 1, the header row).
    /// </summary>
    public class GDCellRange
    {
        internal readonly int column;
        internal readonly int row;

        public GDCellRange(string cell, GDRanageDirection direction)
        {
            int i = 0;
            for (; i < cell.Length && char.IsLetter(cell[i]); i++)
                column = column * 26 + char.ToUpperInvariant(cell[i]) - 'A' + 1;
            column--;
            row = int.Parse(cell.Substring(i), CultureInfo.InvariantCulture) - 1;
        }
    }
}

public static class GoogleDocAPI
{
    private static readonly Dictionary<string, List<string[]>> docs = new Dictionary<string, List<string[]>>();

    /// <summary>
    /// The cell parsed invariantly; the default (converted to T) for an empty or missing cell.
    /// </summary>
    public static T GetValue<T>(string doc, int row, int col, object defaultValue = null)
    {
        List<string[]> rows = Rows(doc);
        string cell = row >= 0 && row < rows.Count && col >= 0 && col < rows[row].Length ? rows[row][col] : null;
        if (string.IsNullOrEmpty(cell))
            return defaultValue == null ? default(T) : (T)Convert.ChangeType(defaultValue, typeof(T), CultureInfo.InvariantCulture);
        return (T)Convert.ChangeType(cell, typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The cells from the range's start cell down to the last row.
    /// </summary>
    public static T[] GetArray<T>(string doc, GDCellRange range, object defaultValue = null)
    {
        int count = Math.Max(0, Rows(doc).Count - range.row);
        T[] array = new T[count];
        for (int i = 0; i < count; i++)
            array[i] = GetValue<T>(doc, range.row + i, range.column, defaultValue);
        return array;
    }

    /// <summary>
    /// The doc's rows, read from Resources once.
    /// </summary>
    internal static List<string[]> Rows(string doc)
    {
        List<string[]> rows;
        if (!docs.TryGetValue(doc, out rows))
        {
            TextAsset asset = Resources.Load<TextAsset>("GoogleDocs/" + doc);
            if (asset == null)
                Debug.LogError("GoogleDocAPI: no doc " + doc);
            rows = Parse(asset == null ? string.Empty : asset.text);
            docs[doc] = rows;
        }
        return rows;
    }

    /// <summary>
    /// RFC 4180: fields in quotes may hold commas, quotes ("") and line breaks. Blank lines are
    /// skipped.
    /// </summary>
    private static List<string[]> Parse(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        bool any = false;
        int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
        while (i <= text.Length)
        {
            char c = i < text.Length ? text[i] : '\n';
            i++;
            if (quoted)
            {
                if (c != '"')
                    field.Append(c);
                else if (i < text.Length && text[i] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else
                    quoted = false;
            }
            else if (c == '"')
                quoted = any = true;
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Clear();
                any = true;
            }
            else if (c == '\r' || c == '\n')
            {
                if (c == '\r' && i < text.Length && text[i] == '\n')
                    i++;
                row.Add(field.ToString());
                field.Clear();
                if (any || row[0].Length > 0)
                    rows.Add(row.ToArray());
                row.Clear();
                any = false;
            }
            else
                field.Append(c);
        }
        return rows;
    }
}
