/*
 * Holds the game's settings and shared flags, and handles scene loading and the device calls for
 * paying. The static constructor runs when any Global member is first touched; it reads
 * settings.txt and copies each required key into its field. Repeated postImageLink and product
 * lines build lists instead. SendSms checks the settings and the network, sends the billing SMS
 * through Device, and only after a successful send records a SmsChargeInfo on
 * DataCache.CurrentPlayerInfo. The internet-cafe calls open a URL built from RockPayUrl and the
 * MAC address.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The game's settings, read from Data/settings.txt, its shared state and scene loading, and the
/// calls into the device for SMS billing and the internet cafe.
/// </summary>
public class Global
{
    /// <summary>
    /// Filled from a product line made of five '|' fields in this order: id, walnutrium number,
    /// gold number, currency name, currency number. For example, 7|100|10000|CUR|2 gives id 7, 100
    /// walnutrium and 10000 gold.
    /// </summary>
    public class ProductInfo
    {
        public int m_id;
        public int m_walnutriumNumber;
        public int m_goldNumber;
        public string m_currencyName;
        public int m_currencyNumber;
    }

    // The currency type names of an SMS charge.
    public static string Walnut = "walnutrium";
    public static string Gold = "gold";

    public static string EndlessSceneName = "EndlessLevel";
    public static string ShopSceneName = "Shop";

    /// <summary>
    /// Set by Host's network command. EndlessLevel uses it, together with Network.isServer, to
    /// choose whose score pays the reward.
    /// </summary>
    public static bool IsNetWork = false;
    public static string NetworkPlay1Name = "PLAYER 1";
    public static string NetworkPlay2Name = "PLAYER 2";
    public static bool isJustWin = false;

    public static string ServerRockPayGetUrl;
    public static string ServerRockPayDelUrl;
    public static string ServerCheckKey;
    public static string ServerPbpMTStatusUrl;
    public static string ServerPbpDNStatusUrl;
    public static string ServerPbpUsername;
    public static string ServerPbpPassword;
    public static string RockPayUrl;
    public static string FlurryAndroidUseId;
    public static string postLink;
    public static List<string> postImageLink = new List<string>();
    public static int MAX_LEVEL_DOUBLE;
    public static bool m_HaveLanguageKo;
    public static bool m_HaveLanguageCh;
    public static bool m_HaveLanguageTu;
    public static bool m_HaveLanguageAr;
    public static string phoneNo;
    public static int countryId;
    public static int telcoId;
    public static string logoName;
    public static List<ProductInfo> productInfo = new List<ProductInfo>();

    static Global()
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", "settings.txt")))
        {
            // The split is at the first '=', so a value may itself contain '='. A line counts as a
            // comment only if # is its very first character.
            int equals = line.IndexOf('=');
            if (line.StartsWith("#") || equals < 0)
            {
                continue;
            }
            string key = line.Substring(0, equals).Trim();
            string value = line.Substring(equals + 1).Trim();
            if (key == "postImageLink")
            {
                postImageLink.Add(value);
            }
            else if (key == "product")
            {
                string[] parts = value.Split('|');
                ProductInfo product = new ProductInfo();
                product.m_id = int.Parse(parts[0]);
                product.m_walnutriumNumber = int.Parse(parts[1]);
                product.m_goldNumber = int.Parse(parts[2]);
                product.m_currencyName = parts[3];
                product.m_currencyNumber = int.Parse(parts[4]);
                productInfo.Add(product);
            }
            else
            {
                // When a key appears twice, the later line wins.
                settings[key] = value;
            }
        }
        // Each key read here must be present. A missing one makes the indexer throw inside the
        // static constructor, which leaves Global unusable for the rest of the run.
        ServerRockPayGetUrl = settings["ServerRockPayGetUrl"];
        ServerRockPayDelUrl = settings["ServerRockPayDelUrl"];
        ServerCheckKey = settings["ServerCheckKey"];
        ServerPbpMTStatusUrl = settings["ServerPbpMTStatusUrl"];
        ServerPbpDNStatusUrl = settings["ServerPbpDNStatusUrl"];
        ServerPbpUsername = settings["ServerPbpUsername"];
        ServerPbpPassword = settings["ServerPbpPassword"];
        RockPayUrl = settings["RockPayUrl"];
        FlurryAndroidUseId = settings["FlurryAndroidUseId"];
        postLink = settings["postLink"];
        MAX_LEVEL_DOUBLE = int.Parse(settings["MAX_LEVEL_DOUBLE"]);
        // Only the exact lowercase text "true" turns a language on; "True" gives false.
        m_HaveLanguageKo = settings["HaveLanguageKo"] == "true";
        m_HaveLanguageCh = settings["HaveLanguageCh"] == "true";
        m_HaveLanguageTu = settings["HaveLanguageTu"] == "true";
        m_HaveLanguageAr = settings["HaveLanguageAr"] == "true";
        phoneNo = settings["phoneNo"];
        countryId = int.Parse(settings["countryId"]);
        telcoId = int.Parse(settings["telcoId"]);
        logoName = settings["logoName"];
    }

    /// <summary>
    /// Shows the loading icon and loads the scene at the end of the frame.
    /// </summary>
    public static void LoadScene(string sceneName)
    {
        // The loading icon is created in the current scene, before the load is requested.
        new GameObject("LoadingIcon").AddComponent<LoadingIcon>();
        Application.LoadLevel(sceneName);
    }

    // The endless level again.
    public static void LoadScene2Level()
    {
        LoadScene(EndlessSceneName);
    }

    public static void LoadNextLevel()
    {
        new GameObject("LoadingIcon").AddComponent<LoadingIcon>();
        // Loads the next scene by index. From the endless level, scene 0, it loads scene 1, the
        // shop.
        Application.LoadLevel(Application.loadedLevel + 1);
    }

    public static string GetLocalHourTime()
    {
        // The local hour in 24-hour form with two digits, such as 09 or 21.
        return DateTime.Now.ToString("HH");
    }

    public static string Md5Sum(string text)
    {
        // MD5 of the UTF-8 bytes, returned as 32 lowercase hex characters; ToHexString produces
        // uppercase, so ToLower is needed.
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
        return Convert.ToHexString(hash).ToLower();
    }

    public static string GetMacAddress()
    {
        return Device.MacAddress;
    }

    public static string GetDeviceId()
    {
        return Device.DeviceId;
    }

    public static string GetCountryCode()
    {
        return Device.CountryCode;
    }

    public static string GetTelcoName()
    {
        return Device.TelcoName;
    }

    public static bool IsNetworkReachable()
    {
        return Device.NetworkReachable;
    }

    public static bool CanChargeViaSms()
    {
        // True when settings.txt had at least one product line.
        return productInfo.Count > 0;
    }

    /// <summary>
    /// Sends the billing SMS for a product and records the pending charge, whose status the
    /// NativeCodeListener then polls. False when the SMS cannot be sent.
    /// </summary>
    public static bool SendSms(ProductInfo product, string currencyType)
    {
        // Refuses to send when the network is down, when the phone number or device id is empty,
        // or when the country or telco id setting is 0. Nothing is recorded in that case.
        if (!IsNetworkReachable() || string.IsNullOrEmpty(phoneNo) || string.IsNullOrEmpty(GetDeviceId()) || countryId == 0 || telcoId == 0)
        {
            return false;
        }
        // The Unix time in seconds, as decimal text. The same string goes into the SMS body and
        // into the stored record.
        string timeStamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        // The body is the product id, the device id and the timestamp, separated by single spaces.
        if (!Device.SendSms(phoneNo, product.m_id + " " + GetDeviceId() + " " + timeStamp))
        {
            return false;
        }
        PlayerInfo.SmsChargeInfo sci = new PlayerInfo.SmsChargeInfo();
        sci.m_productId = product.m_id;
        sci.m_timeStamp = timeStamp;
        sci.m_deviceId = GetDeviceId();
        sci.m_countryId = countryId;
        sci.m_telcoId = telcoId;
        sci.m_currencyType = currencyType;
        // The walnutrium type takes the product's walnutrium number, and any other type takes its
        // gold number.
        sci.m_currencyNumber = currencyType == Walnut ? product.m_walnutriumNumber : product.m_goldNumber;
        DataCache.CurrentPlayerInfo.AddSmsChargeInfo(sci);
        return true;
    }

    public static void OpenRockPayWithWalnutrium()
    {
        // RockPayUrl is used as a prefix with no separator added, so the setting must end where a
        // query parameter can begin. The MAC address is lowercased, and only the type value
        // differs between the two methods.
        Application.OpenURL(RockPayUrl + "macid=" + GetMacAddress().ToLower() + "&type=" + Walnut);
    }

    public static void OpenRockPayWithMoney()
    {
        Application.OpenURL(RockPayUrl + "macid=" + GetMacAddress().ToLower() + "&type=" + Gold);
    }
}
