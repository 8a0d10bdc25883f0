/// <summary>
/// The state of one purchase attempt (PurchaseItem); None until the purchase starts.
/// </summary>
public enum PurchaseState
{
	None,
	PurchaseInitiated,
	PurchaseDone,
	PurchaseCancelled,
	PurchaseFailed,
	ItemDelivered,
	ItemNotDelivered
}
