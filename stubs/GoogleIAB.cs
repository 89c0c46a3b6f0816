// Stand-in for the Google Play in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). There is no store here: it answers unpaid. Its events come on the next frame, as
// the plug-in's come from the store. Billing is supported and nothing is owned, unless a test's own
// call says otherwise; a purchase always fails (and is printed, as the store would show it).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
	public override string ToString() { return productId; }
}

public class GoogleSkuInfo
{
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static void Supported(bool yes)
	{
		if (yes) { if (billingSupportedEvent != null) billingSupportedEvent(); }
		else if (billingNotSupportedEvent != null) billingNotSupportedEvent("billing not supported");
	}
	internal static void Inventory(List<GooglePurchase> owned)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(owned, new List<GoogleSkuInfo>());
	}
	internal static void PurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(error);
	}
}

public static class GoogleIAB
{
	static bool sSupported = true;
	static HashSet<string> sOwned = new HashSet<string>();

	/// <summary>For tests only: whether the device reports billing as supported.</summary>
	public static void SetSupportedForTest(bool supported) { sSupported = supported; }
	/// <summary>For tests only: the products the store reports as owned (bought before), or none when null.</summary>
	public static void SetOwnedForTest(params string[] productIds)
	{
		sOwned.Clear();
		if (productIds != null) foreach (string id in productIds) if (id != null) sOwned.Add(id);
	}

	public static void init(string publicKey)
	{
		bool supported = sSupported;
		Engine.Later(() => GoogleIABManager.Supported(supported));
	}

	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> owned = new List<GooglePurchase>();
		foreach (string sku in skus) if (sOwned.Contains(sku)) owned.Add(new GooglePurchase { productId = sku });
		Engine.Later(() => GoogleIABManager.Inventory(owned));
	}

	public static void purchaseProduct(string sku)
	{
		Console.WriteLine("billing: purchaseProduct(\"" + sku + "\"): not bought");
		Engine.Later(() => GoogleIABManager.PurchaseFailed("purchase not completed: " + sku));
	}
}
