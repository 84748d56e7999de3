// Stand-in for Unibill (in-app purchases). There is no store here: every purchase fails as unpaid and a
// restore finds nothing. Only a test's own call (CompletePurchaseForTest) completes a purchase.
using System;
using System.Collections.Generic;
using Unibill;

public enum UnibillState
{
	Success,
}

public class PurchasableItem
{
	public string Id { get; private set; }
	// No store gives a price here.
	public string localizedPriceString { get; private set; }

	public PurchasableItem(string id, string localizedPriceString)
	{
		Id = id;
		this.localizedPriceString = localizedPriceString;
	}
}

public static class Unibiller
{
	public const string NoPrice = "n/a";

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	static List<PurchasableItem> items = new List<PurchasableItem>();
	static int transactions;

	public static PurchasableItem[] AllPurchasableItems
	{
		get { return items.ToArray(); }
	}

	// The game passes no runtime products. The biller is ready at once.
	public static void Initialise(object runtimeProducts)
	{
		Write("initialised, no store: purchases fail");
		if (onBillerReady != null)
		{
			onBillerReady(UnibillState.Success);
		}
	}

	// Items exist for every id the game asks for.
	public static PurchasableItem GetPurchasableItemById(string id)
	{
		foreach (PurchasableItem item in items)
		{
			if (item.Id == id)
			{
				return item;
			}
		}
		PurchasableItem created = new PurchasableItem(id, NoPrice);
		items.Add(created);
		return created;
	}

	// Unpaid: ends in onPurchaseFailed at once.
	public static void initiatePurchase(PurchasableItem purchasable, string developerPayload)
	{
		Write("purchase " + purchasable.Id + " failed: not paid");
		if (onPurchaseFailed != null)
		{
			onPurchaseFailed(new PurchaseFailedEvent(purchasable, PurchaseFailureReason.PaymentDeclined));
		}
	}

	public static void restoreTransactions()
	{
		Write("restore: nothing to restore");
		if (onTransactionsRestored != null)
		{
			onTransactionsRestored(true);
		}
	}

	// Test only: the store reports this item as bought and paid (onPurchaseComplete, then onPurchaseCompleteEvent
	// with a receipt holding "json" and "signature").
	public static void CompletePurchaseForTest(string id)
	{
		PurchasableItem item = GetPurchasableItemById(id);
		transactions++;
		string transactionId = "test-" + transactions;
		string json = "{\"orderId\":\"" + transactionId + "\",\"productId\":\"" + id + "\"}";
		string receipt = "{\"json\":" + System.Text.Json.JsonSerializer.Serialize(json) + ",\"signature\":\"test\"}";
		Write("purchase " + id + " completed by a test");
		if (onPurchaseComplete != null)
		{
			onPurchaseComplete(item);
		}
		if (onPurchaseCompleteEvent != null)
		{
			onPurchaseCompleteEvent(new PurchaseEvent(item, receipt, transactionId));
		}
	}

	// Forgets the items and every handler (a fresh start of the app).
	public static void ResetState()
	{
		items.Clear();
		transactions = 0;
		onBillerReady = null;
		onPurchaseComplete = null;
		onPurchaseCompleteEvent = null;
		onPurchaseFailed = null;
		onTransactionsRestored = null;
	}

	static void Write(string text)
	{
		Console.Out.WriteLine("[unibill] " + text);
	}
}
