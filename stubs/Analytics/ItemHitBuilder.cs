// Stand-in for the Google Analytics V3 plugin's ItemHitBuilder: collects one purchased-item hit.
public class ItemHitBuilder
{
    private string transactionID;
    private string name;
    private string sku;
    private string category;
    private double price;
    private string currencyCode;
    private long quantity;

    public ItemHitBuilder SetTransactionID(string transactionID) { this.transactionID = transactionID; return this; }
    public ItemHitBuilder SetName(string name) { this.name = name; return this; }
    public ItemHitBuilder SetSKU(string sku) { this.sku = sku; return this; }
    public ItemHitBuilder SetCategory(string category) { this.category = category; return this; }
    public ItemHitBuilder SetPrice(double price) { this.price = price; return this; }
    public ItemHitBuilder SetCurrencyCode(string currencyCode) { this.currencyCode = currencyCode; return this; }
    public ItemHitBuilder SetQuantity(long quantity) { this.quantity = quantity; return this; }

    public string GetTransactionID() { return transactionID; }
    public string GetName() { return name; }
    public string GetSKU() { return sku; }
    public string GetCategory() { return category; }
    public double GetPrice() { return price; }
    public string GetCurrencyCode() { return currencyCode; }
    public long GetQuantity() { return quantity; }
}
