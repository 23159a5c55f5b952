// Stand-in for NGUI's Localization: the texts of the chosen language, by key. They are read from
// the table Localization.csv in the project's Resources folder, when there is one: a first line
// "KEY,English,French,..." naming the languages, then a line per key with its text in each
// (fields with commas, quotes or line breaks in double quotes, a quote doubled). Get gives the
// key itself back for a key with no text, and for every key while no table is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Localization
{
    // Whether a language's texts have been taken in; cleared to have them taken in again.
    public static bool localizationHasBeenSet;

    private static string s_Language = "";
    private static readonly Dictionary<string, string> s_Texts = new Dictionary<string, string>();

    public static string language
    {
        get { return s_Language; }
        set
        {
            value = value ?? "";
            if (value == s_Language && localizationHasBeenSet)
                return;
            s_Language = value;
            s_Texts.Clear();
            localizationHasBeenSet = value.Length > 0;
            if (localizationHasBeenSet)
                Load(value);
            // Labels already showing a text show it in the new language.
            foreach (UILocalize label in UnityEngine.Object.FindObjectsOfType(typeof(UILocalize)))
                label.OnLocalize();
        }
    }

    public static string Get(string key)
    {
        string text;
        return key != null && s_Texts.TryGetValue(key, out text) ? text : key;
    }

    private static void Load(string lang)
    {
        string file = FindTable();
        if (file == null)
            return;
        List<List<string>> rows = ReadCsv(File.ReadAllText(file, Encoding.UTF8));
        if (rows.Count == 0)
            return;
        int column = rows[0].IndexOf(lang);
        if (column < 1)
        {
            Debug.LogWarning("Localization: no column for " + lang + " in " + file);
            return;
        }
        for (int i = 1; i < rows.Count; i++)
            if (rows[i].Count > column && rows[i][0].Length > 0)
                s_Texts[rows[i][0]] = rows[i][column];
    }

    // Resources/Localization.csv in the project: the first folder up from the program's with a
    // src folder in it.
    private static string FindTable()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
        {
            if (!Directory.Exists(Path.Combine(d.FullName, "src")))
                continue;
            string file = Path.Combine(Path.Combine(d.FullName, "Resources"), "Localization.csv");
            return File.Exists(file) ? file : null;
        }
        return null;
    }

    private static List<List<string>> ReadCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (quoted)
            {
                if (ch != '"')
                    field.Append(ch);
                else if (i + 1 < text.Length && text[i + 1] == '"')
                    field.Append(text[++i]);
                else
                    quoted = false;
            }
            else if (ch == '"')
                quoted = true;
            else if (ch == ',')
            {
                row.Add(field.ToString());
                field.Length = 0;
            }
            else if (ch == '\n')
            {
                row.Add(field.ToString().TrimEnd('\r'));
                field.Length = 0;
                rows.Add(row);
                row = new List<string>();
            }
            else
                field.Append(ch);
        }
        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(field.ToString().TrimEnd('\r'));
            rows.Add(row);
        }
        return rows;
    }
}
