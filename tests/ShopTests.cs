/*
 * Checks the shop scene: exchanging gems and gold, levelling a character up, and the bank's three
 * purchase routes, which are SMS, an internet-cafe payment page and the Play Store. Each test
 * opens the shop with a given balance and taps named buttons through the host. It then reads back
 * texts, the screen dump, the log and the saved player. The failure tests change the network,
 * country or product list between taps to reach each prompt.
 */
using UnityEngine;
using StriveEnums;
using Xunit;

public class ShopTests : GameTest
{
    private const string Exchange = "Shop/BankExchange/";
    private const string Pay = "Shop/Pay/";
    private const string Prompt = "Shop/PayPrompt/";
    private const string Fail = "WE WERE UNABLE TO COMPLETE THE PURCHASE";

    [Fact]
    public void ExchangeGemsForGold_StopsAtTheBalanceAndMovesTheAmounts()
    {
        OpenShop(100, 7);
        Do("tap Shop/Bank/Exchange");
        // Only the chosen direction's panel is shown, so for gems to gold the reverse Buy button
        // is inactive.
        Assert.Null(Text(Exchange + "ButtonBuy_Anti"));
        for (int i = 0; i < 8; i++)
        {
            // With 7 gems, 8 taps stop at 7 because the count cannot pass the balance; at 500 gold
            // per gem that is 3500 gold.
            Do("tap " + Exchange + "BGBlack/IconLeft/ButtonAdd");
        }
        Assert.Equal("7", Text(Exchange + "BGBlack/IconLeft/IconLeftNum"));
        Assert.Equal("3500", Text(Exchange + "BGBlack/IconRight/IconLRightNum"));
        // One step back leaves 6 gems, worth 3000 gold: 100 + 3000 gives 3100 gold, 7 − 6 leaves 1
        // gem, and the save holds the same.
        Do("tap " + Exchange + "BGBlack/IconLeft/ButtonSub", "tap " + Exchange + "ButtonBuy");
        Assert.Equal("3100", Text("Shop/Gold"));
        Assert.Equal("1", Text("Shop/Gems"));
        Assert.Equal(3100, PlayerInfo.Load().GetRealGold());
        Assert.DoesNotContain("ButtonBuy", Screen());
    }

    [Fact]
    public void ExchangeGoldForGems_CountsInStepsAndRoundsTheBalanceDown()
    {
        OpenShop(2500, 0);
        Do("tap Shop/Bank/AntiExchange");
        Assert.Null(Text(Exchange + "ButtonBuy"));
        for (int i = 0; i < 3; i++)
        {
            // The count stops at the balance rounded down to a whole gem, 2000 of 2500, which buys
            // 2 gems and leaves 500 gold.
            Do("tap " + Exchange + "BGBlack/IconLeft_Anti/ButtonAdd");
        }
        Assert.Equal("2000", Text(Exchange + "BGBlack/IconLeft_Anti/IconLeftNum"));
        Assert.Equal("2", Text(Exchange + "BGBlack/IconRight_Anti/IconLRightNum"));
        Do("tap " + Exchange + "ButtonBuy_Anti");
        Assert.Equal(500, Player.GetRealGold());
        Assert.Equal(2, Player.GetRealSilicon());
    }

    [Fact]
    public void Exchange_IsCappedAtTheMaximum_AndRefusedWhenTheBalanceFell()
    {
        OpenShop(0, 500);
        Do("tap Shop/Bank/Exchange");
        // Five calls past the maximum still leave the count at MAX_EXCHANGE_NUM.
        for (int i = 0; i < UIShop.MAX_EXCHANGE_NUM + 5; i++)
        {
            UIShop.Active.AddExchangeNum();
        }
        Assert.Equal("" + UIShop.MAX_EXCHANGE_NUM, Text(Exchange + "BGBlack/IconLeft/IconLeftNum"));
        // The balance falls below the chosen count after it was set, so Buy is refused: nothing
        // moves and the panel stays open.
        Player.SubSilicon(450);
        Do("tap " + Exchange + "ButtonBuy");
        Assert.Equal(50, Player.GetRealSilicon());
        Assert.Equal(0, Player.GetRealGold());
        Assert.NotNull(Text(Exchange + "ButtonBuy"));
    }

