/*
 * Handles the shop's comparison rows, character level-ups, bank exchange between silicon and gold,
 * and the payment submenu with its SMS, RockPay and Google checkout paths. TapBankButton routes a
 * bank tap either to ShowBankSubMenuExchange, whose +/- buttons edit m_bankExchangeNum until
 * ExchangeHardToSoft or ExchangeSoftToHard spends it, or to ShowPaySubmenu. ShowPaySubmenu records
 * m_lastBankButtonType, rebuilds every list from it and shows the payment-method panel; the Tap
 * handlers then swap panels until a purchase starts. An SMS purchase sets m_smsTimer, which
 * UpdateSmsTime counts down until FinishSmsWaiting closes the loading overlay. ShowConnectingIAP
 * locks UI input and HideConnectingIAP unlocks it, so each lock needs a later hide call.
 */
using UnityEngine;
using StriveEnums;
using System;

public partial class UIShop : MonoBehaviour
{
    /// <summary>
    /// Fills one comparison row with a title, the old value num1 and the new value num2, shows an
    /// up or down arrow between them, and lays the parts out left to right, or right to left for
    /// Arabic.
    /// </summary>
    private void processRecodeShow(GameObject recode, string title, float num1, float num2, bool isPercent)
    {
        // DOWN_ICON and UP_ICON are later placed at the same x, so the comparison below decides
        // which one of them is visible.
        PackedSprite left_pack = recode.transform.FindChild("Arrow/DOWN_ICON").GetComponent<PackedSprite>();
        EZScreenPlacement left_place = recode.transform.FindChild("Arrow/DOWN_ICON").GetComponent<EZScreenPlacement>();
        PackedSprite right_pack = recode.transform.FindChild("Arrow/UP_ICON").GetComponent<PackedSprite>();
        EZScreenPlacement right_place = recode.transform.FindChild("Arrow/UP_ICON").GetComponent<EZScreenPlacement>();

        SpriteText title_text = recode.transform.FindChild("TITLE_TEXT").GetComponent<SpriteText>();
        EZScreenPlacement title_place = recode.transform.FindChild("TITLE_TEXT").GetComponent<EZScreenPlacement>();
        SpriteText num1_text = recode.transform.FindChild("Num1_TEXT").GetComponent<SpriteText>();
        EZScreenPlacement num1_place = recode.transform.FindChild("Num1_TEXT").GetComponent<EZScreenPlacement>();
        SpriteText num2_text = recode.transform.FindChild("Num2_TEXT").GetComponent<SpriteText>();
        EZScreenPlacement num2_place = recode.transform.FindChild("Num2_TEXT").GetComponent<EZScreenPlacement>();

        // A higher new value shows the up arrow and a lower one shows the down arrow. When the
        // values are equal, both arrows and num2 are hidden and only num1 shows. The comparison
        // runs before any percent scaling, which does not change the order.
        if (num2 > num1)
        {
            right_pack.Hide(false);
            left_pack.Hide(true);
            num2_text.Hide(false);
        }
        else if (num2 == num1)
        {
            right_pack.Hide(true);
            left_pack.Hide(true);
            num2_text.Hide(true);
        }
        else
        {
            right_pack.Hide(true);
            left_pack.Hide(false);
            num2_text.Hide(false);
        }

        // Percent values arrive as fractions; for example 0.5 and 0.75 become "50%" and "75%".
        if (isPercent)
        {
            num1 *= 100;
            num2 *= 100;

            num1_text.Text = num1.ToString() + "%";
            num2_text.Text = num2.ToString() + "%";
        }
        else
        {
            num1_text.Text = num1.ToString();
            num2_text.Text = num2.ToString();
        }
        title_text.Text = title;

        // Arabic layout anchors the numbers on their right edge and builds the row leftward from x
        // = 30, with the title 20 units to the right of that start.
        if (UICharacterSelect.LanguageType == TextDataEnum.ARABIC)
        {
            // The title text is written again after its anchor changes, so it is set under the new
            // anchor.
            string l_temp_text = title_text.Text;
            title_text.Anchor = SpriteText.Anchor_Pos.Middle_Left;
            title_text.Text = l_temp_text;
            num1_text.Anchor = SpriteText.Anchor_Pos.Middle_Right;
            num2_text.Anchor = SpriteText.Anchor_Pos.Middle_Right;

            // Measured widths are screen widths multiplied by the text's local x scale, so scaled
            // text still gets the right spacing.
            float l_icon_width = right_pack.ImageSize.x;
            float l_num1_width = num1_text.TotalScreenWidth * num1_text.transform.localScale.x;
            float l_num2_width = num2_text.TotalScreenWidth * num2_text.transform.localScale.x;
            float l_space_pos = 30;

            title_place.PositionOnScreen(new Vector3(l_space_pos + 20, title_place.screenPos.y, title_place.screenPos.z));
            num1_place.PositionOnScreen(new Vector3(l_space_pos, num1_place.screenPos.y, num1_place.screenPos.z));
            // Example: num1 width 40 and icon width 20 put num1's right edge at 30, both arrows
            // centred at 30 - 40 - 10 = -20, and num2's right edge at 30 - 40 - 20 = -30. The
            // arrows take their y from num1.
            right_place.PositionOnScreen(new Vector3(l_space_pos - l_num1_width - l_icon_width / 2, num1_place.screenPos.y, num1_place.screenPos.z));
            left_place.PositionOnScreen(new Vector3(l_space_pos - l_num1_width - l_icon_width / 2, num1_place.screenPos.y, num1_place.screenPos.z));
            num2_place.PositionOnScreen(new Vector3(l_space_pos - l_num1_width - l_icon_width, num2_place.screenPos.y, num2_place.screenPos.z));
        }
        else
        {
            // The left-to-right layout starts at x = 0. The title and num1 share that x; only
            // their own screen y separates them.
            float l_icon_width = right_pack.ImageSize.x;
            float l_num1_width = num1_text.TotalScreenWidth * num1_text.transform.localScale.x;
            float l_num1_space = 0;
            float l_num2_width = num2_text.TotalScreenWidth * num2_text.transform.localScale.x;
            float l_num2_space = 0;
            float l_title_width = title_text.TotalScreenWidth;
            float l_total_width = l_icon_width + l_num1_width + l_num1_space + l_num2_width + l_num2_space + l_title_width;
            float l_space_pos = 0;

            title_place.PositionOnScreen(new Vector3(l_space_pos, title_place.screenPos.y, title_place.screenPos.z));
            num1_place.PositionOnScreen(new Vector3(l_space_pos, num1_place.screenPos.y, num1_place.screenPos.z));
            // Example: num1 width 40 and icon width 20 put both arrow centres at 0 + 40 + 10 = 50
            // and num2 at 60, directly after the arrow.
            right_place.PositionOnScreen(new Vector3(l_space_pos + l_num1_width + l_icon_width / 2, num1_place.screenPos.y, num1_place.screenPos.z));
            left_place.PositionOnScreen(new Vector3(l_space_pos + l_num1_width + l_icon_width / 2, num1_place.screenPos.y, num1_place.screenPos.z));
            num2_place.PositionOnScreen(new Vector3(l_space_pos + l_num1_width + l_icon_width, num2_place.screenPos.y, num2_place.screenPos.z));
        }
    }

