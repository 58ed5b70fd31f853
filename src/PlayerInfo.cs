/*
 * Keeps the player's balances, each character's level and wave, and a queue of SMS charges in
 * memory, and writes all of it to one key=value text file in the persistent data folder. Load
 * builds an instance from that file, or a fresh one with zero gold and silicon when there is no
 * file yet. Each method that changes a value rewrites the whole file through Save, except
 * CopyLevelExp, which only changes memory, so SaveLevelExp must follow it for the level to be
 * kept. The charges are walked as a ring by one index: GetSmsChargeInfo reads the current charge,
 * UpdateChargeInfoIndex moves on and wraps, and DelSmsChargeInfo removes the current one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using StriveEnums;

/// <summary>
/// The player's saved data: gold, gems (silicon), the characters' levels and waves, and the SMS
/// charges still waiting for the operator. Every change is saved at once.
/// </summary>
public class PlayerInfo
{
    /// <summary>
    /// Save writes these eight fields in this order, joined by '|', and Load reads them back by the
    /// same positions, so a new field has to be added in both places.
    /// </summary>
    public class SmsChargeInfo
    {
        // 0: sent; 1: the operator confirmed it.
        public int m_status;
        public int m_productId;
        public string m_timeStamp;
        public string m_deviceId;
        public int m_countryId;
        public int m_telcoId;
        public string m_currencyType;
        public int m_currencyNumber;
    }

    private int m_gold;
    private int m_silicon;
    private Dictionary<int, int> m_levels = new Dictionary<int, int>();
    private Dictionary<int, int> m_waveLevels = new Dictionary<int, int>();
    private List<SmsChargeInfo> m_smsChargeInfos = new List<SmsChargeInfo>();
    /// <summary>
    /// Index of the charge in hand within m_smsChargeInfos; the wraps in UpdateChargeInfoIndex and
    /// DelSmsChargeInfo bring it back to 0 once it reaches Count.
    /// </summary>
    private int m_smsChargeIndex;
    private bool m_promptFlag;

    private static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "playerinfo.txt"); }
    }

    public static PlayerInfo Load()
    {
        PlayerInfo info = new PlayerInfo();
        // With no file everything stays at its default, so GetCharacterLevel and GetWaveLevel
        // answer 1 for every character.
        if (!File.Exists(SavePath))
        {
            return info;
        }
        foreach (string line in File.ReadAllLines(SavePath))
        {
            // Only the first '=' splits the line, so a value may itself hold '='; parts is
            // computed for every key, though only level, wave and charge use it.
            string[] pair = line.Split(new char[] { '=' }, 2);
            string[] parts = pair[1].Split('|');
            // Unknown keys are skipped; for a repeated scalar key the later line wins, while each
            // "charge" line adds one more charge.
            switch (pair[0])
            {
                case "gold": info.m_gold = int.Parse(pair[1]); break;
                case "silicon": info.m_silicon = int.Parse(pair[1]); break;
                case "level": info.m_levels[int.Parse(parts[0])] = int.Parse(parts[1]); break;
                case "wave": info.m_waveLevels[int.Parse(parts[0])] = int.Parse(parts[1]); break;
                case "chargeIndex": info.m_smsChargeIndex = int.Parse(pair[1]); break;
                // Any value but "1" reads as false.
                case "prompt": info.m_promptFlag = pair[1] == "1"; break;
                case "charge":
                    SmsChargeInfo sci = new SmsChargeInfo();
                    sci.m_status = int.Parse(parts[0]);
                    sci.m_productId = int.Parse(parts[1]);
                    // The string fields are stored raw, so they must hold no '|' or every later
                    // field shifts by one position.
                    sci.m_timeStamp = parts[2];
                    sci.m_deviceId = parts[3];
                    sci.m_countryId = int.Parse(parts[4]);
                    sci.m_telcoId = int.Parse(parts[5]);
                    sci.m_currencyType = parts[6];
                    sci.m_currencyNumber = int.Parse(parts[7]);
                    info.m_smsChargeInfos.Add(sci);
                    break;
            }
        }
        return info;
    }

    private void Save()
    {
        List<string> lines = new List<string>();
        lines.Add("gold=" + m_gold);
        lines.Add("silicon=" + m_silicon);
        foreach (KeyValuePair<int, int> level in m_levels)
        {
            lines.Add("level=" + level.Key + "|" + level.Value);
        }
        foreach (KeyValuePair<int, int> wave in m_waveLevels)
        {
            lines.Add("wave=" + wave.Key + "|" + wave.Value);
        }
        lines.Add("chargeIndex=" + m_smsChargeIndex);
        lines.Add("prompt=" + (m_promptFlag ? "1" : "0"));
        foreach (SmsChargeInfo sci in m_smsChargeInfos)
        {
            lines.Add("charge=" + sci.m_status + "|" + sci.m_productId + "|" + sci.m_timeStamp + "|" + sci.m_deviceId + "|" + sci.m_countryId + "|" + sci.m_telcoId + "|" + sci.m_currencyType + "|" + sci.m_currencyNumber);
        }
        // Makes sure the folder exists before the first write; an existing folder is left as it
        // is.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(SavePath, lines);
    }

    public int GetRealGold()
    {
        return m_gold;
    }

    public int GetRealSilicon()
    {
        return m_silicon;
    }

    public void AddGold(int num)
    {
        m_gold += num;
        Save();
    }

    public void AddSilicon(int num)
    {
        m_silicon += num;
        Save();
    }

    // False, and nothing changes, when the player has less.
    public bool SubGold(int num)
    {
        // Example: with 300 gold, SubGold(500) returns false and leaves 300, while SubGold(300)
        // leaves 0 and saves.
        if (num > m_gold)
        {
            return false;
        }
        m_gold -= num;
        Save();
        return true;
    }

    public bool SubSilicon(int num)
    {
        if (num > m_silicon)
        {
            return false;
        }
        m_silicon -= num;
        Save();
        return true;
    }

    // The wave the character has reached; 1 before any.
    public int GetWaveLevel(int characterType)
    {
        int wave;
        return m_waveLevels.TryGetValue(characterType, out wave) ? wave : 1;
    }

    public int GetCharacterLevel(CharacterType characterType)
    {
        int level;
        return m_levels.TryGetValue((int)characterType, out level) ? level : 1;
    }

    /// <summary>
    /// Takes the level of that character's Actor; SaveLevelExp then stores it.
    /// </summary>
    public void CopyLevelExp(CharacterType characterType)
    {
        // Every Actor of that type writes the entry, so if several are found the last one wins;
        // nothing is written to disk here.
        foreach (Actor actor in Object.FindObjectsOfType(typeof(Actor)))
        {
            if (actor.m_characterType == characterType)
            {
                m_levels[(int)characterType] = actor.m_level;
            }
        }
    }

    public void SaveLevelExp()
    {
        Save();
    }

    public void AddSmsChargeInfo(SmsChargeInfo sci)
    {
        m_smsChargeInfos.Add(sci);
        Save();
    }

    // The pending charge at the current index, or null.
    public SmsChargeInfo GetSmsChargeInfo()
    {
        // Null when no charge is queued, since the index is then 0 and Count is 0.
        return m_smsChargeIndex < m_smsChargeInfos.Count ? m_smsChargeInfos[m_smsChargeIndex] : null;
    }

    public void UpdateSmsChargeInfo()
    {
        // Needs a queued charge: with none, GetSmsChargeInfo gives null and this throws a
        // NullReferenceException; ResetSmsChargeInfo has the same need.
        GetSmsChargeInfo().m_status = 1;
        Save();
    }

    public void ResetSmsChargeInfo()
    {
        GetSmsChargeInfo().m_status = 0;
        Save();
    }

    public void DelSmsChargeInfo()
    {
        // Removing shifts the next charge down into the same index, so the index stays unless the
        // removed charge was the last; example: three charges at index 2, removing leaves two and
        // the index wraps to 0.
        m_smsChargeInfos.RemoveAt(m_smsChargeIndex);
        if (m_smsChargeIndex >= m_smsChargeInfos.Count)
        {
            m_smsChargeIndex = 0;
        }
        Save();
    }

    // On to the next pending charge, back to the first after the last.
    public void UpdateChargeInfoIndex()
    {
        // Example: with three charges, index 2 becomes 3 and wraps to 0; with none the index stays
        // 0.
        m_smsChargeIndex++;
        if (m_smsChargeIndex >= m_smsChargeInfos.Count)
        {
            m_smsChargeIndex = 0;
        }
        Save();
    }

    // A failure prompt is owed; the shop shows it when it opens.
    public void SetPromptFlag()
    {
        // Saved at once so the owed prompt outlives a restart; UIShop.Start reads it and clears it
        // before showing the prompt.
        m_promptFlag = true;
        Save();
    }

    public bool GetPromptFlag()
    {
        return m_promptFlag;
    }

    public void ResetPromptFlag()
    {
        m_promptFlag = false;
        Save();
    }
}
