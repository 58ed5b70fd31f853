using UnityEngine;
using StriveEnums;

/// <summary>
/// The character select screen. Its statics carry the chosen language and character into the
/// other scenes.
/// </summary>
public class UICharacterSelect : MonoBehaviour
{
    public static UICharacterSelect Active;
    public static TextDataEnum LanguageType = (TextDataEnum)Utility.GetLanguage();
    public static CharacterType SelectCharacterType = CharacterType.Assault;

    private SpriteText m_gemText;
    private GameObject m_purchaseConfirm;

    void Awake()
    {
        Active = this;
        m_gemText = transform.FindChild("Gems").GetComponent<SpriteText>();
        m_purchaseConfirm = transform.FindChild("PurchaseConfirm").gameObject;
    }

    // A store purchase made from this screen has ended; on success the new gems are shown.
    public void BuyIapItem(bool success)
    {
        if (success)
        {
            m_gemText.Text = string.Empty + DataCache.CurrentPlayerInfo.GetRealSilicon();
        }
    }

    public void PurchaseConfirmFinished()
    {
        m_purchaseConfirm.SetActiveRecursively(false);
        if (UIManager.instance)
        {
            UIManager.instance.UnlockInput();
        }
    }
}