    private void UpdateSubMenuBgLigt()
    {
        // Hides the current highlight only after its slide has finished. PlaySubMenuBgLightAnim
        // clears AnimatePositionFinish when the slide starts, so the highlight stays visible while
        // it is moving.
        if (m_CurSubMenuBgLight && m_CurSubMenuBgLight.AnimatePositionFinish)
        {
            m_CurSubMenuBgLight.Hide(true);
        }
    }

    private void HideSimpleLevelUpMenu()
    {
        // Plays the closing animation of the simple level-up submenu.
        PlayHideSubMenuAnimation(m_SimpleLevelUpSubmenu);
        return;
    }

    private void procesCharacterLevelUp()
    {
        // Levelling up needs data rows for both the current and the next level. When the next
        // level has no row, nothing happens. The price is the next level's m_cost.
        Actor l_actor = m_selectCharacter.GetComponent<Actor>();
        if (l_actor)
        {
            //get the current character
            CharacterData l_characterDate = DataTables.GetCharacterData(l_actor.m_characterType, l_actor.m_level);
            CharacterData l_nextCharacterDate = DataTables.GetCharacterData(l_actor.m_characterType, l_actor.m_level + 1);
            if (l_characterDate != null && l_nextCharacterDate != null)
            {
                // Balance check with a message. SubGold's return value also guards the purchase
                // below.
                if (DataCache.CurrentPlayerInfo.GetRealGold() < l_nextCharacterDate.m_cost)
                {
                    ScreenInfo.AddInfo("You Have Not Enough SoftCurrency!");
                    return;
                }

                if (DataCache.CurrentPlayerInfo.SubGold(l_nextCharacterDate.m_cost))
                {
                    // The level is raised before RecoutMaxHp so max HP is recomputed for the new
                    // level. The level and experience data are then copied, saved and shown.
                    l_actor.m_level++;
                    l_actor.RecoutMaxHp();

                    DataCache.CurrentPlayerInfo.CopyLevelExp(l_actor.m_characterType);
                    DataCache.CurrentPlayerInfo.SaveLevelExp();
                    UpdateText();

                    HideSimpleLevelUpMenu();
                    // string.Empty + cost turns the spent amount into the string the analytics
                    // call takes.
                    FlurryManager.LogEventWithPara("SpendCoins", string.Empty + l_nextCharacterDate.m_cost, "CharacterLevelUp");
                }
            }
        }
    }
    /*-----------------------------Bank Sub menu--------------------------------------*/
    public void ShowBankSubMenuBuy(int type)
    {
    }


