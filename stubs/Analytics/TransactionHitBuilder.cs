// Stand-in for the Google Analytics V3 plugin's TransactionHitBuilder: collects one transaction hit.
public class TransactionHitBuilder
{
    private string transactionID;
    private string affiliation;
    private double revenue;
    private double tax;
    private double shipping;
    private string currencyCode;

    public TransactionHitBuilder SetTransactionID(string transactionID) { this.transactionID = transactionID; return this; }
    public TransactionHitBuilder SetAffiliation(string affiliation) { this.affiliation = affiliation; return this; }
    public TransactionHitBuilder SetRevenue(double revenue) { this.revenue = revenue; return this; }
    public TransactionHitBuilder SetTax(double tax) { this.tax = tax; return this; }
    public TransactionHitBuilder SetShipping(double shipping) { this.shipping = shipping; return this; }

    public string GetTransactionID() { return transactionID; }
    public string GetAffiliation() { return affiliation; }
    public double GetRevenue() { return revenue; }
    public double GetTax() { return tax; }
    public double GetShipping() { return shipping; }
    /// <summary>Nothing sets a transaction's currency, so this is null (the tracker's default currency).</summary>
    public string GetCurrencyCode() { return currencyCode; }
}