    [Fact]
    public void LevelUp_WithEnoughGold_PaysRaisesTheLevelAndSurvivesARestart()
    {
        OpenShop(6000, 0);
        // The first level-up costs 5000 gold; paying it leaves 1000 of 6000, and the new level's
        // maximum hp is 560.
        Do("tap Shop/ButtonLevelUp");
        Assert.Equal("5000", Text("Shop/SimpleLevelUp/Cost"));
        Do("tap Shop/SimpleLevelUp/ButtonLevelUp");
        Assert.Equal("1000", Text("Shop/Gold"));
        Assert.Equal(560, UIShop.Active.transform.FindChild("Character").GetComponent<Actor>().m_maxHp);
        Assert.DoesNotContain("SimpleLevelUp/ButtonLevelUp", Screen());
        // Reloading the player from the save and reopening the shop shows that level 2 was stored,
        // with the next level costing 12000.
        DataCache.CurrentPlayerInfo = PlayerInfo.Load();
        Do("load Shop", "run 2", "tap Shop/ButtonLevelUp");
        Assert.Equal(2, UIShop.Active.transform.FindChild("Character").GetComponent<Actor>().m_level);
        Assert.Equal("12000", Text("Shop/SimpleLevelUp/Cost"));
    }

    [Fact]
    public void LevelUp_WithoutEnoughGold_SaysSoAndChangesNothing()
    {
        // One gold short of the 5000 cost, the tap shows a message and leaves the gold, level 1
        // and the panel unchanged.
        OpenShop(4999, 0);
        Do("tap Shop/ButtonLevelUp", "tap Shop/SimpleLevelUp/ButtonLevelUp");
        Assert.Contains("Shop/ScreenInfo: You Have Not Enough SoftCurrency!", Screen());
        Assert.Equal(4999, Player.GetRealGold());
        Assert.Equal(1, Player.GetCharacterLevel(CharacterType.Assault));
        Assert.NotNull(Text("Shop/SimpleLevelUp/ButtonLevelUp"));
    }

    [Fact]
    public void LevelUpRows_ShowArrowsAndPercentRows()
    {
        // Levelling a Sniper once and reopening the panel compares current and next values row by
        // row: hp rises, defence falls to 13, and critical shows one value, 20%, with no arrow.
        UICharacterSelect.SelectCharacterType = CharacterType.Sniper;
        Player.AddGold(6000);
        OpenShop(0, 0);
        Do("tap Shop/ButtonLevelUp", "tap Shop/SimpleLevelUp/ButtonLevelUp", "tap Shop/ButtonLevelUp");
        string rows = "Shop/SimpleLevelUp/Rows/";
        string screen = Screen();
        Assert.Contains(rows + "Hp/Arrow/UP_ICON", screen);
        Assert.DoesNotContain(rows + "Hp/Arrow/DOWN_ICON", screen);
        Assert.Contains(rows + "Defense/Arrow/DOWN_ICON", screen);
        Assert.DoesNotContain(rows + "Defense/Arrow/UP_ICON", screen);
        Assert.Contains(rows + "Defense/Num2_TEXT: 13", screen);
        Assert.DoesNotContain(rows + "Critical/Arrow", screen);
        Assert.Contains(rows + "Critical/Num1_TEXT: 20%", screen);
        Assert.DoesNotContain(rows + "Critical/Num2_TEXT", screen);
        // Num2 starts an icon's width past num1: "490" is 30 wide and the icon 20.
        Assert.Equal(50, Host.Resolve(rows + "Hp/Num2_TEXT").GetComponent<EZScreenPlacement>().screenPos.x);
        // In Arabic the title is anchored middle-left, and Num2 sits at −20, the icon's width on
        // the other side.
        UICharacterSelect.LanguageType = TextDataEnum.ARABIC;
        Do("tap Shop/SimpleLevelUp/ButtonBack", "tap Shop/ButtonLevelUp");
        SpriteText title = Host.Resolve(rows + "Hp/TITLE_TEXT").GetComponent<SpriteText>();
        Assert.Equal(SpriteText.Anchor_Pos.Middle_Left, title.Anchor);
        Assert.Equal(-20, Host.Resolve(rows + "Hp/Num2_TEXT").GetComponent<EZScreenPlacement>().screenPos.x);
    }

    [Fact]
    public void SubMenu_ComesInWithTheSweepingLight()
    {
        OpenShop(0, 0);
        Do("tap Shop/Bank/Exchange");
        // The light shows when the submenu opens and is removed after a few frames; Back closes
        // the submenu.
        Assert.Contains("Shop/BankExchange/BgLight: <sprite>", Screen());
        Do("run 3");
        Assert.DoesNotContain("BgLight", Screen());
        Do("tap " + Exchange + "ButtonBack");
        Assert.DoesNotContain("BankExchange", Screen());
    }