    /*play the right sub menu bg light with the animation effects*/
    private void PlaySubMenuBgLightAnim()
    {
        // Unhides the highlight and slides it linearly from its start vector to its end vector
        // over 0.5 seconds with no delay. PositionFinish is passed as the end callback.
        if (m_CurSubMenuBgLight != null)
        {
            m_CurSubMenuBgLight.Hide(false);

            AnimatePosition.Do(m_CurSubMenuBgLight.gameObject, EZAnimation.ANIM_MODE.FromTo, m_CurSubMenuBgLightStartV, m_CurSubMenuBgLightEndV,
                                                EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0.0f, null, m_CurSubMenuBgLight.PositionFinish);
            // Cleared after the slide starts so UpdateSubMenuBgLigt will not hide the highlight
            // mid-slide.
            m_CurSubMenuBgLight.AnimatePositionFinish = false;
        }
    }

    private void HideBankSubMenuBuy()
    {
        // Clears the bank selection recorded by TapBankButton.
        m_curSelectBankButtonType = BankButtonType.NONE;
    }

    /// <summary>
    /// isAnti picks the gold-to-silicon direction. Both number labels are cached in fields that the
    /// Add/Sub methods write to, so this must run before any of them. Opening the menu resets the
    /// count and both labels to 0.
    /// </summary>
    public void ShowBankSubMenuExchange(bool isAnti)
    {
        if (isAnti)
        {
            m_bankExchangeSubMenuLeftNum = m_bankExchangeSubMenu.transform.FindChild("BGBlack/IconLeft_Anti/IconLeftNum").GetComponent<SpriteText>();
            m_bankExchangeSubMenuRightNum = m_bankExchangeSubMenu.transform.FindChild("BGBlack/IconRight_Anti/IconLRightNum").GetComponent<SpriteText>();
        }
        else
        {
            m_bankExchangeSubMenuLeftNum = m_bankExchangeSubMenu.transform.FindChild("BGBlack/IconLeft/IconLeftNum").GetComponent<SpriteText>();
            m_bankExchangeSubMenuRightNum = m_bankExchangeSubMenu.transform.FindChild("BGBlack/IconRight/IconLRightNum").GetComponent<SpriteText>();
        }

        m_bankExchangeSubMenuLeftNum.Text = "0";
        m_bankExchangeSubMenuRightNum.Text = "0";

        m_bankExchangeNum = 0;
        PlayShowSubMenuAnimation(m_bankExchangeSubMenu);
        // The whole menu is activated recursively first, then the other direction's icons and buy
        // button are switched off. In the reverse order, the recursive activation would turn them
        // back on.
        m_bankExchangeSubMenu.SetActiveRecursively(true);

        if (isAnti)
        {
            m_bankExchangeSubMenu.transform.FindChild("BGBlack/IconLeft").gameObject.SetActiveRecursively(false);
            m_bankExchangeSubMenu.transform.FindChild("BGBlack/IconRight").gameObject.SetActiveRecursively(false);
            m_bankExchangeSubMenu.transform.FindChild("ButtonBuy").gameObject.SetActiveRecursively(false);
        }
        else
        {
            m_bankExchangeSubMenu.transform.FindChild("BGBlack/IconLeft_Anti").gameObject.SetActiveRecursively(false);
            m_bankExchangeSubMenu.transform.FindChild("BGBlack/IconRight_Anti").gameObject.SetActiveRecursively(false);
            m_bankExchangeSubMenu.transform.FindChild("ButtonBuy_Anti").gameObject.SetActiveRecursively(false);
        }
    }

    public void HideBankSubMenuExchange()
    {
        PlayHideSubMenuAnimation(m_bankExchangeSubMenu);
    }

    public void AddExchangeNum()
    {
        // Silicon count for the silicon-to-gold direction, stepping by 1. It is capped first at
        // MAX_EXCHANGE_NUM and then at the silicon balance, so with a balance of 0 it falls back
        // to 0. The right label shows the gold received, count × HARD_TO_SOFT_RATE.
        m_bankExchangeNum++;
        if (m_bankExchangeNum > MAX_EXCHANGE_NUM)
        {
            m_bankExchangeNum = MAX_EXCHANGE_NUM;
        }

        if (m_bankExchangeNum > DataCache.CurrentPlayerInfo.GetRealSilicon())
        {
            m_bankExchangeNum = DataCache.CurrentPlayerInfo.GetRealSilicon();
        }

        m_bankExchangeSubMenuLeftNum.Text = m_bankExchangeNum.ToString();
        m_bankExchangeSubMenuRightNum.Text = (m_bankExchangeNum * HARD_TO_SOFT_RATE).ToString();
    }

