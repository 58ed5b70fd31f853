// Stand-ins for the stores, billing services and licence check that the game's native plug-ins
// reach. They answer unpaid: the Play store replies to a purchase with BuyGoogleItemReslutNo sent to
// the NativeCodeListener object, WiGame holds no items, and the licence check always refuses. Only
// a test's own call may set them otherwise (Paid, Give).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GooglePlayStore
{
    // 1: in-app billing supported; 0: not supported or no network; 2: unknown.
    public static int BillingSupported = 1;

    public static int GetBillingSupported()
    {
        return Device.NetworkReachable ? BillingSupported : 0;
    }
    public static bool Paid;

    private static string s_prefix = GooglePlay.Instance.prefix;
    private static Dictionary<string, string> s_prices = new Dictionary<string, string>
    {
        { s_prefix + "hard_1", "$0.99" }, { s_prefix + "hard_2", "$1.99" },
        { s_prefix + "hard_3", "$3.99" }, { s_prefix + "hard_4", "$5.99" },
        { s_prefix + "hard_5", "$7.99" }, { s_prefix + "hard_6", "$19.99" },
        { s_prefix + "soft_1", "$0.99" }, { s_prefix + "soft_2", "$2.99" },
        { s_prefix + "soft_3", "$5.99" }, { s_prefix + "soft_4", "$8.99" },
        { s_prefix + "soft_5", "$12.99" }, { s_prefix + "soft_6", "$29.99" },
    };

    public static string GetPrice(string productId)
    {
        string price;
        return s_prices.TryGetValue(productId, out price) ? price : string.Empty;
    }

    public static void Purchase(string productId)
    {
        Console.WriteLine("[play store] purchase " + productId + (Paid ? ": paid" : ": not paid"));
        GameObject.Find("NativeCodeListener").SendMessage(Paid ? "BuyGoogleItemReslutOk" : "BuyGoogleItemReslutNo", productId);
    }
}

public static class WiGameWrapper
{
    private static Dictionary<string, int> s_items = new Dictionary<string, int>();

    public static int GetItemNum(string name)
    {
        int num;
        return s_items.TryGetValue(name, out num) ? num : 0;
    }

    public static bool UseItem(string name)
    {
        if (GetItemNum(name) <= 0)
        {
            return false;
        }
        s_items[name]--;
        return true;
    }

    // For a test's own call: items bought on WiGame and not yet used.
    public static void Give(string name, int num)
    {
        s_items[name] = GetItemNum(name) + num;
    }
}

public static class VerizonLicense
{
    // The native check answers through the NativeCodeListener object; it never licenses.
    public static void Check()
    {
        GameObject.Find("NativeCodeListener").SendMessage("VerizonCheckLicense", "0");
    }
}
