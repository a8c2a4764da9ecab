using Billing;
using UnityEngine;

/// <summary>
/// Sells the gold packs through the app store: gold is added only when the store answers paid.
/// </summary>
public class UnityIAP : MonoBehaviour
{
    public static UnityIAP Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    public void Buy12Gold()
    {
        BuyGold(12);
    }

    public void Buy39Gold()
    {
        BuyGold(39);
    }

    public void Buy125Gold()
    {
        BuyGold(125);
    }

    public void Buy250Gold()
    {
        BuyGold(250);
    }

    public void Buy720Gold()
    {
        BuyGold(720);
    }

    /// <summary>
    /// The store's price of a pack named as IAPManager.Buy names it ("12", "39", ...).
    /// </summary>
    public string GetPrice(string name)
    {
        return AppStore.GetPrice(ProductId(name));
    }

    /// <summary>
    /// The store product of each pack, as the store's console lists it.
    /// </summary>
    public static string ProductId(string name)
    {
        return "gold_" + name;
    }

    private void BuyGold(int gold)
    {
        AppStore.Purchase(ProductId(gold.ToString()), paid =>
        {
            if (paid)
            {
                PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + gold);
            }
        });
    }
}