    public void SubExchangeNum()
    {
        // Floors the count at 0 and refreshes both labels with the same formula as AddExchangeNum.
        m_bankExchangeNum--;
        if (m_bankExchangeNum < 0)
        {
            m_bankExchangeNum = 0;
        }

        m_bankExchangeSubMenuLeftNum.Text = m_bankExchangeNum.ToString();
        m_bankExchangeSubMenuRightNum.Text = (m_bankExchangeNum * HARD_TO_SOFT_RATE).ToString();
    }

    public void AddExchangeAntiNum()
    {
        // Gold count for the gold-to-silicon direction, stepping by SOFT_TO_HARD_RATE. Above the
        // gold balance, it drops to the balance rounded down to a multiple of the rate. With a
        // rate of 100 and 250 gold, the count stops at 200 and the right label shows 2 silicon.
        // Every path keeps the count a multiple of the rate.
        m_bankExchangeNum += SOFT_TO_HARD_RATE;
        if (m_bankExchangeNum > MAX_EXCHANGE_NUM * SOFT_TO_HARD_RATE)
        {
            m_bankExchangeNum = MAX_EXCHANGE_NUM * SOFT_TO_HARD_RATE;
        }

        if (m_bankExchangeNum > DataCache.CurrentPlayerInfo.GetRealGold())
        {
            m_bankExchangeNum = DataCache.CurrentPlayerInfo.GetRealGold() - DataCache.CurrentPlayerInfo.GetRealGold() % SOFT_TO_HARD_RATE;
        }

        m_bankExchangeSubMenuLeftNum.Text = m_bankExchangeNum.ToString();
        m_bankExchangeSubMenuRightNum.Text = (m_bankExchangeNum / SOFT_TO_HARD_RATE).ToString();
    }

    public void SubExchangeAntiNum()
    {
        // Starting from 0 and moving in whole steps keeps the count a multiple of
        // SOFT_TO_HARD_RATE; it is floored at 0.
        m_bankExchangeNum -= SOFT_TO_HARD_RATE;
        if (m_bankExchangeNum < 0)
        {
            m_bankExchangeNum = 0;
        }

        m_bankExchangeSubMenuLeftNum.Text = m_bankExchangeNum.ToString();
        m_bankExchangeSubMenuRightNum.Text = (m_bankExchangeNum / SOFT_TO_HARD_RATE).ToString();
    }

    public void ExchangeHardToSoft()
    {
        // Re-checks the balance at confirm time. Gold is added only if SubSilicon reports success,
        // so a failed deduction grants nothing.
        if (m_bankExchangeNum <= DataCache.CurrentPlayerInfo.GetRealSilicon())
        {
            if (DataCache.CurrentPlayerInfo.SubSilicon(m_bankExchangeNum))
            {
                DataCache.CurrentPlayerInfo.AddGold(m_bankExchangeNum * HARD_TO_SOFT_RATE);
                UpdateText();

                HideBankSubMenuExchange();

                FlurryManager.LogEventWithPara("SpendGems", string.Empty + m_bankExchangeNum, "ExchangeSoft");
            }
        }
    }

    public void ExchangeSoftToHard()
    {
        // Spends the gold count and adds count / SOFT_TO_HARD_RATE silicon. Because the count is
        // kept a multiple of the rate, no gold is lost to rounding.
        if (m_bankExchangeNum <= DataCache.CurrentPlayerInfo.GetRealGold())
        {
            if (DataCache.CurrentPlayerInfo.SubGold(m_bankExchangeNum))
            {
                DataCache.CurrentPlayerInfo.AddSilicon(m_bankExchangeNum / SOFT_TO_HARD_RATE);
                UpdateText();

                HideBankSubMenuExchange();

                FlurryManager.LogEventWithPara("SpendGold", string.Empty + m_bankExchangeNum, "ExchangeHard");
            }
        }
    }

    public void TapBankButton(int type)
    {
        // Every tap is logged under its enum name before it is handled.
        FlurryManager.LogEventWithPara("TapBankButton", ((BankButtonType)type).ToString(), "BankButton");

        if (type == (int)BankButtonType.BACK)
        {
            m_curSelectBankButtonType = (BankButtonType)type;
        }
        else if (type == (int)BankButtonType.EXCHANGE)
        {
            ShowBankSubMenuExchange(false);
            m_curSelectBankButtonType = (BankButtonType)type;
        }
        else if (type == (int)BankButtonType.ANTI_EXCHANGE)
        {
            ShowBankSubMenuExchange(true);
            m_curSelectBankButtonType = (BankButtonType)type;
        }
        else
        {
            // Any other value is used directly as an index into m_bankList, and that entry's
            // m_type picks the product. Both the HARD and SOFT groups open the pay submenu.
            // Out-of-range values skip the menu but are still recorded as the selection.
            if (type >= 0 && type < m_bankList.Length)
            {
                switch (m_bankList[type].m_type)
                {
                    case BankButtonType.HARD_1:
                    case BankButtonType.HARD_2:
                    case BankButtonType.HARD_3:
                    case BankButtonType.HARD_4:
                    case BankButtonType.HARD_5:
                    case BankButtonType.HARD_6:
                        ShowPaySubmenu(m_bankList[type].m_type);
                        break;
                    case BankButtonType.SOFT_1:
                    case BankButtonType.SOFT_2:
                    case BankButtonType.SOFT_3:
                    case BankButtonType.SOFT_4:
                    case BankButtonType.SOFT_5:
                    case BankButtonType.SOFT_6:
                        ShowPaySubmenu(m_bankList[type].m_type);
                        break;
                }
            }

            m_curSelectBankButtonType = (BankButtonType)type;
        }
    }

