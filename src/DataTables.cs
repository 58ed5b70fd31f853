/*
 * Serves two tables read from text files under the application's Data folder. Each table is loaded
 * on its first lookup and then kept in a static field for the rest of the run. Rows are split on
 * '|', and lines that are empty or start with # are skipped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using StriveEnums;

/// <summary>
/// The game's tables: texts by id in every language (Data/texts.txt) and the characters' stats by
/// level (Data/characters.txt).
/// </summary>
public class DataTables
{
    private static Dictionary<int, string[]> m_texts;
    private static List<CharacterData> m_characters;

    /// <summary>
    /// A line holding only spaces is not empty, so it is kept as a row.
    /// </summary>
    private static string[] ReadRows(string fileName)
    {
        List<string> rows = new List<string>();
        foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", fileName)))
        {
            if (line.Length > 0 && !line.StartsWith("#"))
            {
                rows.Add(line);
            }
        }
        return rows.ToArray();
    }

    public static string GetTextDataByID(int id, TextDataEnum language)
    {
        // When ids repeat, the later row replaces the earlier one.
        if (m_texts == null)
        {
            m_texts = new Dictionary<int, string[]>();
            foreach (string row in ReadRows("texts.txt"))
            {
                string[] cells = row.Split('|');
                m_texts[int.Parse(cells[0])] = cells;
            }
        }
        string[] text;
        // Column 0 is the id, and the language with enum value n is read from column n + 1, so
        // value 0 reads cells[1]. An unknown id returns an empty string, and a row that is too
        // short throws.
        return m_texts.TryGetValue(id, out text) ? text[(int)language + 1] : string.Empty;
    }

    // Null where the table has no row for that character and level.
    public static CharacterData GetCharacterData(CharacterType type, int level)
    {
        if (m_characters == null)
        {
            m_characters = new List<CharacterData>();
            // Each row needs seven columns: the CharacterType name, which is matched
            // case-sensitively, then level, cost, hp, attack, defense and crit rate.
            foreach (string row in ReadRows("characters.txt"))
            {
                string[] cells = row.Split('|');
                CharacterData data = new CharacterData();
                data.m_type = (CharacterType)Enum.Parse(typeof(CharacterType), cells[0]);
                data.m_level = int.Parse(cells[1]);
                data.m_cost = int.Parse(cells[2]);
                data.m_hp = int.Parse(cells[3]);
                data.m_attack = int.Parse(cells[4]);
                data.m_defense = int.Parse(cells[5]);
                // The crit rate is parsed with the invariant culture, so 0.15 reads the same under
                // any locale. The int columns use the current culture.
                data.m_critRate = float.Parse(cells[6], System.Globalization.CultureInfo.InvariantCulture);
                m_characters.Add(data);
            }
        }
        // A linear search in file order, so the first row matching both type and level wins.
        foreach (CharacterData data in m_characters)
        {
            if (data.m_type == type && data.m_level == level)
            {
                return data;
            }
        }
        return null;
    }
}
