// Stand-in for Unibill's PurchasableItem: one product of the inventory (unibillInventory.json).
public class PurchasableItem
{
    public PurchasableItem(string id, string name, string localizedPriceString, decimal priceInLocalCurrency, string isoCurrencySymbol)
    {
        Id = id;
        this.name = name;
        this.localizedPriceString = localizedPriceString;
        this.priceInLocalCurrency = priceInLocalCurrency;
        this.isoCurrencySymbol = isoCurrencySymbol;
    }

    public string Id { get; }
    public string name { get; }
    public string localizedPriceString { get; }
    public decimal priceInLocalCurrency { get; }
    public string isoCurrencySymbol { get; }

    /// <summary>The store receipt; the unpaid stand-in never has one.</summary>
    public string receipt { get { return null; } }
}
