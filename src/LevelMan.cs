using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The table of the game's levels, read once from the text asset Resources/Levels: one level a
/// line in map order, so a line's place (from 0) is the level number. Blank lines and lines
/// starting with # are skipped. Columns, split on white space:
///   kind    Level, Boss or Secret (a hidden level, shown on the map once a pickup unlocks it)
///   scene   the scene loaded to play it
///   name    shown on the map node
///   prefab  the map node's view, for MapNode.UpdatePrefab
///   popup   shown the first time the node appears on the map, - for none
///   stars   total stars needed before a boss can be played (0 for the others)
///   pass    sheep to save to complete the level (the level star)
///   star    sheep to save for the sheep star
/// </summary>
public static class LevelMan
{
    private const string kLevelTable = "Levels";

    private class LevelRow
    {
        public string m_Kind;
        public string m_Scene;
        public string m_Name;
        public string m_Prefab;
        public string m_Popup;
        public int m_StarsToPlay;
        public int m_SheepToPass;
        public int m_SheepForStar;
        /// <summary>
        /// Counted from 1 in table order for bosses (the "unlock_boss_N" items), from 0 for secret
        /// levels (SecretLevelUnlocker.m_SecretLevel); -1 for the others.
        /// </summary>
        public int m_KindNumber = -1;
    }

    private static List<LevelRow> m_Levels = null;

    private static List<LevelRow> Levels
    {
        get
        {
            if (m_Levels == null)
            {
                m_Levels = ReadTable();
            }
            return m_Levels;
        }
    }

    private static List<LevelRow> ReadTable()
    {
        List<LevelRow> levels = new List<LevelRow>();
        TextAsset table = Resources.Load(kLevelTable, typeof(TextAsset)) as TextAsset;
        if (table == null)
        {
            Log.ErrorOut("LevelMan - could not load the level table Resources/" + kLevelTable);
            return levels;
        }

        int numBosses = 0;
        int numSecrets = 0;
        string[] lines = table.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length == 0 || line[0] == '#')
            {
                continue;
            }

            string[] columns = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (columns.Length < 8)
            {
                Log.ErrorOut("LevelMan - line " + (i + 1) + " of the level table has " + columns.Length + " columns, 8 needed");
                continue;
            }

            LevelRow row = new LevelRow();
            row.m_Kind = columns[0];
            row.m_Scene = columns[1];
            row.m_Name = columns[2];
            row.m_Prefab = columns[3];
            row.m_Popup = columns[4] == "-" ? string.Empty : columns[4];
            int.TryParse(columns[5], out row.m_StarsToPlay);
            int.TryParse(columns[6], out row.m_SheepToPass);
            int.TryParse(columns[7], out row.m_SheepForStar);
            if (row.m_Kind == "Boss")
            {
                row.m_KindNumber = ++numBosses;
            }
            else if (row.m_Kind == "Secret")
            {
                row.m_KindNumber = numSecrets++;
            }
            levels.Add(row);
        }

        Log.DebugOut("LevelMan - " + levels.Count + " levels, " + numBosses + " bosses, " + numSecrets + " secret levels");
        return levels;
    }

    private static LevelRow GetRow(int levelNumber)
    {
        return IsLevelNumberOK(levelNumber) ? Levels[levelNumber] : null;
    }

    public static int GetNumLevels()
    {
        return Levels.Count;
    }

    public static bool IsLevelNumberOK(int levelNumber)
    {
        return levelNumber >= 0 && levelNumber < Levels.Count;
    }

    public static bool IsHiddenLevel(int levelNumber)
    {
        LevelRow row = GetRow(levelNumber);
        return row != null && row.m_Kind == "Secret";
    }

    public static bool IsBossLevel(int levelNumber)
    {
        LevelRow row = GetRow(levelNumber);
        return row != null && row.m_Kind == "Boss";
    }

    /// <summary>
    /// Counted from 1, in the order the bosses come on the map; 0 for a level that is no boss.
    /// </summary>
    public static int GetBossNumber(int levelNumber)
    {
        return IsBossLevel(levelNumber) ? GetRow(levelNumber).m_KindNumber : 0;
    }

    /// <summary>
    /// The level number of a secret level from its number among the secret levels (from 0), or -1.
    /// </summary>
    public static int GetSecretLevel(int secretNumber)
    {
        for (int i = 0; i < Levels.Count; i++)
        {
            if (Levels[i].m_Kind == "Secret" && Levels[i].m_KindNumber == secretNumber)
            {
                return i;
            }
        }
        return -1;
    }

    public static string GetLevelScene(int levelNumber)
    {
        LevelRow row = GetRow(levelNumber);
        return row != null ? row.m_Scene : string.Empty;
    }

    public static string GetLevelName(int levelNumber)
    {
        LevelRow row = GetRow(levelNumber);
        return row != null ? row.m_Name : string.Empty;
    }

    public static string GetLevelPrefab(int levelNumber)
    {
        LevelRow row = GetRow(levelNumber);
        return row != null ? row.m_Prefab : string.Empty;
    }

    /// <summary>
    /// Empty when the level has no popup to show on its first appearance.
    /// </summary>
    public static string GetPopupName(int levelNumber)
    {
        LevelRow row = GetRow(levelNumber);
        return row != null ? row.m_Popup : string.Empty;
    }

    public static int GetStarsToPlay(int levelNumber)
    {
        LevelRow row = GetRow(levelNumber);
        return row != null ? row.m_StarsToPlay : 0;
    }

    public static int GetSheepToPass(int levelNumber)
    {
        LevelRow row = GetRow(levelNumber);
        return row != null ? row.m_SheepToPass : 0;
    }

    public static int GetSheepForStar(int levelNumber)
    {
        LevelRow row = GetRow(levelNumber);
        return row != null ? row.m_SheepForStar : 0;
    }

    /// <summary>
    /// Every star type of every level the player can see: a secret level's stars count only once
    /// it has been unlocked, so the total grows when one is found.
    /// </summary>
    public static int GetTotalAvailableStars()
    {
        int numStars = 0;
        for (int i = 0; i < Levels.Count; i++)
        {
            if (!IsHiddenLevel(i) || (PlayerProgressMan.Instance != null && PlayerProgressMan.Instance.GetLevelData(i).IsLevelVisible()))
            {
                numStars += (int)PlayerProgressMan.LevelStarTypes.kTotalStarTypes;
            }
        }
        return numStars;
    }
}
