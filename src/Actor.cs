using UnityEngine;
using StriveEnums;

/// <summary>
/// A character: its type, its saved level and the max HP of that level.
/// </summary>
public class Actor : MonoBehaviour
{
    public CharacterType m_characterType;
    public int m_level = 1;
    public int m_maxHp;

    void Awake()
    {
        m_characterType = UICharacterSelect.SelectCharacterType;
        m_level = DataCache.CurrentPlayerInfo.GetCharacterLevel(m_characterType);
        RecoutMaxHp();
    }

    public void RecoutMaxHp()
    {
        CharacterData data = DataTables.GetCharacterData(m_characterType, m_level);
        if (data != null)
        {
            m_maxHp = data.m_hp;
        }
    }
}
