/*
 * Receives string callbacks from purchase, licensing and app-lifecycle sources and turns them into
 * currency credits on DataCache.CurrentPlayerInfo, analytics events and UI updates. One persistent
 * instance is kept in Active. Most store success paths funnel into SendMoneyToUser, which maps a
 * product name to an amount from PurchaseManager's tables. Update drives a polling loop over the
 * stored SMS charge record. StartGetMTStatus queries one status URL and, on the right reply, hands
 * off to StartGetDNStatus, which queries a second URL and credits the purchase. The
 * isGettingPbpStatus flag and m_pbpTimer keep at most one of these two requests in flight and
 * space them out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Linq;

[AddComponentMenu("CustomUI/NativeCodeListener")]
public class NativeCodeListener : MonoBehaviour 
{
    /// <summary>
    /// Set by the first instance to reach Start; any later instance destroys itself, so this field
    /// keeps pointing at the first one.
    /// </summary>
    public static NativeCodeListener Active;

	void Awake()
	{
		// Gives the object the fixed name "NativeCodeListener", so a lookup by name finds it
		// whatever the scene called it.
		gameObject.name = GetType().ToString();
		// Keeps the listener alive across scene loads. This also runs on a duplicate, which Start
		// then removes.
		DontDestroyOnLoad(gameObject);
	}

	void Start () {
        // A copy that starts after Active is already set removes its own GameObject, so only the
        // first copy keeps running.
        if (Active != null)
        {
            Destroy(gameObject);
            return;
        }
        Active = this;
	}
	
	void EarnGemViaTapjoy (String str) {
    }

    #region Nomo Ad Callback
    public void CurrencyEarned(String message)
    {
    }

    public void DisplayAdLoaded(String message)
    {
    }

    public void FullScreenAdLoaded(String message)
    {}

    #endregion

    #region SamsungIap
    /// <summary>
    /// Reads a success string that holds a currency token followed by a count. For "gems288" the
    /// text after "gems" is "288", so 288 is added with AddSilicon and logged. The gem token is
    /// tested first, so a string holding both tokens counts as gems. A count that fails to parse
    /// credits nothing, but the revive menu and the shop are still told of success.
    /// </summary>
    void BuySuccess(String str) 
    {
        if(str.Contains(PurchaseManager.Gem))
        {
            int num = 0;
            if(int.TryParse(str.Substring(str.IndexOf(PurchaseManager.Gem) + PurchaseManager.Gem.Length), out num))
            {
                DataCache.CurrentPlayerInfo.AddSilicon(num);
                FlurryManager.LogEventWithPara("EarnCurrency", "" + num, "GemViaIap");
            }
            
            if (UIGameManager.Active)
            {
                UIGameManager.Active.ReviveBuySuccess(true);
            }
        }
        else if(str.Contains(PurchaseManager.Coin))
        {
            int num = 0;
            if (int.TryParse(str.Substring(str.IndexOf(PurchaseManager.Coin) + PurchaseManager.Coin.Length), out num))
            {
                DataCache.CurrentPlayerInfo.AddGold(num);
                FlurryManager.LogEventWithPara("EarnCurrency", "" + num, "CoinViaIap");
            }
            if (UIGameManager.Active)
            {
                UIGameManager.Active.ReviveBuySuccess(true);
            }
        }
        
        // Runs on every call, including strings with neither token, and echoes the raw string
        // after "success".
        if(UIShop.Active != null)
        {
            UIShop.Active.ShowBuyResult(true, "success"+str);
        }
    }
    
    /// <summary>
    /// Failure needs no parsing: it only reports to whichever of the shop and the revive menu is
    /// open.
    /// </summary>
    void BuyFailure(String str) 
    {
        if (UIShop.Active)
        {
            UIShop.Active.ShowBuyResult(false, "failure" + str);
        }
        
        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(false);
        }
    }

    /// <summary>
    /// Expects "token+count|prefix|number". For example, "coins32000|$|0.99" gives type coins, num
    /// 32000 and price "$0.99". The number goes through float.Parse and back to text, so "1.00" is
    /// shown as "1".
    /// </summary>
    void RefreshPrice(string str)
    {
        if (UIShop.Active != null)
        {
            string[] prices = str.Split(new char[] {'|'});
            string type = string.Empty;
            // int.TryParse writes 0 when parsing fails, so an unreadable count reaches the shop as
            // 0. The -1 start and the check below only hold back a parsed negative count.
            int num = -1;
            if (prices[0].Contains(PurchaseManager.Coin))
            {
                type = PurchaseManager.Coin;
                int.TryParse(prices[0].Substring(prices[0].IndexOf(PurchaseManager.Coin) + PurchaseManager.Coin.Length), out num);
            }
            else if (prices[0].Contains(PurchaseManager.Gem))
            {
                type = PurchaseManager.Gem;
                int.TryParse(prices[0].Substring(prices[0].IndexOf(PurchaseManager.Gem) + PurchaseManager.Gem.Length), out num);
            }
            else
            {
                // Strings with neither token leave the shop unchanged.
                return;
            }
            if (num > -1)
            {
                string price = prices[1] + float.Parse(prices[2]);
                UIShop.Active.RefreshPrice(type, num, price);
            }
        }
    }
    #endregion

    #region Application Life Manager
    /// <summary>
    /// Pausing ends the analytics session. Resuming starts a new one with the configured id, then
    /// logs a session-start event stamped with the local hour.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            FlurryAgent.Instance.onEndSession();
        }
        else
        {
            FlurryAgent.Instance.onStartSession(Global.FlurryAndroidUseId);
        }

		if (!pause) {
            FlurryManager.LogEventWithPara("StartGameSession", Global.GetLocalHourTime(), "Enter Game");
		}
    }

    public void OnApplicationQuit()
    {
        FlurryAgent.Instance.onEndSession();
    }
    #endregion

    void Update()
    {
		// Drives the charge-status polling on every frame; see UpdateGetPbpStatus.
		UpdateGetPbpStatus();

        // GetKey is true on every frame the key is held, so each of these logs once per frame, not
        // once per press.
        if (Input.GetKey(KeyCode.Menu))
        {
            Debug.Log("KeyCode.Menu");
        }
        if (Input.GetKey(KeyCode.Escape))
        {
            Debug.Log("KeyCode.Escape");
        }
        if (Input.GetKey(KeyCode.Home))
        {
            Debug.Log("KeyCode.Home");
        }
    }

    #region WiGame ItemBuy
    /// <summary>
    /// param is "itemName|count". Up to count items are consumed with UseItem, stopping at the
    /// first failure, and only the consumed number is credited. For "soft_2|3" with three
    /// successful uses, 3 × 110000 gold is added. int.Parse throws on a non-numeric count, and
    /// fewer than two fields does nothing.
    /// </summary>
    void BuyWiItemReslutOk(string param)
    {
        string[] prices = param.Split(new char[] { '|' });
        if (prices.Length >= 2)
        {
            int itemNum = int.Parse(prices[1]);
            int buynum = 0;
            for (int i = 0; i < itemNum; i++)
            {
                if (WiGameWrapper.UseItem(prices[0]))
                {
                    buynum++;
                }
                else
                {
                    break;
                }
            }
            SendMoneyToUser(prices[0], buynum);
        }
    }

    void BuyWiGameCmgcPayReslutOk(string itemCode)
    {
        SendMoneyToUserCmgcPay(itemCode);
    }

    /// <summary>
    /// Sweeps all twelve known products: each owned unit is consumed and the consumed units are
    /// credited through SendMoneyToUser. Unlike BuyWiItemReslutOk, a failed UseItem does not stop
    /// the loop, so every remaining unit is still tried.
    /// </summary>
    public static void CheckAllUserCost()
    {
        string[] WiGameProductName = new string[] {
		"soft_1",
		"soft_2",
		"soft_3",
		"soft_4",
		"soft_5",
		"soft_6",
		"hard_1",
		"hard_2",
		"hard_3",
		"hard_4",
		"hard_5",
		"hard_6"
	    };

        foreach (string name in WiGameProductName)
        {
            int itemNum = WiGameWrapper.GetItemNum(name);
            int buynum = 0;
            for (int i = 0; i < itemNum; i++)
            {
                if (WiGameWrapper.UseItem(name))
                {
                    buynum++;
                }
            }
            SendMoneyToUser(name, buynum);
        }
    }

    /// <summary>
    /// Maps a product name to a currency and tier, then credits the tier amount × buynum. soft_1 to
    /// soft_6 add gold from CoinNumber[0..5] (billid 1), and hard_1 to hard_6 add silicon from
    /// GemNumber[0..5] (billid 2). The early return on buynum &lt;= 0 also keeps the division below
    /// from dividing by zero.
    /// </summary>
    static void SendMoneyToUser(string name, int buynum)
    {
        if (name == string.Empty || buynum <= 0)
        {
            return;
        }
        if (UIShop.Active != null)
        {
            // Success is shown before the name is matched, so an unknown product still shows
            // success and refreshes the text but credits and logs nothing.
            UIShop.Active.ShowBuyResult(true, string.Empty);
        }

        // Removing the store prefix lets a full product id made of the prefix plus "hard_3" match
        // the short names below.
        string msg = name.Replace(GooglePlay.Instance.prefix, string.Empty);
        int billid = -1;
        int billnum = 0;
        if (msg == "soft_1")
        {
            DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[0] * buynum);
            billid = 1;
            billnum = PurchaseManager.CoinNumber[0] * buynum;
        }
        else if (msg == "soft_2")
        {
            DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[1] * buynum);
            billid = 1;
            billnum = PurchaseManager.CoinNumber[1] * buynum;
        }
        else if (msg == "soft_3")
        {
            DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[2] * buynum);
            billid = 1;
            billnum = PurchaseManager.CoinNumber[2] * buynum;
        }
        else if (msg == "soft_4")
        {
            DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[3] * buynum);
            billid = 1;
            billnum = PurchaseManager.CoinNumber[3] * buynum;
        }
        else if (msg == "soft_5")
        {
            DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[4] * buynum);
            billid = 1;
            billnum = PurchaseManager.CoinNumber[4] * buynum;
        }
        else if (msg == "soft_6")
        {
            DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.CoinNumber[5] * buynum);
            billid = 1;
            billnum = PurchaseManager.CoinNumber[5] * buynum;
        }
        else if (msg == "hard_1")
        {
            DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[0] * buynum);
            billid = 2;
            billnum = PurchaseManager.GemNumber[0] * buynum;
        }
        else if (msg == "hard_2")
        {
            DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[1] * buynum);
            billid = 2;
            billnum = PurchaseManager.GemNumber[1] * buynum;
        }
        else if (msg == "hard_3")
        {
            DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[2] * buynum);
            billid = 2;
            billnum = PurchaseManager.GemNumber[2] * buynum;
        }
        else if (msg == "hard_4")
        {
            DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[3] * buynum);
            billid = 2;
            billnum = PurchaseManager.GemNumber[3] * buynum;
        }
        else if (msg == "hard_5")
        {
            DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[4] * buynum);
            billid = 2;
            billnum = PurchaseManager.GemNumber[4] * buynum;
        }
        else if (msg == "hard_6")
        {
            DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.GemNumber[5] * buynum);
            billid = 2;
            billnum = PurchaseManager.GemNumber[5] * buynum;
        }
        // Recovers the per-unit amount for the log. hard_3 with buynum 2 gives billnum 576 and num
        // 288, logged as "Value:288Num:2".
        int num = billnum / buynum;
        // billid stays -1 for an unknown name, so the revive menu is told of success only when
        // something was credited.
        if (billid > 0 && UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(true);
        }

        if (billid == 1)
        {
            FlurryManager.LogEventWithPara("EarnCurrency", "Value:" + num + "Num:" + buynum, "CoinViaIap");
        }
        else if (billid == 2)
        {
            FlurryManager.LogEventWithPara("EarnCurrency", "Value:" + num + "Num:" + buynum, "GemViaIap");
        }

        if (UIShop.Active != null)
        {
            UIShop.Active.UpdateText();
        }
    }

    /// <summary>
    /// Credits one fixed pack per item code. "000" to "002" add gold from WiGameCmgcCoinNumber, and
    /// "003" to "005" add silicon from WiGameCmgcGemNumber; for example, "004" adds 15. Any other
    /// code credits nothing, yet the shop still shows success and the event is still logged. Unlike
    /// SendMoneyToUser, this does not notify the revive menu.
    /// </summary>
    void SendMoneyToUserCmgcPay(string itemCode)
    {
        if (itemCode == string.Empty)
        {
            return;
        }
        if (UIShop.Active != null)
        {
            UIShop.Active.ShowBuyResult(true, string.Empty);
        }
        if (itemCode == "000")
        {
            DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.WiGameCmgcCoinNumber[0]);
        }
        else if (itemCode == "001")
        {
            DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.WiGameCmgcCoinNumber[1]);
        }
        else if (itemCode == "002")
        {
            DataCache.CurrentPlayerInfo.AddGold(PurchaseManager.WiGameCmgcCoinNumber[2]);
        }
        else if (itemCode == "003")
        {
            DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.WiGameCmgcGemNumber[0]);
        }
        else if (itemCode == "004")
        {
            DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.WiGameCmgcGemNumber[1]);
        }
        else if (itemCode == "005")
        {
            DataCache.CurrentPlayerInfo.AddSilicon(PurchaseManager.WiGameCmgcGemNumber[2]);
        }

	    FlurryManager.LogEventWithPara("EarnCurrencyCMGC","Value:", itemCode);
        if (UIShop.Active != null)
        {
            UIShop.Active.UpdateText();
        }
    }

	/// <summary>
	/// Product name that BuyCMGCItemReslutOk credits, one unit at a time. While it is empty,
	/// SendMoneyToUser does nothing.
	/// </summary>
	public static string LAST_BUY_ITEM_ID = string.Empty;
	/// <summary>
	/// Product name that BuyVerizonItemReslutOk and BuyTstoreItemReslutOk credit, one unit each.
	/// Those callbacks ignore their own argument, so this must name the product by the time the
	/// result arrives.
	/// </summary>
	public static string BuyItemName = string.Empty;
    void BuyWiItemCancell()
    { }
    
    /// <summary>
    /// The failure result goes to the shop and to the revive menu; param is not read.
    /// </summary>
    void BuyWiItemReslutNo(string param)
    {
        if (UIShop.Active != null)
        {
            UIShop.Active.ShowBuyResult(false, string.Empty);
        }
        
        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(false);
        }

	}
	#endregion

    #region Internet Cafe
    /// <summary>
    /// The coroutine is started by its name as a string, so renaming GetRojoServerPackage breaks
    /// this call.
    /// </summary>
    public void StartRojoServerPackage()
    {
        StartCoroutine("GetRojoServerPackage");
    }

    /// <summary>
    /// Asks the server for pending currency for this device. The query carries the lower-cased MAC
    /// address and the MD5 of ServerCheckKey + MAC. A reply of "0" means nothing is pending;
    /// otherwise exactly three '|' fields are expected, the second being gold and the third
    /// silicon. After crediting, a second request with the same parameters goes to the delete URL,
    /// and its reply is ignored.
    /// </summary>
    IEnumerator GetRojoServerPackage()
    {
        string Geturl = Global.ServerRockPayGetUrl;
        string Delurl = Global.ServerRockPayDelUrl;
        string checkKey = Global.ServerCheckKey;
        string macId = Global.GetMacAddress().ToLower();
        string md5 = Global.Md5Sum(checkKey + macId);
        string url = Geturl + "macid=" + macId + "&v_code=" + md5;

        WWW httpRequest = new WWW(url);
        yield return httpRequest;
        if (httpRequest.isDone)
        {
            string result = httpRequest.text;
            if (result != "0")
            {
                string[] strs = result.Split(new char[] { '|' });
                if (strs.Length == 3)
                {
                    string serverMacId = strs[0];
                    int serverMoney = 0;
                    int.TryParse(strs[1], out serverMoney);
                    int serverWalnutrium = 0;
                    int.TryParse(strs[2], out serverWalnutrium);
                    // With no current player, or with both amounts zero or unparsable, nothing is
                    // credited and the delete request is not sent, so the server entry stays for a
                    // later call.
                    if (DataCache.CurrentPlayerInfo != null)
                    {
                        if (serverMoney > 0 || serverWalnutrium > 0)
                        {
                            if (serverMoney > 0)
                            {
                                DataCache.CurrentPlayerInfo.AddGold(serverMoney);
                                FlurryManager.LogEventWithPara("EarnCurrency", "" + serverMoney, "CoinViaRockpay");
                            }
                            if (serverWalnutrium > 0)
                            {
                                DataCache.CurrentPlayerInfo.AddSilicon(serverWalnutrium);
                                FlurryManager.LogEventWithPara("EarnCurrency", "" + serverWalnutrium, "GemViaRockpay");
                            }

                            if (UIShop.Active != null)
                            {
                                UIShop.Active.UpdateText();
                            }
                            if (UIGameManager.Active)
                            {
                                UIGameManager.Active.StartReviveMenu();
                            }
                            url = Delurl + "macid=" + macId + "&v_code=" + md5;
                            httpRequest = new WWW(url);
                            yield return httpRequest;
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region Verizon
    /// <summary>
    /// itemId is not read. The product comes from BuyItemName, and one unit is credited.
    /// </summary>
    void BuyVerizonItemReslutOk(string itemId)
    {
        SendMoneyToUser(BuyItemName, 1);

        if (UICharacterSelect.Active)
        {
            UICharacterSelect.Active.BuyIapItem(true);
        }

        if (UICharacterSelect.Active)
        {
            UICharacterSelect.Active.PurchaseConfirmFinished();
        }
    }
    
    /// <summary>
    /// Reports failure to the shop, the revive menu and character select. PurchaseConfirmFinished
    /// is called on both the success and the failure path.
    /// </summary>
    void BuyVerizonItemReslutNo(string itemId)
    {
        if (UIShop.Active != null)
        {
            UIShop.Active.ShowBuyResult(false, itemId);
        }
        
        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(false);
        }

	    if (UICharacterSelect.Active)
	    {
	        UICharacterSelect.Active.PurchaseConfirmFinished();
	    }

	}

	void VerizonTestMessage(string message)
	{
    }
	
	/// <summary>
	/// Only the exact string "1" selects check value 2; any other result selects 1.
	/// </summary>
	void VerizonCheckLicense(string result)
	{
		if(result == "1")
			Movies.ProcessVerizonCheck( 2 );
		else
			Movies.ProcessVerizonCheck( 1 );
	}
	#endregion
	
	#region CMGC

	/// <summary>
	/// param is not read; LAST_BUY_ITEM_ID names the product.
	/// </summary>
	void BuyCMGCItemReslutOk(string param)
	{
		SendMoneyToUser(LAST_BUY_ITEM_ID, 1);
	}
	
	void BuyCMGCItemReslutNo(string param)
	{
        if (UIShop.Active != null)
        {
            UIShop.Active.ShowBuyResult(false, string.Empty);
        }
        
        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(false);
        }
    }

	#endregion

    #region TStore

    void BuyTstoreItemReslutOk(string itemId)
    {
        SendMoneyToUser(BuyItemName, 1);

        if (UICharacterSelect.Active)
        {
            UICharacterSelect.Active.BuyIapItem(true);
        }
    }

    void BuyTstoreItemReslutNo(string itemId)
    { 
        if (UIShop.Active != null)
        {
            UIShop.Active.ShowBuyResult(false, itemId);
        }

        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(false);
        }
    }

    #endregion

    #region Google

    /// <summary>
    /// param is the product id itself, which SendMoneyToUser strips of the store prefix.
    /// </summary>
    void BuyGoogleItemReslutOk(string param)
    {
        SendMoneyToUser(param, 1);
    }

    void BuyGoogleItemReslutNo(string param)
    {
        if (UIShop.Active != null)
        {
            UIShop.Active.ShowBuyResult(false, param);
        }

        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(false);
        }
    }

    /// <summary>
    /// Uses the single-argument ShowBuyResult overload and passes the raw message through.
    /// </summary>
    void BuyGoogleItemReslutConsumeNo(string param)
    {
        if (UIShop.Active != null)
        {
            UIShop.Active.ShowBuyResult(param);
        }

        if (UIGameManager.Active)
        {
            UIGameManager.Active.ReviveBuySuccess(false);
        }
    }
    #endregion

    #region PBP

    /// <summary>
    /// Countdown to the next status request. Starting at 0 means the first Update call triggers
    /// one.
    /// </summary>
    float m_pbpTimer = 0.0f;
    /// <summary>
    /// Seconds to wait between status requests once one has started.
    /// </summary>
    float m_pbpTimeoutInteval = 20.0f; 
    /// <summary>
    /// True while a status coroutine waits for its reply. Both Start methods return early while it
    /// is set.
    /// </summary>
    public bool isGettingPbpStatus = false;
    /// <summary>
    /// Counts m_pbpTimer down by frame time and calls StartGetMTStatus when it reaches zero; at 60
    /// frames per second, a 20-second wait ends after about 1200 frames. The timer is pinned at 0,
    /// so if StartGetMTStatus returns without starting a request, the check repeats every frame
    /// until one starts.
    /// </summary>
    public void UpdateGetPbpStatus()
    {
		if(UIShop.Active != null)
		{
			// The whole countdown is frozen while the shop's own SMS timer is running.
			if(UIShop.Active.m_smsTimer > 0.0f)
			{
				return;
			}
		}

        if (m_pbpTimer >= 0.0f)
        {
            m_pbpTimer -= Time.deltaTime;
            if (m_pbpTimer <= 0.0f)
            {
                m_pbpTimer = 0.0f;
                StartGetMTStatus();
            }
        }
    }

	#region MT

    /// <summary>
    /// Needs DataCache.CurrentPlayerInfo to be set; a missing charge record just returns. A record
    /// whose m_status is 1 skips this stage and goes straight to the second query.
    /// </summary>
    public void StartGetMTStatus()
    {
        if(isGettingPbpStatus)
        {
            return;
        }

		PlayerInfo.SmsChargeInfo sci = DataCache.CurrentPlayerInfo.GetSmsChargeInfo();
		if(sci == null)
		{
			return;
		}

        if(sci.m_status == 1)
        {
            StartGetDNStatus();
            return;
        }

        // Resets the countdown and sets the busy flag before the coroutine starts, so the next
        // Update cannot start a second request.
        m_pbpTimer = m_pbpTimeoutInteval;
        isGettingPbpStatus = true;
        StartCoroutine("GetMTStatus");  
    }

    /// <summary>
    /// Signs the request with the MD5 of the configured username, password, product id, the literal
    /// "FFA", the timestamp and the device id. The charge record's fields are sent as query
    /// parameters.
    /// </summary>
    IEnumerator GetMTStatus()
    {
        PlayerInfo.SmsChargeInfo sci = DataCache.CurrentPlayerInfo.GetSmsChargeInfo();

		string vcode = Global.Md5Sum(Global.ServerPbpUsername + Global.ServerPbpPassword + sci.m_productId + "FFA" + sci.m_timeStamp + sci.m_deviceId);
        string url = Global.ServerPbpMTStatusUrl 
			+ "?country_id=" + sci.m_countryId 
			+ "&telco_id=" + sci.m_telcoId 
			+ "&product_id=" + sci.m_productId 
			+ "&buy_type=" + sci.m_currencyType 
			+ "&buy_number=" + sci.m_currencyNumber 
			+ "&device_id=" + sci.m_deviceId 
			+ "&timestamp=" + sci.m_timeStamp 
			+ "&v_code=" + vcode;

        WWW httpRequest = new WWW(url);
        yield return httpRequest;
        if (httpRequest.isDone)
        {
            // Cleared before the reply is handled, so the StartGetDNStatus call for reply 2 is not
            // blocked by this request's own flag.
            isGettingPbpStatus = false;
            string result = httpRequest.text;
            int val = 0;
            // A non-numeric reply changes nothing. Reply 2 updates the record and moves to the
            // second query. Replies 3 and 5 delete it and report failure, or set a prompt flag
            // when the shop is closed. Reply 4 deletes it silently, and any other number advances
            // the charge info index.
            if (int.TryParse(result, out val))
            {
                if (val == 2)
                {
                    DataCache.CurrentPlayerInfo.UpdateSmsChargeInfo();
                    StartGetDNStatus();
                }
				else if (val == 3 || val == 5)
				{
                    DataCache.CurrentPlayerInfo.DelSmsChargeInfo();
                    if (UIShop.Active != null)
                    {
                        UIShop.Active.ShowPbpPrompt("PURCHASE FAIL", "WE WERE UNABLE TO COMPLETE THE PURCHASE. THIS MAY BE CAUSED BY CONNECTIVITY TO OPERATOR'S BILLING SYSTEM. ALSO, YOU MAY HAVE EXCEEDED YOU SPEND LIMIT. PLEASE TRY AGAIN LATER. \nCUASTOMER SERVICE: SUPPORT@BILLING.EXAMPLE");
                    }
					else
					{
                        DataCache.CurrentPlayerInfo.SetPromptFlag();
                    }
				}
                else if (val == 4)
                {
                    DataCache.CurrentPlayerInfo.DelSmsChargeInfo();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.UpdateChargeInfoIndex();
                }
            }
        }
    }
    #endregion

    #region DN

    /// <summary>
    /// Same guard and timer reset as StartGetMTStatus, but without the charge-record checks.
    /// </summary>
    public void StartGetDNStatus()
    {
        if (isGettingPbpStatus)
        {
            return;
        }
        m_pbpTimer = m_pbpTimeoutInteval;
        isGettingPbpStatus = true;
        StartCoroutine("GetDNStatus");
    }

    /// <summary>
    /// Sends the same signed query as GetMTStatus to the DN status URL, then acts on the numeric
    /// reply.
    /// </summary>
    IEnumerator GetDNStatus()
    {
        PlayerInfo.SmsChargeInfo sci = DataCache.CurrentPlayerInfo.GetSmsChargeInfo();

		string vcode = Global.Md5Sum(Global.ServerPbpUsername + Global.ServerPbpPassword + sci.m_productId + "FFA" + sci.m_timeStamp + sci.m_deviceId);
        string url = Global.ServerPbpDNStatusUrl 
			+ "?country_id=" + sci.m_countryId 
			+ "&telco_id=" + sci.m_telcoId 
			+ "&product_id=" + sci.m_productId 
			+ "&buy_type=" + sci.m_currencyType 
			+ "&buy_number=" + sci.m_currencyNumber 
			+ "&device_id=" + sci.m_deviceId 
			+ "&timestamp=" + sci.m_timeStamp 
			+ "&v_code=" + vcode;

        WWW httpRequest = new WWW(url);
        yield return httpRequest;
        if (httpRequest.isDone)
        {
            isGettingPbpStatus = false;
            string result = httpRequest.text;
            int val = 0;
            if (int.TryParse(result, out val))
            {
                // Reply 4 credits the stored amount in the stored currency, deletes the record and
                // shows the success prompt. A currency type matching neither Walnut nor Gold is
                // deleted without crediting.
                if (val == 4)
                {
                    if (sci.m_currencyType.Equals(Global.Walnut))
                    {
                        DataCache.CurrentPlayerInfo.AddSilicon(sci.m_currencyNumber);
                        FlurryManager.LogEventWithPara("EarnCurrency", "" + sci.m_currencyNumber, "GemViaPbp");
                    }
                    else if (sci.m_currencyType.Equals(Global.Gold))
                    {
                        DataCache.CurrentPlayerInfo.AddGold(sci.m_currencyNumber);
                        FlurryManager.LogEventWithPara("EarnCurrency", "" + sci.m_currencyNumber, "CoinViaPbp");
                    }

                    DataCache.CurrentPlayerInfo.DelSmsChargeInfo();
                    if (UIShop.Active != null)
                    {
						UIShop.Active.UpdateText();
                        UIShop.Active.ShowPbpPrompt("PURCHASE SUCCESS", "YOUR PURCHASED ITEM HAS BEEN ADDED TO YOUR ACCOUNT. THANK YOU.");
                        // The shop's SMS wait is ended only if one is in progress.
                        if (UIShop.Active.m_smsTimer > 0.0f)
                        {
                            UIShop.Active.FinishSmsWaiting(false);
                        }
                    }
                }
                else if (val == 5)
                {
                    DataCache.CurrentPlayerInfo.DelSmsChargeInfo();
                    if (UIShop.Active != null)
                    {
                        UIShop.Active.ShowPbpPrompt("PURCHASE FAIL", "WE WERE UNABLE TO COMPLETE THE PURCHASE. THIS MAY BE CAUSED BY CONNECTIVITY TO OPERATOR'S BILLING SYSTEM. ALSO, YOU MAY HAVE EXCEEDED YOU SPEND LIMIT. PLEASE TRY AGAIN LATER. \nCUASTOMER SERVICE: SUPPORT@BILLING.EXAMPLE");
                    }
					else
					{
                        DataCache.CurrentPlayerInfo.SetPromptFlag();
                    }
                }
                else if (val == 1)
                {
                    // Reply 1 resets the record and advances the charge info index instead of
                    // deleting it; reply 3 deletes it without a prompt.
                    DataCache.CurrentPlayerInfo.ResetSmsChargeInfo();
                    DataCache.CurrentPlayerInfo.UpdateChargeInfoIndex();
                }
                else if (val == 3)
                {
                    DataCache.CurrentPlayerInfo.DelSmsChargeInfo();
                }
                else
                {
                    DataCache.CurrentPlayerInfo.UpdateChargeInfoIndex();
                }
            }
        }
    }
    #endregion

    #endregion
}