    // The SMS route up to the sent message, for the bank entry at 'bank'.
    private void SendSms(int bank, int item)
    {
        // 'item' is the row in the telco's product list.
        Do("tap Shop/Bank/Button" + bank, "tap " + Pay + "PbpBG", "tap " + Pay + "LogoItems/ScrollList/" + item + "/Button");
        Do("tap " + Pay + "InfoTerm/ButtonAccept", "tap " + Pay + "SmsConfirm/ButtonSend");
    }

    [Fact]
    public void SmsRoute_SendsTheMessageSavesTheChargeAndWaits()
    {
        OpenShop(0, 0);
        // Bank entry 2 on the SMS route lists the telco's logo and products; row 1 is 130 walnut
        // for PHP50.
        Do("tap Shop/Bank/Button2", "tap " + Pay + "PbpBG");
        Assert.Equal("[DemoTelco logo]", Text(Pay + "LogoItems/DemoTelco(Clone)"));
        Assert.Equal("130", Text(Pay + "LogoItems/ScrollList/1/Button/Number"));
        Do("tap " + Pay + "LogoItems/ScrollList/1/Button");
        Assert.Equal("PAY PHP50?", Text(Pay + "InfoTerm/ConfirmTitle"));
        Do("tap " + Pay + "InfoTerm/ButtonAccept");
        Assert.Equal("FINAL FURY WOULD LIKE TO SEND A MESSAGE TO 2910.", Text(Pay + "SmsConfirm"));
        Do("tap " + Pay + "SmsConfirm/ButtonSend");
        // Sending logs the SMS and saves the pending charge to disk at once, before any answer.
        Assert.Contains("[sms] to 2910: 102 ", Output.ToString());
        PlayerInfo.SmsChargeInfo charge = PlayerInfo.Load().GetSmsChargeInfo();
        Assert.Equal(Global.Walnut, charge.m_currencyType);
        Assert.Equal(130, charge.m_currencyNumber);
        Assert.Equal("CONNECTING...", Text("Shop/Loading"));
        // Input is locked while connecting, so further taps are refused and logged.
        Do("tap Shop/Bank/Button0");
        Assert.Contains("input is locked", Output.ToString());
        RunUntil(() => Text(Prompt + "Title") == "CONGRATULATIONS");
        Assert.Null(Text("Shop/Loading"));
        // Then the charge is polled; the stand-in server answers that it failed.
        RunUntil(() => Text(Prompt + "Title") == "PURCHASE FAIL");
        Assert.Null(Player.GetSmsChargeInfo());
    }

    [Fact]
    public void SmsRoute_ForAGoldEntry_ListsAndChargesGold()
    {
        OpenShop(0, 0);
        // Bank entry 8 sells gold, so both its rows and the saved charge are in gold.
        Do("tap Shop/Bank/Button8", "tap " + Pay + "PbpBG");
        Assert.Equal("30000", Text(Pay + "LogoItems/ScrollList/0/Button/Number"));
        SendSms(8, 0);
        Assert.Equal(Global.Gold, Player.GetSmsChargeInfo().m_currencyType);
        Assert.Equal(30000, Player.GetSmsChargeInfo().m_currencyNumber);
    }

    [Fact]
    public void SmsRoute_FailuresShowTheirOwnPrompt()
    {
        OpenShop(0, 0);
        // With no network the route is refused both when the SMS route is chosen and when the
        // message is sent.
        Device.NetworkReachable = false;
        Do("tap Shop/Bank/Button0", "tap " + Pay + "PbpBG");
        Assert.Equal("TO START A PURCHASE, YOU NEED TO HAVE A NETWORK CONNECTION.", Text(Prompt + "Content"));
        Device.NetworkReachable = true;
        Do("tap Shop/Bank/Button0", "tap " + Pay + "PbpBG", "tap " + Pay + "LogoItems/ScrollList/0/Button", "tap " + Pay + "InfoTerm/ButtonAccept");
        Device.NetworkReachable = false;
        Do("tap " + Pay + "SmsConfirm/ButtonSend");
        Assert.Equal("TO START A PURCHASE, YOU NEED TO HAVE A NETWORK CONNECTION.", Text(Prompt + "Content"));
        Device.NetworkReachable = true;
        // With country id 0 the send fails with a prompt naming the country code, and no charge is
        // saved.
        Global.countryId = 0;
        SendSms(0, 0);
        Global.countryId = 1;
        Assert.Equal("UNABLE TO SEND A MESSAGE. PLEASE TRY LATER. CANNOT GET COUNTRY ID FOR: ph", Text(Prompt + "Content"));
        Assert.Null(Player.GetSmsChargeInfo());
        System.Collections.Generic.List<Global.ProductInfo> products = Global.productInfo;
        // An empty product list leaves nothing to offer; the list is static, so it is restored
        // right after the taps.
        Global.productInfo = new System.Collections.Generic.List<Global.ProductInfo>();
        Do("tap Shop/Bank/Button0", "tap " + Pay + "PbpBG");
        Global.productInfo = products;
        Assert.Equal("NO AVAILABLE ITEM TO PURCHASE. PLEASE TRY LATER.", Text(Prompt + "Content"));
        Do("tap " + Prompt + "ButtonOK");
        Assert.DoesNotContain("PayPrompt", Screen());
    }

