using UnityEngine;

/// <summary>
/// The level being played: its audio source, and the gold and gems picked up in it.
/// </summary>
public class LevelInfo : MonoBehaviour
{
    public static LevelInfo Active;
    public static int m_gainGold;
    public static int m_gainGem;

    void Awake()
    {
        Active = this;
        m_gainGold = 0;
        m_gainGem = 0;
    }

    public AudioSource GetAudioSource()
    {
        return GetComponent<AudioSource>();
    }

    public static int GetGainGlod()
    {
        return m_gainGold;
    }

    public static int GetGemGain()
    {
        return m_gainGem;
    }
}
