using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A product the store sells: its id, what it gives and the price the store shows for it.
/// </summary>
[Serializable]
public class IAPItem
{
	public string GameID;
	public int Quantity;
	public string ItemPrice;
}

/// <summary>
/// How many of a bought product the player holds.
/// </summary>
public class InventoryItem
{
	public int CurrentQuantity { get; set; }
}

/// <summary>
/// The game's purchases over the store plug-in. Every purchase and restore ends by calling the
/// matching delegate, paid or not, so the callers can unlock the view.
/// </summary>
public class IAPManager : MonoBehaviour
{
	public delegate void IAPManagerPurchaseEventDelegate(bool bSuccess, IAPItem Item, eIAPReturnCode ErrorCode);
	public delegate void IAPManagerRestoreEventDelegate(bool bSuccess, eIAPReturnCode ErrorCode);

	#region Singleton
	public static IAPManager instance = null;
	#endregion

	#region Events
	public static IAPManagerPurchaseEventDelegate DelegatePurchaseCompleted;
	public static IAPManagerRestoreEventDelegate DelegateRestoreCompleted;
	#endregion

	#region Public editor set variables
	public IAPItem[] m_Products = new IAPItem[]
	{
		new IAPItem { GameID = "paperclips0", Quantity = 1000 },
		new IAPItem { GameID = "paperclips1", Quantity = 3000 },
		new IAPItem { GameID = "paperclips2", Quantity = 7000 },
		new IAPItem { GameID = "paperclips3", Quantity = 15000 },
		new IAPItem { GameID = "removeads", Quantity = 1 }
	};
	#endregion

	#region Private variables
	private const string REMOVE_ADS_ID = "removeads";
	private bool m_bStoreAvailable = false;
	private bool m_bIAPInfoRetrieved = false;
	private Dictionary<string, InventoryItem> m_Inventory = new Dictionary<string, InventoryItem>();
	#endregion

	#region Init
	private void Awake()
	{
		instance = this;

		if (PlayerPrefsWrapper.HasKey("IAPInventory_" + REMOVE_ADS_ID))
		{
			AddToInventory(REMOVE_ADS_ID, PlayerPrefsWrapper.GetInt("IAPInventory_" + REMOVE_ADS_ID, 0));
		}
		RetryProductInfoRetrieval();
	}
	#endregion

	public bool IsStoreAvailable()
	{
		return m_bStoreAvailable;
	}

	public bool WasIAPInfoRetrieved()
	{
		return m_bIAPInfoRetrieved;
	}

	/// <summary>
	/// Connects to the store and asks it for the products' prices.
	/// </summary>
	public void RetryProductInfoRetrieval()
	{
		m_bStoreAvailable = BillingStore.IsBillingSupported();
		if (m_bStoreAvailable == false)
		{
			return;
		}

		string[] ProductIDs = new string[m_Products.Length];
		for (int i = 0; i < m_Products.Length; i++)
		{
			ProductIDs[i] = m_Products[i].GameID;
		}
		BillingStore.QueryProducts(ProductIDs, ProductInfoReceived);
	}

	/// <summary>
	/// Null until the store has listed the product.
	/// </summary>
	public IAPItem GetIAPItem(string ProductID)
	{
		foreach (IAPItem Item in m_Products)
		{
			if (Item.GameID == ProductID && Item.ItemPrice != null)
			{
				return Item;
			}
		}
		return null;
	}

	/// <summary>
	/// The smallest paperclip pack holding at least Quantity clips, or the largest pack when none
	/// does.
	/// </summary>
	public IAPItem GetIAPItemToNearestQuantity(int Quantity)
	{
		IAPItem Nearest = null;
		IAPItem Largest = null;
		foreach (IAPItem Item in m_Products)
		{
			if (Item.GameID.StartsWith("paperclips") == false || Item.ItemPrice == null)
			{
				continue;
			}
			if (Item.Quantity >= Quantity && (Nearest == null || Item.Quantity < Nearest.Quantity))
			{
				Nearest = Item;
			}
			if (Largest == null || Item.Quantity > Largest.Quantity)
			{
				Largest = Item;
			}
		}
		return Nearest != null ? Nearest : Largest;
	}

	public void PurchaseProduct(string ProductID)
	{
		IAPItem Item = GetIAPItem(ProductID);
		if (Item == null)
		{
			Debug.Log("IAP item not available: " + ProductID);
			PurchaseCompleted(false, null);
			return;
		}

		BillingStore.Purchase(ProductID, delegate(bool bPaid, string Error)
		{
			if (bPaid == false)
			{
				Debug.Log("IAP purchase failed: " + ProductID + " " + Error);
			}
			else if (ProductID == REMOVE_ADS_ID)
			{
				AddToInventory(REMOVE_ADS_ID, 1);
				SaveInventory();
			}
			PurchaseCompleted(bPaid, Item);
		});
	}

	public void RestoreCompletedTransactions()
	{
		if (m_bStoreAvailable == false)
		{
			RestoreCompleted(false);
			return;
		}

		BillingStore.RestoreTransactions(delegate(bool bRestored, string[] ProductIDs)
		{
			if (bRestored == true)
			{
				foreach (string ProductID in ProductIDs)
				{
					if (ProductID == REMOVE_ADS_ID && GetInventoryItem(REMOVE_ADS_ID) == null)
					{
						AddToInventory(REMOVE_ADS_ID, 1);
					}
				}
				SaveInventory();
			}
			RestoreCompleted(bRestored);
		});
	}

	public InventoryItem GetInventoryItem(string ProductID)
	{
		InventoryItem Item;
		m_Inventory.TryGetValue(ProductID, out Item);
		return Item;
	}

	public void SaveInventory()
	{
		foreach (KeyValuePair<string, InventoryItem> Entry in m_Inventory)
		{
			PlayerPrefsWrapper.SetInt("IAPInventory_" + Entry.Key, Entry.Value.CurrentQuantity);
		}
	}

	#region Store answers
	private void ProductInfoReceived(bool bSuccess, Dictionary<string, string> Prices)
	{
		if (bSuccess == false)
		{
			return;
		}
		foreach (IAPItem Item in m_Products)
		{
			string Price;
			if (Prices.TryGetValue(Item.GameID, out Price))
			{
				Item.ItemPrice = Price;
			}
		}
		m_bIAPInfoRetrieved = true;
	}

	private void AddToInventory(string ProductID, int Quantity)
	{
		InventoryItem Item = GetInventoryItem(ProductID);
		if (Item == null)
		{
			Item = new InventoryItem();
			m_Inventory[ProductID] = Item;
		}
		Item.CurrentQuantity += Quantity;
	}

	// The delegate is read first, because the callers clear it inside their handler.
	private void PurchaseCompleted(bool bSuccess, IAPItem Item)
	{
		IAPManagerPurchaseEventDelegate Handler = DelegatePurchaseCompleted;
		if (Handler != null)
		{
			Handler(bSuccess, Item, default(eIAPReturnCode));
		}
	}

	private void RestoreCompleted(bool bSuccess)
	{
		IAPManagerRestoreEventDelegate Handler = DelegateRestoreCompleted;
		if (Handler != null)
		{
			Handler(bSuccess, default(eIAPReturnCode));
		}
	}
	#endregion
}
