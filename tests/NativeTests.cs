using UnityEngine;
using Xunit;

public class NativeTests : GameTest
{
    [Fact]
    public void Listener_SurvivesSceneLoadsAndASecondOneRemovesItself()
    {
        // Loading the shop keeps the listener created at start, and no second copy is left behind.
        NativeCodeListener first = NativeCodeListener.Active;
        Do("load Shop", "run 2");
        Object[] listeners = Object.FindObjectsOfType(typeof(NativeCodeListener));
        Assert.Single(listeners);
        Assert.True(listeners[0] == first);
        Assert.Equal("NativeCodeListener", first.name);
    }

    [Fact]
    public void SamsungCallbacks_CreditByTheNumberInTheMessage()
    {
        OpenShop(0, 0);
        // The amount is read from the message after its prefix: "gems53" adds 53 gems and
        // "coins32000" adds 32000 gold, which is saved at once.
        SendToListener("BuySuccess", "gems53");
        SendToListener("BuySuccess", "coins32000");
        Assert.Equal(53, Player.GetRealSilicon());
        Assert.Equal(32000, PlayerInfo.Load().GetRealGold());
        Assert.Equal("PURCHASE SUCCESS", Text("Shop/IapResult/ResultStr"));
        Assert.Equal("32000", Text("Shop/Gold"));
        SendToListener("BuyFailure", "gems53");
        Assert.Equal("PURCHASE FAIL", Text("Shop/IapResult/ResultStr"));
    }

    [Fact]
    public void StoreCallbacks_CreditTheRightPackage()
    {
        OpenShop(0, 0);
        GooglePlayStore.Paid = true;
        Do("tap Shop/Bank/Button1", "tap Shop/Pay/CheckoutBG", "tap Shop/Pay/CheckoutItems/ScrollList/1/Button");
        Assert.Equal(138, Player.GetRealSilicon());
        // Builds a minimal character-select screen with a gems text and a purchase-confirm panel,
        // so that the store callbacks also update it: the gems text shows the new total and the
        // panel closes.
        GameObject select = new GameObject("CharacterSelect");
        Scenes.At(select, "Gems").AddComponent<SpriteText>();
        Scenes.At(select, "PurchaseConfirm");
        select.AddComponent<UICharacterSelect>();
        // These two callbacks credit the package named in BuyItemName; for soft_2 they add 220000
        // gold together.
        NativeCodeListener.BuyItemName = "soft_2";
        SendToListener("BuyTstoreItemReslutOk", "x");
        SendToListener("BuyVerizonItemReslutOk", "x");
        Assert.Equal(220000, Player.GetRealGold());
        Assert.Equal("138", Text("CharacterSelect/Gems"));
        Assert.False(Active("CharacterSelect/PurchaseConfirm"));
        // This callback credits the product id stored when the purchase began; hard_6 adds 1750
        // gems.
        NativeCodeListener.LAST_BUY_ITEM_ID = GooglePlay.Instance.prefix + "hard_6";
        SendToListener("BuyCMGCItemReslutOk", "x");
        Assert.Equal(138 + 1750, Player.GetRealSilicon());
        WiGameWrapper.Give("soft_1", 2);
        SendToListener("BuyWiItemReslutOk", "soft_1|3");
        Assert.Equal(220000 + 64000, Player.GetRealGold());
        // Code "004" adds 15 gems, and the shop's gems text follows the new balance.
        SendToListener("BuyWiGameCmgcPayReslutOk", "004");
        Assert.Equal(138 + 1750 + 15, Player.GetRealSilicon());
        Assert.Equal("" + (138 + 1750 + 15), Text("Shop/Gems"));
        Assert.Contains("[flurry] event EarnCurrency GemViaIap=Value:1750Num:1", Output.ToString());
    }

