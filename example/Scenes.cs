/*
 * Builds every scene as object trees in code. Register adds one builder per scene name and stores
 * prefab objects under their resource paths; each builder makes its objects and adds the
 * components the scripts use when its scene loads. Every child is reached through At, which walks
 * a slash-separated path and creates any missing part, so calls naming the same path all add
 * components to one object. Text and the two Button overloads add a SpriteText, or a UIButton
 * wired to a target script, a method name and a parameter. Objects that start hidden are switched
 * off only after their children exist.
 */
using UnityEngine;

/// <summary>
/// The engine's part that its scene files did: the scenes with every child that the scripts look
/// up, and the prefabs that Resources.Load asks for. Sprites and art are blank; a label stands in
/// where the player would see a picture. Scene 0 is the endless level, scene 1 the shop.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The scene names come from Global, so this is where Global's static constructor runs, and
    /// settings.txt is read if that has not happened yet. The endless level is added first, then
    /// the shop.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene(Global.EndlessSceneName, BuildEndlessLevel);
        Engine.AddScene(Global.ShopSceneName, BuildShop);
        RegisterItemPrefab("UI/SHOP/Item_Pbp_Walnutrium", "GEMS");
        RegisterItemPrefab("UI/SHOP/Item_Pbp_Gold", "GOLD");
        GameObject terms = new GameObject("InfoTermText");
        terms.AddComponent<SpriteText>().Text = "THE PRICE IS CHARGED TO YOUR PHONE BILL BY YOUR OPERATOR. TAP ACCEPT TO GO ON.";
        Resources.Register("UI/SHOP/InfoTermText", terms);
        // The logo's object name and its resource key both come from the logoName setting, so
        // changing that setting changes the path that must be loaded.
        GameObject logo = new GameObject(Global.logoName);
        logo.AddComponent<SpriteText>().Text = "[" + Global.logoName + " logo]";
        logo.AddComponent<EZScreenPlacement>();
        Resources.Register("UI/Shop/RojoTelcoLogo/" + Global.logoName, logo);
    }

    private static void RegisterItemPrefab(string path, string label)
    {
        // The object takes the last path part as its name: UI/SHOP/Item_Pbp_Gold gives
        // Item_Pbp_Gold. A path with no slash gives -1 + 1 = 0 and keeps the whole path.
        GameObject item = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        item.AddComponent<SpriteText>().Text = label;
        UIButton button = At(item, "Button").AddComponent<UIButton>();
        // The buy button is given a button type but no target or method. Its Number and Money
        // texts start empty.
        button.m_buttonType = UIButton.ButtonType.START_BUY_PBP;
        Text(item, "Button/Number", string.Empty);
        Text(item, "Button/Money", string.Empty);
        Resources.Register(path, item);
    }

    // Finds or makes the object at a path below root.
    public static GameObject At(GameObject root, string path)
    {
        // FindChild follows the first child with each name, so a path leads to exactly one object.
        // A part missing there is created under the current object, which makes At both a lookup
        // and a builder.
        Transform current = root.transform;
        foreach (string part in path.Split('/'))
        {
            Transform next = current.FindChild(part);
            if (next == null)
            {
                next = new GameObject(part).transform;
                next.parent = current;
            }
            current = next;
        }
        return current.gameObject;
    }

    private static SpriteText Text(GameObject root, string path, string text)
    {
        // Adds a SpriteText to whatever object At returns, whether it already existed or was just
        // made, and sets its text.
        SpriteText sprite = At(root, path).AddComponent<SpriteText>();
        sprite.Text = text;
        return sprite;
    }

    private static UIButton Button(GameObject root, string path, MonoBehaviour target, string method, int param)
    {
        UIButton button = At(root, path).AddComponent<UIButton>();
        // The button keeps the script, the method's name and the parameter. The shop's twelve bank
        // buttons differ only in this parameter.
        button.scriptWithMethodToInvoke = target;
        button.methodToInvoke = method;
        button.ButtonParam = param;
        return button;
    }

    private static UIButton Button(GameObject root, string path, MonoBehaviour target, string method, string label)
    {
        UIButton button = Button(root, path, target, method, 0);
        // The label goes on the button's own object, and the parameter is left at 0.
        button.gameObject.AddComponent<SpriteText>().Text = label;
        return button;
    }

    private static void Common()
    {
        // Both scenes get these two objects. Host.Tap reads UIManager.instance to check whether
        // input is locked.
        new GameObject("UIManager").AddComponent<UIManager>();
        new GameObject("NativeCodeListener").AddComponent<NativeCodeListener>();
    }

    private static void BuildEndlessLevel()
    {
        Common();
        GameObject levelInfo = new GameObject("LevelInfo");
        levelInfo.AddComponent<LevelInfo>();
        levelInfo.AddComponent<AudioSource>();
        new GameObject("NetworkLevelLoad").AddComponent<NetworkLevelLoad>();

        // EndlessLevel's Awake looks up the children Disconnect and LevelEnd by these names, so
        // the names must stay as they are.
        GameObject level = new GameObject("EndlessLevel");
        level.AddComponent<EndlessLevel>();
        // The lost-connection text exists from the start but stays inactive, and so is left out of
        // Host's listings until something activates it.
        Text(level, "Disconnect", "CONNECTION LOST").gameObject.active = false;
        GameObject end = At(level, "LevelEnd");
        EndlessLevelEnd levelEnd = end.AddComponent<EndlessLevelEnd>();
        Text(end, "Title_MissionCompleted", string.Empty).gameObject.AddComponent<UIPanel>();
        At(end, "BG");
        // The title children use these spellings and the per-player numbers below use their own,
        // so each list must match the names its readers ask for.
        foreach (string title in new string[] { "Waves", "Time", "EnemiesKilled", "Bosskilled", "BestCombo", "PerfectWave", "Score" })
        {
            Text(end, "Titles/Text_" + title, string.Empty);
        }
        for (int p = 1; p <= 2; p++)
        {
            string player = "Player" + p;
            Text(end, player + "/Name_Player", string.Empty);
            foreach (string number in new string[] { "Waves", "Time", "EnemiesKilled", "BossKilled", "BestCombo", "PerfectWaves", "Score" })
            {
                Text(end, player + "/Number_" + number, string.Empty);
            }
            foreach (string rank in new string[] { "S", "A", "B", "C" })
            {
                // The rank children are named S, A, B and C, the same strings EndlessLevel.GetRank
                // returns, so the rank to show can be found by that name. Only S gets the 1.5 s
                // Rank clip.
                Text(end, player + "_Rank/" + rank, "RANK " + rank);
            }
            At(end, player + "_Rank/S").AddComponent<Animation>().AddClip("Rank", 1.5f);
        }
        // Restart and Quit each carry P1 and P2 labels. Host's peer command marks player 2 through
        // NetworkLevelLoad or m_quitAlready, not through these buttons.
        Button(end, "Button_Restart", levelEnd, "Restart", 0);
        Text(end, "Button_Restart/P1", "P1 READY");
        Text(end, "Button_Restart/P2", "P2 READY");
        Text(end, "Button_Restart/Text", string.Empty);
        Button(end, "Button_Quit", levelEnd, "Quit", 0);
        Text(end, "Button_Quit/P1", "P1 QUIT");
        Text(end, "Button_Quit/P2", "P2 QUIT");
        Text(end, "Button_Quit/Text", string.Empty);
        Button(end, "Reward", levelEnd, "SkipReward", 0);
        Text(end, "Reward/Text_Reward", string.Empty);
        Text(end, "Reward/Icon_Money/Text", string.Empty);
        Text(end, "Reward/Icon_Rocks/Text", string.Empty);

        GameObject ui = new GameObject("UIGameManager");
        ui.AddComponent<UIGameManager>().WaveFinishedMusic = new AudioClip("WaveFinished");
        Text(ui, "FacebookPost/describe_TEXT", string.Empty);
        FacebookPost post = At(ui, "FacebookPost/Post").AddComponent<FacebookPost>();
        Button(ui, "FacebookPost/Post/OK", post, "TapOK", "POST");
        Button(ui, "FacebookPost/Post/No", post, "TapNo", "NO THANKS");
        // The post panel and, below, the revive menu are switched off together with all their
        // children after being built. Host lists none of their buttons until they are activated.
        At(ui, "FacebookPost").SetActiveRecursively(false);
        Text(ui, "ReviveMenu/Gems", string.Empty);
        At(ui, "ReviveMenu").SetActiveRecursively(false);
    }

    private static void BuildShop()
    {
        Common();
        GameObject shopObject = new GameObject("Shop");
        UIShop shop = shopObject.AddComponent<UIShop>();
        Text(shopObject, "Gold", string.Empty);
        Text(shopObject, "Gems", string.Empty);
        At(shopObject, "Character").AddComponent<Actor>();
        GameObject info = At(shopObject, "ScreenInfo");
        info.AddComponent<SpriteText>();
        info.AddComponent<ScreenInfo>();
        // Bank buttons 0 to 11 pass their own index as the parameter. The exchange, anti-exchange
        // and back buttons pass their BankButtonType values cast to int.
        for (int i = 0; i < 12; i++)
        {
            Button(shopObject, "Bank/Button" + i, shop, "TapBankButton", i);
            Text(shopObject, "Bank/Button" + i + "/Number", string.Empty);
            Text(shopObject, "Bank/Button" + i + "/Price", string.Empty);
        }
        Button(shopObject, "Bank/Exchange", shop, "TapBankButton", (int)StriveEnums.BankButtonType.EXCHANGE);
        Button(shopObject, "Bank/AntiExchange", shop, "TapBankButton", (int)StriveEnums.BankButtonType.ANTI_EXCHANGE);
        Button(shopObject, "Bank/Back", shop, "TapBankButton", (int)StriveEnums.BankButtonType.BACK);
        Button(shopObject, "ButtonLevelUp", shop, "ShowSimpleLevelUpMenu", "LEVEL UP");

        At(shopObject, "SubMenuMask");
        GameObject exchange = At(shopObject, "BankExchange");
        // Each sub menu gets its own BgLight child before its other children.
        Light(exchange);
        Text(exchange, "BGBlack/IconLeft", "GEMS");
        Text(exchange, "BGBlack/IconLeft/IconLeftNum", "0");
        // Each side of the exchange has a count text with + and - buttons. The _Anti children are
        // the reverse direction, gold to gems, which ButtonBuy_Anti buys.
        Button(exchange, "BGBlack/IconLeft/ButtonAdd", shop, "AddExchangeNum", "+");
        Button(exchange, "BGBlack/IconLeft/ButtonSub", shop, "SubExchangeNum", "-");
        Text(exchange, "BGBlack/IconRight", "GOLD");
        Text(exchange, "BGBlack/IconRight/IconLRightNum", "0");
        Text(exchange, "BGBlack/IconLeft_Anti", "GOLD");
        Text(exchange, "BGBlack/IconLeft_Anti/IconLeftNum", "0");
        Button(exchange, "BGBlack/IconLeft_Anti/ButtonAdd", shop, "AddExchangeAntiNum", "+");
        Button(exchange, "BGBlack/IconLeft_Anti/ButtonSub", shop, "SubExchangeAntiNum", "-");
        Text(exchange, "BGBlack/IconRight_Anti", "GEMS");
        Text(exchange, "BGBlack/IconRight_Anti/IconLRightNum", "0");
        Button(exchange, "ButtonBuy", shop, "ExchangeHardToSoft", "BUY");
        Button(exchange, "ButtonBuy_Anti", shop, "ExchangeSoftToHard", "BUY");
        Button(exchange, "ButtonBack", shop, "HideBankSubMenuExchange", "BACK");

        GameObject pay = At(shopObject, "Pay");
        Light(pay);
        // Each of the three ways to pay calls its own UIShop method. The three UIScrollList
        // objects built below start with no items.
        Button(pay, "PbpBG", shop, "TapPbp", "PAY BY SMS");
        Button(pay, "RockpayBG", shop, "TapRockpay", "PAY AT AN INTERNET CAFE");
        Button(pay, "CheckoutBG", shop, "TapCheckout", "PAY IN THE PLAY STORE");
        Button(pay, "ButtonClose", shop, "HidePay", "CLOSE");
        At(pay, "LogoItems/Logo");
        At(pay, "LogoItems/ScrollList").AddComponent<UIScrollList>();
        Text(pay, "InfoTerm/ConfirmTitle", string.Empty);
        At(pay, "InfoTerm/ScrollList").AddComponent<UIScrollList>();
        Button(pay, "InfoTerm/ButtonAccept", shop, "TapAcceptBuy", "ACCEPT");
        Text(pay, "SmsConfirm", string.Empty);
        Button(pay, "SmsConfirm/ButtonSend", shop, "TapSendSms", "SEND");
        Button(pay, "SmsConfirm/ButtonCancel", shop, "TapCancelSms", "CANCEL");
        At(pay, "CheckoutItems/ScrollList").AddComponent<UIScrollList>();

        GameObject prompt = At(shopObject, "PayPrompt");
        Light(prompt);
        Text(prompt, "Title", string.Empty);
        Text(prompt, "Content", string.Empty);
        Button(prompt, "ButtonOK", shop, "HidePromptMenu", "OK");
        Text(shopObject, "Loading", "CONNECTING...");
        GameObject result = At(shopObject, "IapResult");
        Text(result, "ResultStr", string.Empty);
        Button(result, "ButtonOK", shop, "HideBuyResult", "OK");

        GameObject levelUp = At(shopObject, "SimpleLevelUp");
        Light(levelUp);
        Text(levelUp, "Cost", string.Empty);
        // Each of the five rows gets a down and an up arrow icon, 20 by 20, plus three texts, all
        // with EZScreenPlacement: ten icons and fifteen texts in all.
        foreach (string row in new string[] { "Level", "Hp", "Attack", "Defense", "Critical" })
        {
            foreach (string arrow in new string[] { "Arrow/DOWN_ICON", "Arrow/UP_ICON" })
            {
                GameObject icon = At(levelUp, "Rows/" + row + "/" + arrow);
                icon.AddComponent<PackedSprite>().ImageSize = new Vector2(20, 20);
                icon.AddComponent<EZScreenPlacement>();
            }
            foreach (string text in new string[] { "TITLE_TEXT", "Num1_TEXT", "Num2_TEXT" })
            {
                Text(levelUp, "Rows/" + row + "/" + text, string.Empty).gameObject.AddComponent<EZScreenPlacement>();
            }
        }
        Button(levelUp, "ButtonLevelUp", shop, "procesCharacterLevelUp", "LEVEL UP");
        Button(levelUp, "ButtonBack", shop, "HideSimpleLevelUpMenu", "BACK");

        // At finds SubMenuMask and Loading again here, now that everything is built. Only each
        // object's own active flag is cleared.
        At(shopObject, "SubMenuMask").active = false;
        At(shopObject, "Loading").active = false;
    }

    // The light that sweeps over a sub menu's background as it comes in.
    private static void Light(GameObject subMenu)
    {
        // Host's screen listing prints this light as <sprite> once it is visible.
        At(subMenu, "BgLight").AddComponent<PackedSprite>();
    }
}