    /*-----------------------------Bank End-------------------------------------------*/

    //pay submenu
    void ShowPaySubmenu(BankButtonType type)
    {
        // Must be set before the Init calls, which read it to choose between silicon (walnutrium)
        // items and gold items.
        m_lastBankButtonType = type;

        InitTelcoLogo();
        InitPbpItems();
        InitInfoTerms();
        InitCheckoutItems();

        // Each opening starts on the payment-method choice with every later step hidden.
        ShowPaySelect(true);
        ShowLogoItemsSelect(false);
        ShowInfoTerm(false, 0);
        ShowSmsConfirm(false);
        ShowCheckoutItems(false);
        PlayShowSubMenuAnimation(m_paySubmenu);
    }

    void ShowPaySelect(bool isShow)
    {
        // The three payment-method backgrounds are shown or hidden together.
        GameObject obj = m_paySubmenu.transform.FindChild("PbpBG").gameObject;
        obj.SetActiveRecursively(isShow);

        GameObject obj2 = m_paySubmenu.transform.FindChild("RockpayBG").gameObject;
        obj2.SetActiveRecursively(isShow);

        GameObject obj3 = m_paySubmenu.transform.FindChild("CheckoutBG").gameObject;
        obj3.SetActiveRecursively(isShow);
    }

    void ShowLogoItemsSelect(bool isShow)
    {
        GameObject obj = m_paySubmenu.transform.FindChild("LogoItems").gameObject;
        obj.SetActiveRecursively(isShow);
    }

    void ShowCheckoutItems(bool isShow)
    {
        GameObject obj = m_paySubmenu.transform.FindChild("CheckoutItems").gameObject;
        obj.SetActiveRecursively(isShow);
    }

    void ShowInfoTerm(bool isShow, int id)
    {
        // Looks up the product with the given id and titles the confirmation "PAY " + currency
        // name + amount + "?". If no id matches, the previous title stays.
        GameObject obj = m_paySubmenu.transform.FindChild("InfoTerm").gameObject;
        obj.SetActiveRecursively(isShow);

        if (isShow)
        {
            SpriteText title = m_paySubmenu.transform.FindChild("InfoTerm/ConfirmTitle").GetComponent<SpriteText>();
            for (int i = 0; i < Global.productInfo.Count; i++)
            {
                if (Global.productInfo[i].m_id == id)
                {
                    title.Text = "PAY " + Global.productInfo[i].m_currencyName + Global.productInfo[i].m_currencyNumber + "?";
                    break;
                }
            }
        }
    }

    void ShowSmsConfirm(bool isShow)
    {
        GameObject obj = m_paySubmenu.transform.FindChild("SmsConfirm").gameObject;
        obj.SetActiveRecursively(isShow);

        if (isShow)
        {
            // Names the number the SMS will go to, Global.phoneNo.
            SpriteText title = m_paySubmenu.transform.FindChild("SmsConfirm").GetComponent<SpriteText>();
            title.Text = "FINAL FURY WOULD LIKE TO SEND A MESSAGE TO " + Global.phoneNo + ".";
        }
    }

    void InitInfoTerms()
    {
        // Rebuilds the terms list on each opening: the list is cleared, then a fresh instance of
        // the terms prefab is added.
        UIScrollList list = m_paySubmenu.transform.FindChild("InfoTerm/ScrollList").GetComponent<UIScrollList>();
        GameObject info = (GameObject)Instantiate(Resources.Load("UI/SHOP/InfoTermText"));
        list.ClearList(true);
        list.AddItem(info);
    }

    void InitTelcoLogo()
    {
        // The telco logo is created only once. If the prefab for Global.logoName fails to load,
        // m_telco stays null and the next opening tries again.
        if (m_telco != null)
        {
            //already been inited
            return;
        }

        GameObject parentObj = m_paySubmenu.transform.FindChild("LogoItems/Logo").gameObject;
        GameObject logoPrefab = (GameObject)Resources.Load("UI/Shop/RojoTelcoLogo/" + Global.logoName);
        if (logoPrefab == null)
        {
            return;
        }

        // The logo is placed relative to LogoItems/Logo and parented under LogoItems, so it shows
        // and hides with that panel.
        m_telco = (GameObject)Instantiate(logoPrefab);
        EZScreenPlacement adaptObj = m_telco.GetComponent<EZScreenPlacement>();
        adaptObj.relativeObject = parentObj.transform;
        Transform father = m_paySubmenu.transform.FindChild("LogoItems");
        m_telco.transform.parent = father.transform;
    }

