using UnityEngine;

/// <summary>
/// EZ GUI's button as the game extended it: a tap calls the target's method by name with
/// ButtonParam, and the shop's item buttons go straight to the shop.
/// </summary>
public class UIButton : MonoBehaviour
{
    public enum ButtonType
    {
        NORMAL,
        START_BUY_CHECKOUT,
        START_BUY_PBP
    }

    public ButtonType m_buttonType = ButtonType.NORMAL;
    public int ButtonParam;
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = string.Empty;

    public void Tap()
    {
        if (m_buttonType == ButtonType.START_BUY_CHECKOUT)
        {
            UIShop.Active.TapCheckoutItem(ButtonParam);
        }
        else if (m_buttonType == ButtonType.START_BUY_PBP)
        {
            UIShop.Active.TapPbpItem(ButtonParam);
        }
        else
        {
            scriptWithMethodToInvoke.SendMessage(methodToInvoke, ButtonParam);
        }
    }
}
