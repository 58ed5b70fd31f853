using UnityEngine;

/// <summary>
/// Loading and leaving the level in network play.
/// </summary>
public class NetworkLevelLoad : MonoBehaviour
{
    public static NetworkLevelLoad ACTIVE;

    void Awake()
    {
        ACTIVE = this;
    }

    // Player 'index' is ready to play again; the results screen shows it.
    public void CallReadyToRestart(int index)
    {
        EndlessLevel.Active.m_levelEnd.m_restartReady[index] = true;
    }

    // The server loads the level again for both players.
    public void OnStartLoadNetWorkGame()
    {
        Global.LoadScene2Level();
    }

    public void QuitNetworkPlay()
    {
        Global.IsNetWork = false;
        Global.LoadScene(Global.ShopSceneName);
    }
}