    void InitPbpItems()
    {
        UIScrollList list = m_paySubmenu.transform.FindChild("LogoItems/ScrollList").GetComponent<UIScrollList>();
        GameObject walnutrium = (GameObject)Resources.Load("UI/SHOP/Item_Pbp_Walnutrium");
        GameObject gold = (GameObject)Resources.Load("UI/SHOP/Item_Pbp_Gold");
        list.ClearList(true);
        // Adds one row per Global.productInfo entry. The HARD_1..HARD_6 range test treats those
        // enum values as consecutive and picks the walnutrium prefab and amount; any other type
        // uses gold.
        for (int i = 0; i < Global.productInfo.Count; i++)
        {
            GameObject obj = null;
            if (m_lastBankButtonType >= BankButtonType.HARD_1 && m_lastBankButtonType <= BankButtonType.HARD_6)
            {
                obj = (GameObject)Instantiate(walnutrium);
            }
            else
            {
                obj = (GameObject)Instantiate(gold);
            }

            UIButton button = obj.transform.FindChild("Button").GetComponent<UIButton>();
            SpriteText number = obj.transform.FindChild("Button/Number").GetComponent<SpriteText>();
            SpriteText money = obj.transform.FindChild("Button/Money").GetComponent<SpriteText>();

            if (m_lastBankButtonType >= BankButtonType.HARD_1 && m_lastBankButtonType <= BankButtonType.HARD_6)
            {
                number.Text = string.Empty + Global.productInfo[i].m_walnutriumNumber;
            }
            else
            {
                number.Text = string.Empty + Global.productInfo[i].m_goldNumber;
            }
            money.Text = Global.productInfo[i].m_currencyName + Global.productInfo[i].m_currencyNumber;
            // The button carries the product id, which TapPbpItem stores and TapSendSms looks up.
            button.ButtonParam = Global.productInfo[i].m_id;

            list.AddItem(obj);
        }
    }

    void HidePay()
    {
        PlayHideSubMenuAnimation(m_paySubmenu);
    }

    void TapPbp()
    {
        // Network reachability is checked before SMS capability. Each failure closes the pay menu
        // and opens a prompt instead.
        if (!Global.IsNetworkReachable())
        {
            HidePay();
            ShowPbpPrompt("PURCHASE FAIL", "TO START A PURCHASE, YOU NEED TO HAVE A NETWORK CONNECTION.");
        }
        else if (Global.CanChargeViaSms())
        {
            ShowPaySelect(false);
            ShowLogoItemsSelect(true);
        }
        else
        {
            HidePay();
            ShowPbpPrompt("PURCHASE FAIL", "NO AVAILABLE ITEM TO PURCHASE. PLEASE TRY LATER.");
        }
    }

    void TapRockpay()
    {
        // The silicon group opens RockPay for walnutrium, every other type opens it for money, and
        // the pay menu closes in both cases.
        if (m_lastBankButtonType >= BankButtonType.HARD_1 && m_lastBankButtonType <= BankButtonType.HARD_6)
        {

            Global.OpenRockPayWithWalnutrium();
        }
        else
        {
            Global.OpenRockPayWithMoney();
        }
        HidePay();
    }

    void TapCheckout()
    {
        // GetIabSupported values 0 and 2 fail with different messages. Any other value shows the
        // checkout list.
        if (GooglePlay.Instance.GetIabSupported() == 0)
        {
            HidePay();
            //Not support 
            ShowPbpPrompt("PURCHASE FAIL", "YOUR DEVICE DOES NOT SUPPORT IN-APP BILLING OR YOU HAVE NO NETWORK CONNECTION.");
        }
        else if (GooglePlay.Instance.GetIabSupported() == 2)
        {
            HidePay();
            //unknown
            ShowPbpPrompt("PURCHASE FAIL", "YOUR DEVICE DOES NOT SUPPORT IN-APP BILLING.");
        }
        else
        {
            ShowPaySelect(false);
            ShowCheckoutItems(true);
        }
    }

