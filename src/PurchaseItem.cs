/*
 * Records one in-app purchase: the id and item it was started for, its current PurchaseState, the
 * item the store reports as bought, and an optional PurchaseEvent. Nested Standalone, Android and
 * iOS classes add store-specific receipt fields and a store name.
 */
using System.Security.Cryptography;

public class PurchaseItem
{
    private PurchaseState purchaseState;
    public PurchaseState PurchaseState { get { return purchaseState; } }
    protected int itemId;
    public string currencyCode;
    protected PurchasableItem initiatedItem;
    protected PurchasableItem purchasedItem;
    protected PurchaseEvent purchaseEvent;
    public bool eventSent = false;
    public PurchaseItem(int id, PurchasableItem item)
    {
        // global:: is needed because the public property PurchaseState shadows the enum's name.
        purchaseState = global::PurchaseState.None;
        itemId = id;
        initiatedItem = item;
    }

    public int ItemId
    {
        get { return itemId; }
    }

    public PurchasableItem InitiatedItem
    {
        get { return initiatedItem; }
    }

    public PurchasableItem PurchasedItem
    {
        get { return purchasedItem; }
    }

    /// <summary>
    /// A base purchase carries no transaction id, so this returns an empty string.
    /// </summary>
    public virtual string TransactionId
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// Swaps in the new state and returns the previous one, so callers can see which transition
    /// happened.
    /// </summary>
    public PurchaseState Update(PurchaseState newState)
    {
        PurchaseState oldState = purchaseState;
        purchaseState = newState;
        return oldState;
    }

    /// <summary>
    /// The reported item is stored even when it differs; the result only says whether its Id equals
    /// the initiated item's Id.
    /// </summary>
    public bool SetPurchasedItem(PurchasableItem purchasedItem)
    {
        this.purchasedItem = purchasedItem;
        return (initiatedItem.Id == purchasedItem.Id);
    }

    public void SetPurchaseEvent(PurchaseEvent purchaseEvent)
    {
        this.purchaseEvent = purchaseEvent;
    }

    public class Standalone : PurchaseItem
    {
        private string transactionId;
        /// <summary>
        /// The initializer value is replaced by the constructor's store argument, even when that
        /// argument is null.
        /// </summary>
        public readonly string store = "PayPal";
        public Standalone(int id, PurchasableItem item,string transactionId, string store)
            : base(id, item)
        {
            this.transactionId = transactionId;
			this.store = store;
        }

        public string TransactionId
        {
            get { return transactionId; }
        }
    }
    public class Android : PurchaseItem
    {
        public string orderId;
        public string purchaseToken;
        public readonly string store = "Android";
        public Android(int id, PurchasableItem item)
            : base(id, item)
        {
        }

        public virtual string TransactionId
        {
            get { return this.orderId; }
        }

        /// <summary>
        /// Fills both Android receipt fields together; TransactionId on this class returns orderId.
        /// </summary>
        public void SetReceiptData(string orderId, string purchaseToken)
        {
            this.orderId = orderId;
            this.purchaseToken = purchaseToken;
        }
    }
    public class iOS : PurchaseItem
    {
        public string receipt;
        public readonly string store = "Apple";
        public iOS(int id, PurchasableItem item)
            : base(id, item)
        {
        }

        public virtual string TransactionId
        {
            get { return this.receipt; }
        }

        /// <summary>
        /// TransactionId on this class returns the receipt stored here.
        /// </summary>
        public void SetReceipt(string receipt)
        { 
            this.receipt = receipt;
        }
    }
}
