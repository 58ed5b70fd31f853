using StriveEnums;

/// <summary>
/// The Play store's in-app billing: product ids are the prefix and the bank entry's name, such as
/// prefix + "soft_1". Its answers reach the NativeCodeListener.
/// </summary>
public class GooglePlay
{
    public static GooglePlay Instance = new GooglePlay();
    public string prefix = PurchaseManager.ProductIdPrefix + ".";

    private string GetProductId(BankButtonType type)
    {
        return prefix + type.ToString().ToLower();
    }

    // 1: supported; 0: not supported or no network; 2: unknown.
    public int GetIabSupported()
    {
        return GooglePlayStore.GetBillingSupported();
    }

    public string GetPrice(BankButtonType type)
    {
        return GooglePlayStore.GetPrice(GetProductId(type));
    }

    public void BuyGoogleItem(BankButtonType type)
    {
        GooglePlayStore.Purchase(GetProductId(type));
    }
}