    void InitCheckoutItems()
    {
        UIScrollList list = m_paySubmenu.transform.FindChild("CheckoutItems/ScrollList").GetComponent<UIScrollList>();
        GameObject walnutrium = (GameObject)Resources.Load("UI/SHOP/Item_Pbp_Walnutrium");
        GameObject gold = (GameObject)Resources.Load("UI/SHOP/Item_Pbp_Gold");
        list.ClearList(true);

        if (m_lastBankButtonType >= BankButtonType.HARD_1 && m_lastBankButtonType <= BankButtonType.HARD_6)
        {
            // Row i maps to HARD_1 + i, with its price read from Google Play, which treats the
            // HARD values as consecutive. For example, i = 2 gives HARD_3. The same enum value
            // goes into ButtonParam, and TapCheckoutItem casts it back.
            for (int i = 0; i < PurchaseManager.GemNumber.Length; i++)
            {
                GameObject obj = (GameObject)Instantiate(walnutrium);
                UIButton button = obj.transform.FindChild("Button").GetComponent<UIButton>();
                SpriteText number = obj.transform.FindChild("Button/Number").GetComponent<SpriteText>();
                SpriteText money = obj.transform.FindChild("Button/Money").GetComponent<SpriteText>();

                number.Text = string.Empty + PurchaseManager.GemNumber[i];
                money.Text = GooglePlay.Instance.GetPrice(BankButtonType.HARD_1 + i);
                button.m_buttonType = UIButton.ButtonType.START_BUY_CHECKOUT;
                button.ButtonParam = (int)BankButtonType.HARD_1 + i;

                list.AddItem(obj);
            }
        }
        else
        {
            // Gold rows mirror the silicon rows, counting from SOFT_1 over
            // PurchaseManager.CoinNumber.
            for (int i = 0; i < PurchaseManager.CoinNumber.Length; i++)
            {
                GameObject obj = (GameObject)Instantiate(gold);
                UIButton button = obj.transform.FindChild("Button").GetComponent<UIButton>();
                SpriteText number = obj.transform.FindChild("Button/Number").GetComponent<SpriteText>();
                SpriteText money = obj.transform.FindChild("Button/Money").GetComponent<SpriteText>();

                number.Text = string.Empty + PurchaseManager.CoinNumber[i];
                money.Text = GooglePlay.Instance.GetPrice(BankButtonType.SOFT_1 + i);
                button.m_buttonType = UIButton.ButtonType.START_BUY_CHECKOUT;
                button.ButtonParam = (int)BankButtonType.SOFT_1 + i;

                list.AddItem(obj);
            }
        }
    }

    public void TapCheckoutItem(int id)
    {
        // The loading overlay locks input before the Google purchase starts. The pay menu closes
        // while the overlay stays up until HideConnectingIAP runs, for example through
        // ShowBuyResult.
        ShowCheckoutItems(false);
        BankButtonType type = (BankButtonType)id;
        ShowConnectingIAP();
        GooglePlay.Instance.BuyGoogleItem(type);
        HidePay();
    }

    public void TapPbpItem(int id)
    {
        ShowLogoItemsSelect(false);
        // The chosen id is kept for TapSendSms after the terms step.
        m_productId = id;
        ShowInfoTerm(true, id);
    }

    void TapAcceptBuy()
    {
        // Accepting the terms moves from the info panel to the SMS confirmation.
        ShowInfoTerm(false, 0);
        ShowSmsConfirm(true);
    }

    void TapSendSms()
    {
        // Each productInfo entry whose id matches m_productId is sent, tagged Walnut for the
        // silicon group and Gold otherwise.
        for (int i = 0; i < Global.productInfo.Count; i++)
        {
            if (Global.productInfo[i].m_id == m_productId)
            {
                string type = Global.Gold;
                if (m_lastBankButtonType >= BankButtonType.HARD_1 && m_lastBankButtonType <= BankButtonType.HARD_6)
                {
                    type = Global.Walnut;
                }
                if (Global.SendSms(Global.productInfo[i], type))
                {
                    // On success, the loading overlay appears and m_smsTimer starts, so
                    // UpdateSmsTime can end the wait.
                    ShowConnectingIAP();
                    m_smsTimer = m_smsWaitingTime;
                    HidePay();
                }
                else
                {
                    HidePay();
                    // On failure, the message names the first missing requirement in this order:
                    // network, phone number, device id, country id (0 means not found), telco id.
                    // Otherwise a generic message is shown.
                    if (!Global.IsNetworkReachable())
                    {
                        ShowPbpPrompt("PURCHASE FAIL", "TO START A PURCHASE, YOU NEED TO HAVE A NETWORK CONNECTION.");
                    }
                    else if (string.IsNullOrEmpty(Global.phoneNo))
                    {
                        ShowPbpPrompt("PURCHASE FAIL", "UNABLE TO SEND A MESSAGE. PLEASE TRY LATER. PHONE NUMBER IS NULL.");
                    }
                    else if (string.IsNullOrEmpty(Global.GetDeviceId()))
                    {
                        ShowPbpPrompt("PURCHASE FAIL", "UNABLE TO SEND A MESSAGE. PLEASE TRY LATER. CANNOT GET DEVICE ID.");
                    }
                    else if (Global.countryId == 0)
                    {
                        ShowPbpPrompt("PURCHASE FAIL", "UNABLE TO SEND A MESSAGE. PLEASE TRY LATER. CANNOT GET COUNTRY ID FOR: " + Global.GetCountryCode().ToLower());
                    }
                    else if (Global.telcoId == 0)
                    {
                        ShowPbpPrompt("PURCHASE FAIL", "UNABLE TO SEND A MESSAGE. PLEASE TRY LATER. CANNOT GET TELCO ID FOR: " + Global.GetTelcoName().ToLower());
                    }
                    else
                    {
                        ShowPbpPrompt("PURCHASE FAIL", "UNABLE TO SEND A MESSAGE. PLEASE TRY LATER.");
                    }
                }
            }
        }
    }

