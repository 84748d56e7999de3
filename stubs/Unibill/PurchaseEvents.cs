// Stand-in for Unibill (in-app purchases): the purchase result events.
namespace Unibill
{
	public enum PurchaseFailureReason
	{
		PaymentDeclined,
		AlreadyOwned,
	}

	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public string Receipt { get; private set; }
		public string TransactionId { get; private set; }

		public PurchaseEvent(PurchasableItem purchasedItem, string receipt, string transactionId)
		{
			PurchasedItem = purchasedItem;
			Receipt = receipt;
			TransactionId = transactionId;
		}
	}

	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }

		public PurchaseFailedEvent(PurchasableItem purchasedItem, PurchaseFailureReason reason)
		{
			PurchasedItem = purchasedItem;
			Reason = reason;
		}
	}
}
