using StriveEnums;

// One row of the character table: a character's stats at one level, and the gold it costs to
// reach that level.
public class CharacterData
{
    public CharacterType m_type;
    public int m_level;
    public int m_cost;
    public int m_hp;
    public int m_attack;
    public int m_defense;
    public float m_critRate;
}
