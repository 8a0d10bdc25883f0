// Stand-in for Unibill's PurchaseEvent: what onPurchaseCompleteEvent hands on (the unpaid stand-in never raises it).
public class PurchaseEvent
{
    public PurchasableItem PurchasedItem { get; }
    public string Receipt { get; }
}
