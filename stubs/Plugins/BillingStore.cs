// Stand-in for the Android in-app billing plug-in (the store behind the game's IAPManager). The
// store is reachable and lists the products it is asked about with a price, but it answers unpaid:
// every purchase and every restore fails. Only a test's own call to ApproveNextPurchase makes the
// next purchase pay.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingStore
{
	static readonly Dictionary<string, string> prices = new Dictionary<string, string>
	{
		{ "paperclips0", "$0.99" },
		{ "paperclips1", "$1.99" },
		{ "paperclips2", "$4.99" },
		{ "paperclips3", "$9.99" },
		{ "removeads", "$1.99" }
	};

	static int approvedPurchases;

	public static bool IsBillingSupported()
	{
		return true;
	}

	// Answers with the price of each product the store sells.
	public static void QueryProducts(string[] productIds, Action<bool, Dictionary<string, string>> done)
	{
		Dictionary<string, string> found = new Dictionary<string, string>();
		foreach (string id in productIds)
		{
			if (prices.ContainsKey(id))
			{
				found[id] = prices[id];
			}
		}
		done(true, found);
	}

	public static void Purchase(string productId, Action<bool, string> done)
	{
		if (!prices.ContainsKey(productId))
		{
			Debug.Log("BillingStore: unknown product " + productId);
			done(false, "item unavailable");
			return;
		}
		if (approvedPurchases > 0)
		{
			approvedPurchases--;
			Debug.Log("BillingStore: purchase of " + productId + " paid");
			done(true, null);
			return;
		}
		Debug.Log("BillingStore: purchase of " + productId + " refused, not paid");
		done(false, "payment declined");
	}

	// Answers with the products bought before; here none, and the restore fails.
	public static void RestoreTransactions(Action<bool, string[]> done)
	{
		Debug.Log("BillingStore: restore refused, no paid purchases");
		done(false, new string[0]);
	}

	public static void ApproveNextPurchase()
	{
		approvedPurchases++;
	}
}
