// Stand-in for the Swrve Unity SDK (analytics, remote resources, in-app messages, push): the SDK object.
// Nothing is sent anywhere: every report is one line on standard output, also kept in SwrveSDK.Log.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using Swrve;
using Swrve.Messaging;
using Swrve.ResourceManager;

public class SwrveSDK
{
	// Every line written, in order (tests read it; clear it with ResetState).
	public static List<string> Log = new List<string>();

	// Host setting: a JSON file of resources, { "ALL": { "ContentURL": "..." }, ... }, read at call time.
	// Null or empty: every resource answers its default.
	public static string ResourcesFile { get; set; }

	public bool Initialised;
	public SwrveResourceManager ResourceManager = new SwrveResourceManager();
	public ISwrveMessageListener GlobalMessageListener;
	public ISwrveCustomButtonListener GlobalCustomButtonListener;
	// Nothing in the game registers one; the host sets it to receive push-notification opens.
	public ISwrvePushNotificationListener PushNotificationListener;

	int queued;

	static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public static void ResetState()
	{
		Log.Clear();
	}

	public void NamedEvent(string name, Dictionary<string, string> payload = null)
	{
		Write("event " + name + " " + Json(payload ?? new Dictionary<string, string>()));
		queued++;
	}

	public void UserUpdate(Dictionary<string, string> attributes)
	{
		Write("user " + Json(attributes ?? new Dictionary<string, string>()));
		queued++;
	}

	public void Purchase(string item, string currency, int cost, int quantity)
	{
		Write("purchase " + Json(new Dictionary<string, object> { { "item", item }, { "currency", currency }, { "cost", cost }, { "quantity", quantity } }));
		queued++;
	}

	public void Iap(int quantity, string productId, double productPrice, string currency)
	{
		Write("iap " + Json(new Dictionary<string, object> { { "quantity", quantity }, { "product_id", productId }, { "price", productPrice }, { "currency", currency } }));
		queued++;
	}

	public void IapGooglePlay(string productId, double productPrice, string currency, string purchaseData, string dataSignature)
	{
		Write("iap_google_play " + Json(new Dictionary<string, object> { { "product_id", productId }, { "price", productPrice }, { "currency", currency }, { "purchase_data", purchaseData }, { "signature", dataSignature } }));
		queued++;
	}

	public void CurrencyGiven(string givenCurrency, double amount)
	{
		Write("currency_given " + Json(new Dictionary<string, object> { { "currency", givenCurrency }, { "amount", amount } }));
		queued++;
	}

	public void SendQueuedEvents()
	{
		Write("send_queued " + queued);
		queued = 0;
	}

	// Host hook: an in-app message whose custom button carries this action, as a campaign would show it:
	// OnShow, then the button's OnAction, then OnDismiss.
	public void DeliverCustomButtonAction(string action)
	{
		Write("message action " + action);
		SwrveMessageFormat format = new SwrveMessageFormat();
		if (GlobalMessageListener != null)
		{
			GlobalMessageListener.OnShow(format);
		}
		try
		{
			if (GlobalCustomButtonListener != null)
			{
				GlobalCustomButtonListener.OnAction(action);
			}
		}
		finally
		{
			if (GlobalMessageListener != null)
			{
				GlobalMessageListener.OnDismiss(format);
			}
		}
	}

	// Host hook: the player opened the app from a push notification with this payload.
	public void DeliverPushOpened(Dictionary<string, object> payload)
	{
		Write("push opened " + Json(payload ?? new Dictionary<string, object>()));
		if (PushNotificationListener != null)
		{
			PushNotificationListener.OnOpenedFromPushNotification(payload);
		}
	}

	static string Json(object value)
	{
		return JsonSerializer.Serialize(value, jsonOptions);
	}

	static void Write(string text)
	{
		string line = "[swrve] " + text;
		Log.Add(line);
		Console.Out.WriteLine(line);
	}
}

// The rewards of an in-app purchase; the game builds one and hands it nowhere.
public class IapRewards
{
	public IapRewards(string currencyName, long amount)
	{
	}
}