    void TapCancelSms()
    {
        HidePay();
    }

    //Check the time to see if time outs when waiting for the sms response
    void UpdateSmsTime()
    {
        // A positive timer means an SMS reply is pending. The countdown uses Time.deltaTime, so it
        // measures seconds only when called once per frame. When it expires, the wait is ended and
        // reported as sent.
        if (m_smsTimer > 0.0f)
        {
            m_smsTimer -= Time.deltaTime;
            if (m_smsTimer <= 0.0f)
            {
                FinishSmsWaiting(true);
            }
        }
    }

    public void FinishSmsWaiting(bool flag)
    {
        // Closes the overlay and zeroes the timer so UpdateSmsTime stops counting. With flag
        // false, the wait ends without a message.
        HideConnectingIAP();
        m_smsTimer = 0.0f;
        if (flag)
        {
            ShowPbpPrompt("CONGRATULATIONS", "THANKS! WE'LL LET YOU KNOW WHEN YOUR PAYMENT IS CLEARED AND YOU CAN START ENJOYING YOUR MONSTER SHOOTING. IF YOU DON'T HEAR FROM US, PLEASE CHECK WITH YOUR PAYMENT PROVIDER.");
        }
    }

    public void ShowPbpPrompt(string title, string content)
    {
        // Fills and shows the shared prompt; every purchase failure above uses it.
        SpriteText titleText = m_payPromptSubmenu.transform.FindChild("Title").GetComponent<SpriteText>();
        SpriteText contentText = m_payPromptSubmenu.transform.FindChild("Content").GetComponent<SpriteText>();
        titleText.Text = title;
        contentText.Text = content;

        PlayShowSubMenuAnimation(m_payPromptSubmenu);
    }

    void HidePromptMenu()
    {
        // Plays the closing animation of the shared pay prompt opened by ShowPbpPrompt.
        PlayHideSubMenuAnimation(m_payPromptSubmenu);     
    }

    public void showWiGameBuyItem(BankButtonType type)
    {
    }  

    public void RefreshPrice(string producttype, int number, string price)
    {
        // Prices are applied only on iPhone and macOS players. Each non-null bank entry of the
        // matching group (Gem for HARD, Coin for SOFT) whose m_num equals number gets the price,
        // so several entries with the same amount all change.
        if (Application.platform == RuntimePlatform.IPhonePlayer
         || Application.platform == RuntimePlatform.OSXPlayer)
        {
            m_hasInitBankList = true;

            foreach (BankStruct bank in m_bankList)
            {
                if (bank == null)
                {
                    continue;
                }

                switch (bank.m_type)
                {
                    case BankButtonType.HARD_1:
                    case BankButtonType.HARD_2:
                    case BankButtonType.HARD_3:
                    case BankButtonType.HARD_4:
                    case BankButtonType.HARD_5:
                    case BankButtonType.HARD_6:
                        if (producttype == PurchaseManager.Gem)
                        {
                            if (number == bank.m_num)
                            {
                                bank.m_price = price;
                            }
                        }
                        break;
                    case BankButtonType.SOFT_1:
                    case BankButtonType.SOFT_2:
                    case BankButtonType.SOFT_3:
                    case BankButtonType.SOFT_4:
                    case BankButtonType.SOFT_5:
                    case BankButtonType.SOFT_6:
                        if (producttype == PurchaseManager.Coin)
                        {
                            if (number == bank.m_num)
                            {
                                bank.m_price = price;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            // Called after the loop so the display is refreshed once with all matched prices.
            UpdateNewPrice();
        }
    }

    public void ShowConnectingIAP()
    {
        // Input is locked only if a UIManager instance exists. HideConnectingIAP unlocks it under
        // the same check.
        if (UIManager.instance)
        {
            UIManager.instance.LockInput();
        }
        PlayShowSubMenuAnimation(m_bankLoading);
        m_bankLoading.SetActiveRecursively(true);
    }

    public void HideConnectingIAP()
    {
        if (UIManager.instance)
        {
            UIManager.instance.UnlockInput();
        }
        // The overlay is switched off directly, without a hiding animation.
        m_bankLoading.SetActiveRecursively(false);
    }

    public void ShowBuyResult(string text)
    {
        // Closes the loading overlay and unlocks input before showing the result. UpdateText then
        // refreshes the balances a purchase may have changed.
        HideConnectingIAP();
        m_IapReslut.SetActiveRecursively(true);
        PlayShowSubMenuAnimation(m_IapReslut);

        SpriteText title = m_IapReslut.transform.FindChild("ResultStr").GetComponent<SpriteText>();
        title.Text = text;
        UpdateText();

        m_SubMenuMask.SetActiveRecursively(true);
    }
}
