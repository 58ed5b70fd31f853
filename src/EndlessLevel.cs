using UnityEngine;

/// <summary>
/// The endless level: each player's statistics, the score and rank made from them, and the end of
/// the level, which opens the results screen and drives it every frame.
/// </summary>
public class EndlessLevel : MonoBehaviour
{
    public enum PlayerIndex
    {
        P1,
        P2
    }

    public static EndlessLevel Active;

    public int[] m_wave = new int[2];
    public int[] m_time = new int[2];
    public int[] m_enemyKilledNumber = new int[2];
    public int[] m_bossKilledNumber = new int[2];
    public int[] m_bestCombo = new int[2];
    public int[] m_perfectWave = new int[2];
    // The difficulty: 0 easy, 1 normal, 2 hard.
    public int m_star;
    public GameObject m_disconnectUiObject;
    public EndlessLevelEnd m_levelEnd;
    private bool m_levelEnded;

    void Awake()
    {
        Active = this;
        m_disconnectUiObject = transform.FindChild("Disconnect").gameObject;
        m_levelEnd = transform.FindChild("LevelEnd").GetComponent<EndlessLevelEnd>();
    }

    void Update()
    {
        if (m_levelEnded)
        {
            m_levelEnd.UpdateLevelEnd();
        }
    }

    public void EndLevel()
    {
        m_levelEnded = true;
        m_levelEnd.Activate();
    }

    public int CalculateScore(PlayerIndex index)
    {
        int i = (int)index;
        return (m_wave[i] * 1000 + m_enemyKilledNumber[i] * 10 + m_bossKilledNumber[i] * 500 + m_bestCombo[i] * 20 + m_perfectWave[i] * 300) * (m_star + 1);
    }

    // The name of the child of the player's rank object that shows the rank.
    public string GetRank(PlayerIndex index)
    {
        int score = CalculateScore(index);
        if (score >= 50000)
        {
            return "S";
        }
        else if (score >= 30000)
        {
            return "A";
        }
        else if (score >= 15000)
        {
            return "B";
        }
        return "C";
    }

    // A tenth of this player's score in gold; the client of a network game is player 2.
    public int GetCoinNumberReward()
    {
        return CalculateScore(Global.IsNetWork && !Network.isServer ? PlayerIndex.P2 : PlayerIndex.P1) / 10;
    }
}
