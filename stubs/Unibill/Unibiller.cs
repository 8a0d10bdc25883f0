// Stand-in for Unibill's Unibiller: a billing service that answers unpaid (nothing is ever bought).
using System;
using System.Collections.Generic;
using Unibill;
using Unibill.Impl;
using UnityEngine;

public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
#pragma warning disable CS0067 // src subscribes; the unpaid stand-in starts no purchase, so these are never raised
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem> onPurchaseFailed;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchasableItem> onPurchaseRefunded;
#pragma warning restore CS0067
    public static event Action<bool> onTransactionsRestored;

    private static PurchasableItem[] items = new PurchasableItem[0];
    private static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

    public static PurchasableItem[] AllPurchasableItems { get { return items; } }

    /// <summary>
    /// Reads the items from the resource "unibillInventory" and raises onBillerReady at once:
    /// SUCCESS, or CRITICAL_ERROR when the resource is missing. Runtime products are not supported.
    /// </summary>
    public static void Initialise(List<ProductDefinition> runtimeProducts = null)
    {
        TextAsset inventory = Resources.Load("unibillInventory") as TextAsset;
        items = inventory != null ? InventoryReader.Read(inventory.text) : new PurchasableItem[0];
        if (onBillerReady != null)
            onBillerReady(inventory != null ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR);
    }

    public static PurchasableItem GetPurchasableItemById(string id)
    {
        return Array.Find(items, item => item.Id == id);
    }

    public static int GetPurchaseCount(PurchasableItem item)
    {
        int count;
        return item != null && purchaseCounts.TryGetValue(item.Id, out count) ? count : 0;
    }

    public static void clearTransactions()
    {
        purchaseCounts.Clear();
    }

    /// <summary>The store holds no purchases to restore: reports success with nothing bought.</summary>
    public static void restoreTransactions()
    {
        if (onTransactionsRestored != null)
            onTransactionsRestored(true);
    }

    /// <summary>Stand-in only, for tests: counts one purchase of the item. Nothing in the app or host calls it.</summary>
    public static void SetPurchasedForTest(string id)
    {
        purchaseCounts[id] = GetPurchaseCount(GetPurchasableItemById(id)) + 1;
    }
}