    [Fact]
    public void StoreRefusals_ShowAFailedPurchase()
    {
        OpenShop(0, 0);
        // The previous result is dismissed before each refusal, so the result string can only come
        // from that callback; no refusal credits anything.
        foreach (string callback in new string[] { "BuyGoogleItemReslutNo", "BuyGoogleItemReslutConsumeNo", "BuyTstoreItemReslutNo", "BuyVerizonItemReslutNo", "BuyCMGCItemReslutNo", "BuyWiItemReslutNo" })
        {
            Do("tap Shop/IapResult/ButtonOK");
            Assert.DoesNotContain("ResultStr", Screen());
            SendToListener(callback, "x");
            Do("run 3");
            Assert.Contains("ResultStr", Screen());
        }
        Assert.Equal(0, Player.GetRealGold() + Player.GetRealSilicon());
    }

    [Fact]
    public void PackageTables_CreditEveryProductAndItemCode()
    {
        OpenShop(0, 0);
        // The package tables are indexed from 0 and the product ids from 1: soft_1 credits
        // CoinNumber[0] and hard_1 credits GemNumber[0].
        for (int i = 0; i < 6; i++)
        {
            int gold = Player.GetRealGold();
            int gems = Player.GetRealSilicon();
            SendToListener("BuyGoogleItemReslutOk", GooglePlay.Instance.prefix + "soft_" + (i + 1));
            SendToListener("BuyGoogleItemReslutOk", GooglePlay.Instance.prefix + "hard_" + (i + 1));
            Assert.Equal(gold + PurchaseManager.CoinNumber[i], Player.GetRealGold());
            Assert.Equal(gems + PurchaseManager.GemNumber[i], Player.GetRealSilicon());
        }
        for (int i = 0; i < 3; i++)
        {
            int gold = Player.GetRealGold();
            int gems = Player.GetRealSilicon();
            // The six codes pair up: "00" + i and "00" + (i + 3) together add entry i of the coin
            // and gem tables.
            SendToListener("BuyWiGameCmgcPayReslutOk", "00" + i);
            SendToListener("BuyWiGameCmgcPayReslutOk", "00" + (i + 3));
            Assert.Equal(gold + PurchaseManager.WiGameCmgcCoinNumber[i], Player.GetRealGold());
            Assert.Equal(gems + PurchaseManager.WiGameCmgcGemNumber[i], Player.GetRealSilicon());
        }
    }

    [Fact]
    public void WiGameItems_BoughtBeforeAreDeliveredWhenTheShopOpens()
    {
        // Items the wrapper already holds are credited when the shop opens and their count drops
        // to 0; two of hard_2 come to 276 gems.
        WiGameWrapper.Give("hard_2", 2);
        OpenShop(0, 0);
        Assert.Equal(276, Player.GetRealSilicon());
        Assert.Equal(0, WiGameWrapper.GetItemNum("hard_2"));
    }

    [Fact]
    public void RevivalMenu_IsToldOfAPurchase()
    {
        // The revive menu shows the gems balance and refreshes it when a purchase arrives while it
        // is open.
        UIGameManager.Active.StartReviveMenu();
        Assert.Equal("0", Text("UIGameManager/ReviveMenu/Gems"));
        SendToListener("BuySuccess", "gems53");
        Assert.Equal("53", Text("UIGameManager/ReviveMenu/Gems"));
    }

    [Fact]
    public void Licence_IsRefusedAndStopsTheGame()
    {
        // The licence check is refused here, and the refusal ends the analytics session and quits
        // the game.
        VerizonLicense.Check();
        Assert.True(Engine.HasQuit);
        Assert.Contains("[flurry] session ended", Output.ToString());
    }

