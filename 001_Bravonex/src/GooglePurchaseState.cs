/// <summary>
/// Lists three purchase states: purchased, canceled and refunded.
/// </summary>
public enum GooglePurchaseState  {
	PURCHASED,
	CANCELED,
	REFUNDED
}
