using UnityEngine;

/// <summary>
/// The in-game UI: the music of a finished wave, the Facebook post dialog and the revive menu.
/// </summary>
public class UIGameManager : MonoBehaviour
{
    public static UIGameManager Active;
    public AudioClip WaveFinishedMusic;
    private GameObject m_facebookPost;
    private GameObject m_reviveMenu;
    private SpriteText m_reviveGemText;

    void Awake()
    {
        Active = this;
        m_facebookPost = transform.FindChild("FacebookPost").gameObject;
        m_reviveMenu = transform.FindChild("ReviveMenu").gameObject;
        m_reviveGemText = transform.FindChild("ReviveMenu/Gems").GetComponent<SpriteText>();
    }

    // Opens the post dialog; its FacebookPost fills the text when it starts.
    public void ShowFacebookPost()
    {
        m_facebookPost.SetActiveRecursively(true);
    }

    public void StartReviveMenu()
    {
        m_reviveMenu.SetActiveRecursively(true);
        m_reviveGemText.Text = string.Empty + DataCache.CurrentPlayerInfo.GetRealSilicon();
    }

    // A purchase made for the revive has ended; on success the open menu shows the new gems.
    public void ReviveBuySuccess(bool success)
    {
        if (success && m_reviveMenu.active)
        {
            m_reviveGemText.Text = string.Empty + DataCache.CurrentPlayerInfo.GetRealSilicon();
        }
    }
}
