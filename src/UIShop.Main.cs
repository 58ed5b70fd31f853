/*
 * Collects the shop's UI pieces in Awake, parks every sub menu below the screen, and builds the
 * bank list with gem packs first and coin packs after, each taking its count from PurchaseManager
 * and its price from the Play store. Start then fills in the balances and prices, shows a failure
 * prompt owed from an earlier session, and asks NativeCodeListener to collect payments made
 * outside the shop. Each frame runs the SMS timer and the light sweep. Sub menus open by sliding
 * up from below in 0.2 seconds and close by sliding back down from wherever they stand.
 */
using UnityEngine;
using StriveEnums;

/// <summary>
/// The shop: the balances, the bank with its prices, the sub menus (exchange, pay, prompt,
/// connecting, purchase result, level-up) and their sweeping light. Every panel is found by its
/// child path when the shop wakes.
/// </summary>
public partial class UIShop : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at the shop that woke last; UIButton reaches the shop through it.
    /// </summary>
    public static UIShop Active;

    public const int MAX_EXCHANGE_NUM = 99;
    // Gold received for one gem, and gold paid for one gem.
    public const int HARD_TO_SOFT_RATE = 500;
    public const int SOFT_TO_HARD_RATE = 1000;

    public float m_smsTimer = 0.0f;
    private float m_smsWaitingTime = 10.0f;
    private BankStruct[] m_bankList;
    private bool m_hasInitBankList = false;
    private BankButtonType m_curSelectBankButtonType = BankButtonType.NONE;
    private BankButtonType m_lastBankButtonType = BankButtonType.NONE;
    private int m_bankExchangeNum = 0;
    private int m_productId = 0;

    private SpriteText m_goldText;
    private SpriteText m_gemText;
    private GameObject m_selectCharacter;
    private GameObject m_SubMenuMask;
    private GameObject m_bankExchangeSubMenu;
    private SpriteText m_bankExchangeSubMenuLeftNum;
    private SpriteText m_bankExchangeSubMenuRightNum;
    private GameObject m_paySubmenu;
    private GameObject m_payPromptSubmenu;
    private GameObject m_bankLoading;
    private GameObject m_IapReslut;
    private GameObject m_SimpleLevelUpSubmenu;
    private GameObject m_telco;

    private PackedSprite m_CurSubMenuBgLight;
    private Vector3 m_CurSubMenuBgLightStartV = new Vector3(-300, 0, 0);
    private Vector3 m_CurSubMenuBgLightEndV = new Vector3(300, 0, 0);
    // Where a sub menu stands on screen, and where it waits below the screen.
    private Vector3 m_subMenuInPos = Vector3.zero;
    private Vector3 m_subMenuOutPos = new Vector3(0, -640, 0);

    void Awake()
    {
        Active = this;
        // FindChild gives null for a path that is not there, and the chained call then throws, so
        // every path in this method must exist under the shop.
        m_goldText = transform.FindChild("Gold").GetComponent<SpriteText>();
        m_gemText = transform.FindChild("Gems").GetComponent<SpriteText>();
        m_selectCharacter = transform.FindChild("Character").gameObject;
        m_SubMenuMask = transform.FindChild("SubMenuMask").gameObject;
        m_bankExchangeSubMenu = transform.FindChild("BankExchange").gameObject;
        m_paySubmenu = transform.FindChild("Pay").gameObject;
        m_payPromptSubmenu = transform.FindChild("PayPrompt").gameObject;
        m_bankLoading = transform.FindChild("Loading").gameObject;
        m_IapReslut = transform.FindChild("IapResult").gameObject;
        m_SimpleLevelUpSubmenu = transform.FindChild("SimpleLevelUp").gameObject;
        // Only these six menus are moved; the mask and the character keep their places, and each
        // menu starts below the screen so it can slide in.
        foreach (GameObject subMenu in new GameObject[] { m_bankExchangeSubMenu, m_paySubmenu, m_payPromptSubmenu, m_bankLoading, m_IapReslut, m_SimpleLevelUpSubmenu })
        {
            subMenu.transform.localPosition = m_subMenuOutPos;
        }

        // Example: six gem packs and six coin packs give twelve entries, Button0 to Button5 for
        // HARD_1 to HARD_6 and Button6 to Button11 for SOFT_1 to SOFT_6.
        int gemKinds = PurchaseManager.GemNumber.Length;
        m_bankList = new BankStruct[gemKinds + PurchaseManager.CoinNumber.Length];
        for (int i = 0; i < m_bankList.Length; i++)
        {
            BankStruct bank = new BankStruct();
            // Enum arithmetic: with six gem kinds, index 7 gives SOFT_1 + 1, which is SOFT_2; each
            // list must hold at most six packs to stay within its own enum names.
            bank.m_type = (i < gemKinds) ? BankButtonType.HARD_1 + i : BankButtonType.SOFT_1 + (i - gemKinds);
            bank.m_num = (i < gemKinds) ? PurchaseManager.GemNumber[i] : PurchaseManager.CoinNumber[i - gemKinds];
            // Whatever string the store gives is kept and later shown as it is.
            bank.m_price = GooglePlay.Instance.GetPrice(bank.m_type);
            m_bankList[i] = bank;
            // Only the count is written here; the prices go on in UpdateNewPrice, which Start
            // calls.
            transform.FindChild("Bank/Button" + i + "/Number").GetComponent<SpriteText>().Text = string.Empty + bank.m_num;
        }
    }

    /// <summary>
    /// Shows the balances and prices, an owed failure prompt, and collects the packages paid
    /// elsewhere (WiGame items and the internet cafe).
    /// </summary>
    void Start()
    {
        UpdateText();
        UpdateNewPrice();
        // The flag is cleared before the prompt shows, so the prompt appears once even if the shop
        // is left with it still open.
        if (DataCache.CurrentPlayerInfo.GetPromptFlag())
        {
            DataCache.CurrentPlayerInfo.ResetPromptFlag();
            ShowPbpPrompt("PURCHASE FAIL", "WE WERE UNABLE TO COMPLETE THE PURCHASE. THIS MAY BE CAUSED BY CONNECTIVITY TO OPERATOR'S BILLING SYSTEM. ALSO, YOU MAY HAVE EXCEEDED YOU SPEND LIMIT. PLEASE TRY AGAIN LATER. \nCUASTOMER SERVICE: SUPPORT@BILLING.EXAMPLE");
        }
        // The static check runs even with no listener, but collecting the internet cafe packages
        // needs a live NativeCodeListener.
        NativeCodeListener.CheckAllUserCost();
        if (NativeCodeListener.Active)
        {
            NativeCodeListener.Active.StartRojoServerPackage();
        }
    }

    void Update()
    {
        UpdateSmsTime();
        UpdateSubMenuBgLigt();
    }

    public void UpdateText()
    {
        m_goldText.Text = string.Empty + DataCache.CurrentPlayerInfo.GetRealGold();
        m_gemText.Text = string.Empty + DataCache.CurrentPlayerInfo.GetRealSilicon();
    }

    // Each bank entry's price on its button.
    public void UpdateNewPrice()
    {
        for (int i = 0; i < m_bankList.Length; i++)
        {
            transform.FindChild("Bank/Button" + i + "/Price").GetComponent<SpriteText>().Text = m_bankList[i].m_price;
        }
    }

    // A sub menu slides in from below the screen, with the light sweeping over its background.
    private void PlayShowSubMenuAnimation(GameObject subMenu)
    {
        // Always starts from the parked position, so a menu that is already open replays its
        // slide; linear, 0.2 seconds, no delay and no callbacks.
        AnimatePosition.Do(subMenu, EZAnimation.ANIM_MODE.FromTo, m_subMenuOutPos, m_subMenuInPos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.2f, 0.0f, null, null);
        Transform light = subMenu.transform.FindChild("BgLight");
        // A menu with no BgLight child opens without a sweep, and m_CurSubMenuBgLight then keeps
        // the light found last.
        if (light != null)
        {
            m_CurSubMenuBgLight = light.GetComponent<PackedSprite>();
            PlaySubMenuBgLightAnim();
        }
    }

    private void PlayHideSubMenuAnimation(GameObject subMenu)
    {
        // Starts from the current position, so a menu closed in the middle of its slide goes down
        // from where it stands.
        AnimatePosition.Do(subMenu, EZAnimation.ANIM_MODE.FromTo, subMenu.transform.localPosition, m_subMenuOutPos, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.2f, 0.0f, null, null);
    }

    public void ShowBuyResult(bool success, string text)
    {
        // The text only goes to the log; the message shown depends on success alone.
        Debug.Log("Purchase " + (success ? "succeeded: " : "failed: ") + text);
        ShowBuyResult(success ? "PURCHASE SUCCESS" : "PURCHASE FAIL");
    }

    void HideBuyResult()
    {
        PlayHideSubMenuAnimation(m_IapReslut);
        // The mask goes off at once, while the result menu is still sliding away.
        m_SubMenuMask.SetActiveRecursively(false);
    }

    /// <summary>
    /// Opens the level-up menu with the selected character's values now and at the next level.
    /// </summary>
    void ShowSimpleLevelUpMenu()
    {
        Actor l_actor = m_selectCharacter.GetComponent<Actor>();
        CharacterData l_now = DataTables.GetCharacterData(l_actor.m_characterType, l_actor.m_level);
        // When there is no data for the next level, the current values are reused, so both columns
        // match.
        CharacterData l_next = DataTables.GetCharacterData(l_actor.m_characterType, l_actor.m_level + 1) ?? l_now;
        PlayShowSubMenuAnimation(m_SimpleLevelUpSubmenu);
        Transform rows = m_SimpleLevelUpSubmenu.transform.FindChild("Rows");
        processRecodeShow(rows.FindChild("Level").gameObject, "LEVEL", l_now.m_level, l_next.m_level, false);
        processRecodeShow(rows.FindChild("Hp").gameObject, "HP", l_now.m_hp, l_next.m_hp, false);
        processRecodeShow(rows.FindChild("Attack").gameObject, "ATTACK", l_now.m_attack, l_next.m_attack, false);
        processRecodeShow(rows.FindChild("Defense").gameObject, "DEFENSE", l_now.m_defense, l_next.m_defense, false);
        processRecodeShow(rows.FindChild("Critical").gameObject, "CRITICAL", l_now.m_critRate, l_next.m_critRate, true);
        // l_next is the very same object as l_now only when the fallback above was taken, and then
        // MAX is shown in place of a cost.
        m_SimpleLevelUpSubmenu.transform.FindChild("Cost").GetComponent<SpriteText>().Text = (l_next == l_now) ? "MAX" : string.Empty + l_next.m_cost;
    }
}