    [Fact]
    public void InternetCafeRoute_OpensThePaymentPageForGemsOrGold()
    {
        OpenShop(0, 0);
        // The internet-cafe route opens the payment page in the browser with the device's MAC and
        // the entry's currency, walnutrium for entry 1 and gold for entry 7, and it closes the
        // route choice.
        Do("tap Shop/Bank/Button1", "tap " + Pay + "RockpayBG");
        Assert.Contains("[browser] open " + Global.RockPayUrl + "macid=00:1a:2b:3c:4d:5e&type=walnutrium", Output.ToString());
        Assert.DoesNotContain("RockpayBG", Screen());
        Do("tap Shop/Bank/Button7", "tap " + Pay + "RockpayBG");
        Assert.Contains("&type=gold", Output.ToString());
    }

    [Fact]
    public void PlayStoreRoute_ShowsEachPackagesPriceAndTheUnpaidAnswerUnlocksInput()
    {
        OpenShop(0, 0);
        Do("tap Shop/Bank/Button6", "tap " + Pay + "CheckoutBG");
        Assert.Equal("$0.99", Text(Pay + "CheckoutItems/ScrollList/0/Button/Money"));
        Assert.Equal("$8.99", Text(Pay + "CheckoutItems/ScrollList/3/Button/Money"));
        Assert.Equal("428000", Text(Pay + "CheckoutItems/ScrollList/3/Button/Number"));
        // GooglePlayStore.Paid is false by default, so the store answers not paid: the result
        // shows failure, the loading text clears, input unlocks, and OK removes the submenu mask.
        Do("tap " + Pay + "CheckoutItems/ScrollList/3/Button");
        Assert.Contains("[play store] purchase " + GooglePlay.Instance.prefix + "soft_4: not paid", Output.ToString());
        Assert.Equal("PURCHASE FAIL", Text("Shop/IapResult/ResultStr"));
        Assert.Null(Text("Shop/Loading"));
        Assert.False(UIManager.instance.IsInputLocked());
        Do("tap Shop/IapResult/ButtonOK");
        Assert.False(Active("Shop/SubMenuMask"));
        Assert.Equal(0, Player.GetRealGold());
    }

    [Fact]
    public void PlayStoreRoute_IsRefusedWithoutBillingSupport()
    {
        OpenShop(0, 0);
        // BillingSupported values 0 and 2 give different refusals; the default of 1 lets the route
        // open.
        GooglePlayStore.BillingSupported = 0;
        Do("tap Shop/Bank/Button0", "tap " + Pay + "CheckoutBG");
        Assert.Equal("YOUR DEVICE DOES NOT SUPPORT IN-APP BILLING OR YOU HAVE NO NETWORK CONNECTION.", Text(Prompt + "Content"));
        GooglePlayStore.BillingSupported = 2;
        Do("tap Shop/Bank/Button0", "tap " + Pay + "CheckoutBG");
        Assert.Equal("YOUR DEVICE DOES NOT SUPPORT IN-APP BILLING.", Text(Prompt + "Content"));
    }

    [Fact]
    public void StorePrices_AreTakenOnIPhoneAndOSXOnly()
    {
        OpenShop(0, 0);
        // On Android the price update is ignored; on iPhone "gems138" sets entry 1's price as
        // currency plus amount, while "coins138" leaves entry 6 at $0.99.
        SendToListener("RefreshPrice", "gems138|US$|2.49");
        Assert.Equal("$1.99", Text("Shop/Bank/Button1/Price"));
        Application.platform = RuntimePlatform.IPhonePlayer;
        SendToListener("RefreshPrice", "gems138|US$|2.49");
        SendToListener("RefreshPrice", "coins138|US$|9");
        Assert.Equal("US$2.49", Text("Shop/Bank/Button1/Price"));
        Assert.Equal("$0.99", Text("Shop/Bank/Button6/Price"));
    }
}
