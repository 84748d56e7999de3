/*
 * Forwards analytics events and purchase records to the Swrve SDK reached through
 * SwrveComponent.Instance, but only while Unity reports some network reachability; a call made
 * offline is dropped, not stored. Awake publishes the component through a static field for other
 * scripts. Only the name-only SendEvent waits for the SDK: if it is not initialised yet, the name
 * is queued and a coroutine polls until it is, then replays the queue through the same method. The
 * keyed overloads build a string-to-string payload from their pairs and send at once without
 * checking initialisation. Most purchase and currency helpers call SendQueuedEvents right after
 * recording.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SwrveEvents : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it can be read from other scripts' Start; if several of these
	/// components exist, the one whose Awake ran last is the one held here.
	/// </summary>
	public static SwrveEvents instance;
	bool SwrveSDKReady;
	/// <summary>
	/// Event names waiting for SDK initialisation, in call order; every SendEventCor coroutine
	/// drains this same queue, so each waiting name is sent once no matter how many coroutines are
	/// running.
	/// </summary>
	Queue<string> lateEvent = new Queue<string>(); 

	/// <summary>
	/// Awake runs before any Start, so callers that reach instance in their Start find it set.
	/// </summary>
	void Awake(){
		instance = this;
	}

	/// <summary>
	/// Offline, the call does nothing and the event is lost. Online with the SDK initialised, the
	/// event goes out with a null payload. Online but before initialisation, the name is queued and
	/// a new coroutine is started for this call. With three early calls there are three coroutines,
	/// but the first to resume sends all three names and the others find the queue empty.
	/// </summary>
	public void SendEvent(string name){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			if(SwrveComponent.Instance.SDK.Initialised){
				SwrveComponent.Instance.SDK.NamedEvent(name, null);
			} else {
				lateEvent.Enqueue(name);
				// The string form of StartCoroutine finds the method by name, so renaming
				// SendEventCor stops the replay without a compile error.
				StartCoroutine("SendEventCor");
			}
		} else {}
	}

	/// <summary>
	/// Resumes about every 0.01 s, in practice at most once per frame, until the SDK reports
	/// Initialised. It then replays queued names oldest first through SendEvent(name), which
	/// rechecks reachability before sending.
	/// </summary>
	IEnumerator SendEventCor(){
		while(!SwrveComponent.Instance.SDK.Initialised){
			yield return new WaitForSeconds(0.01f);
		}
		while(lateEvent.Count>0){
			// Peek before Dequeue keeps the name queued during the send. Because the SDK is
			// initialised by now, SendEvent sends directly instead of queuing again, so the loop
			// ends. If the network dropped meanwhile, the name is still dequeued and lost.
			SendEvent(lateEvent.Peek());
			lateEvent.Dequeue();
		}
	}

	/// <summary>
	/// Unlike the name-only overload, this does not check SDK initialisation. The int is turned
	/// into text with ToString, so 42 becomes "42".
	/// </summary>
	public void SendEvent(string name, string key, int value){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			// The collection initializer calls Add, so a null key throws ArgumentNullException
			// before anything is sent.
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value.ToString() } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}
	/// <summary>
	/// Same as the int version, with the value passed through unchanged.
	/// </summary>
	public void SendEvent(string name, string key, string value){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}

	public void SendEvent(string name, string key, int value, string key2, int value2){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			// The initializer adds each pair with Add, so passing the same text for key and key2
			// throws ArgumentException and no event is sent. The same holds for every overload
			// with more than one pair.
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value.ToString() }, { key2, value2.ToString() } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}
	/// <summary>
	/// Two-pair version with text values.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value }, { key2, value2 } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}

	/// <summary>
	/// Three pairs, each int value turned into text.
	/// </summary>
	public void SendEvent(string name, string key, int value, string key2, int value2, string key3, int value3){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value.ToString() }, { key2, value2.ToString() }, { key3, value3.ToString() } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}

	/// <summary>
	/// Three pairs with text values.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2, string key3, string value3){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value }, { key2, value2 }, { key3, value3 } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}

	/// <summary>
	/// Four pairs, each int value turned into text.
	/// </summary>
	public void SendEvent(string name, string key, int value, string key2, int value2, string key3, int value3, string key4, int value4){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value.ToString() }, { key2, value2.ToString() }, { key3, value3.ToString() }, { key4, value4.ToString() } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}

	/// <summary>
	/// Mixed version: the first two values are text and go in unchanged, and the last two are ints
	/// turned into text.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2, string key3, int value3, string key4, int value4){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value }, { key2, value2 }, { key3, value3.ToString() }, { key4, value4.ToString() } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}

	/// <summary>
	/// Four pairs with text values.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2, string key3, string value3, string key4, string value4){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value }, { key2, value2 }, { key3, value3 }, { key4, value4 } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}

	/// <summary>
	/// Seventeen text pairs, all placed in one payload and sent as one event. Every key must be
	/// non-null and distinct, or the dictionary build throws before the send.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2, string key3, string value3, string key4, string value4,
		string key5, string value5, string key6, string value6, string key7, string value7, string key8, string value8, string key9, string value9,
		string key10, string value10, string key11, string value11, string key12, string value12, string key13, string value13, string key14, string value14,
		string key15, string value15, string key16, string value16, string key17, string value17){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value },
				{ key2, value2 }, { key3, value3 }, { key4, value4 },
				{ key5, value5 }, { key6, value6 }, { key7, value7 },
				{ key8, value8 }, { key9, value9 }, { key10, value10 },
				{ key11, value11 }, { key12, value12 }, { key13, value13 },
				{ key14, value14 }, { key15, value15 }, { key16, value16 },
				{ key17, value17 } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}
	/// <summary>
	/// Eighteen-pair version; it differs from the seventeen-pair one only by the extra pair.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2, string key3, string value3, string key4, string value4,
		string key5, string value5, string key6, string value6, string key7, string value7, string key8, string value8, string key9, string value9,
		string key10, string value10, string key11, string value11, string key12, string value12, string key13, string value13, string key14, string value14,
		string key15, string value15, string key16, string value16, string key17, string value17, string key18, string value18){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value },
		{ key2, value2 }, { key3, value3 }, { key4, value4 },
		{ key5, value5 }, { key6, value6 }, { key7, value7 },
		{ key8, value8 }, { key9, value9 }, { key10, value10 },
		{ key11, value11 }, { key12, value12 }, { key13, value13 },
		{ key14, value14 }, { key15, value15 }, { key16, value16 },
		{ key17, value17 }, { key18, value18 } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}
	/// <summary>
	/// Nineteen-pair version.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2, string key3, string value3, string key4, string value4,
		string key5, string value5, string key6, string value6, string key7, string value7, string key8, string value8, string key9, string value9,
		string key10, string value10, string key11, string value11, string key12, string value12, string key13, string value13, string key14, string value14,
		string key15, string value15, string key16, string value16, string key17, string value17, string key18, string value18, string key19, string value19){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value },
		{ key2, value2 }, { key3, value3 }, { key4, value4 },
		{ key5, value5 }, { key6, value6 }, { key7, value7 },
		{ key8, value8 }, { key9, value9 }, { key10, value10 },
		{ key11, value11 }, { key12, value12 }, { key13, value13 },
		{ key14, value14 }, { key15, value15 }, { key16, value16 },
		{ key17, value17 }, { key18, value18 }, { key19, value19 } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}
	/// <summary>
	/// Twenty-pair version.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2, string key3, string value3, string key4, string value4,
		string key5, string value5, string key6, string value6, string key7, string value7, string key8, string value8, string key9, string value9,
		string key10, string value10, string key11, string value11, string key12, string value12, string key13, string value13, string key14, string value14,
		string key15, string value15, string key16, string value16, string key17, string value17, string key18, string value18, string key19, string value19,
		string key20, string value20){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value },
		{ key2, value2 }, { key3, value3 }, { key4, value4 },
		{ key5, value5 }, { key6, value6 }, { key7, value7 },
		{ key8, value8 }, { key9, value9 }, { key10, value10 },
		{ key11, value11 }, { key12, value12 }, { key13, value13 },
		{ key14, value14 }, { key15, value15 }, { key16, value16 },
		{ key17, value17 }, { key18, value18 }, { key19, value19 },
		{ key20, value20 } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}
	/// <summary>
	/// Twenty-one-pair version.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2, string key3, string value3, string key4, string value4,
		string key5, string value5, string key6, string value6, string key7, string value7, string key8, string value8, string key9, string value9,
		string key10, string value10, string key11, string value11, string key12, string value12, string key13, string value13, string key14, string value14,
		string key15, string value15, string key16, string value16, string key17, string value17, string key18, string value18, string key19, string value19,
		string key20, string value20, string key21, string value21){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value },
		{ key2, value2 }, { key3, value3 }, { key4, value4 },
		{ key5, value5 }, { key6, value6 }, { key7, value7 },
		{ key8, value8 }, { key9, value9 }, { key10, value10 },
		{ key11, value11 }, { key12, value12 }, { key13, value13 },
		{ key14, value14 }, { key15, value15 }, { key16, value16 },
		{ key17, value17 }, { key18, value18 }, { key19, value19 },
		{ key20, value20 }, { key21, value21 } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}
	/// <summary>
	/// Twenty-two-pair version.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2, string key3, string value3, string key4, string value4,
		string key5, string value5, string key6, string value6, string key7, string value7, string key8, string value8, string key9, string value9,
		string key10, string value10, string key11, string value11, string key12, string value12, string key13, string value13, string key14, string value14,
		string key15, string value15, string key16, string value16, string key17, string value17, string key18, string value18, string key19, string value19,
		string key20, string value20, string key21, string value21, string key22, string value22){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value },
		{ key2, value2 }, { key3, value3 }, { key4, value4 },
		{ key5, value5 }, { key6, value6 }, { key7, value7 },
		{ key8, value8 }, { key9, value9 }, { key10, value10 },
		{ key11, value11 }, { key12, value12 }, { key13, value13 },
		{ key14, value14 }, { key15, value15 }, { key16, value16 },
		{ key17, value17 }, { key18, value18 }, { key19, value19 },
		{ key20, value20 }, { key21, value21 }, { key22, value22 } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}
	/// <summary>
	/// Twenty-three-pair version, the largest; a larger payload needs another overload.
	/// </summary>
	public void SendEvent(string name, string key, string value, string key2, string value2, string key3, string value3, string key4, string value4,
		string key5, string value5, string key6, string value6, string key7, string value7, string key8, string value8, string key9, string value9,
		string key10, string value10, string key11, string value11, string key12, string value12, string key13, string value13, string key14, string value14,
		string key15, string value15, string key16, string value16, string key17, string value17, string key18, string value18, string key19, string value19,
		string key20, string value20, string key21, string value21, string key22, string value22, string key23, string value23){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			Dictionary<string, string> payload = new Dictionary<string, string>() { { key, value },
		{ key2, value2 }, { key3, value3 }, { key4, value4 },
		{ key5, value5 }, { key6, value6 }, { key7, value7 },
		{ key8, value8 }, { key9, value9 }, { key10, value10 },
		{ key11, value11 }, { key12, value12 }, { key13, value13 },
		{ key14, value14 }, { key15, value15 }, { key16, value16 },
		{ key17, value17 }, { key18, value18 }, { key19, value19 },
		{ key20, value20 }, { key21, value21 }, { key22, value22 },
		{ key23, value23 } };
			SwrveComponent.Instance.SDK.NamedEvent(name, payload);
		} else {}
	}

	/// <summary>
	/// Records the item bought with in-game currency (cost and quantity as given), then calls
	/// SendQueuedEvents.
	/// </summary>
	public void SendItemVirtual(string item, string currency, int cost, int quantity){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			SwrveComponent.Instance.SDK.Purchase(item, currency, cost, quantity);
			SwrveComponent.Instance.SDK.SendQueuedEvents();
		} else {}
	}

	public void SendCurrencyGiven(string currency, int amount){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			// The int amount is widened to double for CurrencyGiven, so 50 becomes 50.0 exactly.
			SwrveComponent.Instance.SDK.CurrencyGiven(currency, System.Convert.ToDouble(amount));
			SwrveComponent.Instance.SDK.SendQueuedEvents();
		} else {}
	}

	/// <summary>
	/// Only productId, productPrice, currency, purchaseData and receipt are passed to
	/// IapGooglePlay, with purchaseData before receipt in the argument order. Unlike the other
	/// purchase helpers, it does not call SendQueuedEvents afterwards.
	/// </summary>
	public void SendItemConsumable(int quantity, string productId, double productPrice, string currency, string rewardCurrency,
		int rewardAmount, string receipt, string transactionId, string purchaseData){
		var rewards = new IapRewards(rewardCurrency, rewardAmount);
		if (Application.internetReachability != NetworkReachability.NotReachable){
			SwrveComponent.Instance.SDK.IapGooglePlay(productId, productPrice, currency, purchaseData, receipt);
		} else {}
	}

	/// <summary>
	/// Passes quantity, product id, price and currency to Iap, then calls SendQueuedEvents.
	/// </summary>
	public void SendItemNonConsumable(int quantity, string productId, double productPrice, string currency){
		if (Application.internetReachability != NetworkReachability.NotReachable){
			SwrveComponent.Instance.SDK.Iap(quantity, productId, productPrice, currency);
			SwrveComponent.Instance.SDK.SendQueuedEvents();
		} else {}
	}
}