    [Fact]
    public void InternetCafePackage_IsCreditedWhenTheShopOpensAndDeletedOnTheServer()
    {
        GameServer.Packages["00:1a:2b:3c:4d:5e"] = "5000|20";
        OpenShop(0, 0);
        // The package is fetched when the shop opens, signed with the MD5 of the check key
        // followed by the MAC, and deleted on the server once it is credited.
        RunUntil(() => GameServer.Packages.Count == 0);
        Assert.Equal(5000, Player.GetRealGold());
        Assert.Equal(20, Player.GetRealSilicon());
        Assert.Equal("5000", Text("Shop/Gold"));
        Assert.Contains("/rockpay/get?macid=00:1a:2b:3c:4d:5e&v_code=" + Global.Md5Sum(Global.ServerCheckKey + "00:1a:2b:3c:4d:5e"), Output.ToString());
    }

    // Polls the pending charge's status once, as the listener does every 20 seconds.
    private void Poll()
    {
        NativeCodeListener.Active.StartGetMTStatus();
        RunUntil(() => !NativeCodeListener.Active.isGettingPbpStatus);
    }

    [Fact]
    public void SmsStatus_OperatorConfirmedThenDeliveredCreditsTheGems()
    {
        OpenShop(0, 0);
        Global.SendSms(Global.productInfo[0], Global.Walnut);
        // MT 2 with DN 0 sets the charge's status to 1, DN 1 sets it back to 0, and DN 4 credits
        // the 50 gems, clears the charge and shows success.
        GameServer.MTStatus = "2";
        GameServer.DNStatus = "0";
        Poll();
        Assert.Equal(1, Player.GetSmsChargeInfo().m_status);
        GameServer.DNStatus = "1";
        Poll();
        Assert.Equal(0, Player.GetSmsChargeInfo().m_status);
        GameServer.DNStatus = "4";
        Poll();
        Assert.Equal(50, Player.GetRealSilicon());
        Assert.Null(Player.GetSmsChargeInfo());
        Assert.Equal("PURCHASE SUCCESS", Text("Shop/PayPrompt/Title"));
    }

    [Fact]
    public void SmsStatus_OtherCodesMoveOnDropOrOweAPrompt()
    {
        Global.SendSms(Global.productInfo[0], Global.Walnut);
        Global.SendSms(Global.productInfo[1], Global.Gold);
        // With two charges queued, MT 0 and MT 4 each switch to the other charge (102, then 101),
        // and after MT 3 no charge is left.
        GameServer.MTStatus = "0";
        Poll();
        Assert.Equal(102, Player.GetSmsChargeInfo().m_productId);
        GameServer.MTStatus = "4";
        Poll();
        Assert.Equal(101, Player.GetSmsChargeInfo().m_productId);
        GameServer.MTStatus = "3";
        Poll();
        Assert.Null(Player.GetSmsChargeInfo());
        Global.SendSms(Global.productInfo[1], Global.Gold);
        // MT 2 with DN 5 drops the charge and saves a flag; the next time the shop opens it shows
        // a failure prompt, clears the flag and credits nothing.
        GameServer.MTStatus = "2";
        GameServer.DNStatus = "5";
        Poll();
        Assert.Null(Player.GetSmsChargeInfo());
        Assert.True(PlayerInfo.Load().GetPromptFlag());
        OpenShop(0, 0);
        Assert.Equal("PURCHASE FAIL", Text("Shop/PayPrompt/Title"));
        Assert.False(Player.GetPromptFlag());
        Assert.Equal(0, Player.GetRealGold());
    }

    [Fact]
    public void Analytics_SessionsFollowPauseResumeAndQuit_AndKeysAreLogged()
    {
        // Pausing ends the analytics session without a game-start event; resuming starts a session
        // with the Android id and logs that event.
        Do("pause");
        Assert.Contains("[flurry] session ended", Output.ToString());
        Assert.DoesNotContain("StartGameSession", Output.ToString());
        Do("resume");
        Assert.Contains("[flurry] session started (" + Global.FlurryAndroidUseId + ")", Output.ToString());
        Assert.Contains("[flurry] event StartGameSession Enter Game=", Output.ToString());
        Do("key Escape");
        Assert.Contains("[log] KeyCode.Escape", Output.ToString());
        Do("quit");
        Assert.True(Engine.HasQuit);
    }
}
