// Stand-in for the game's billing wrapper `iaps` (a Unity IAP "Purchaser"-style MonoBehaviour
// reached through iaps.singleton) and the store behind it. It answers unpaid: a purchase fails
// and a restore restores nothing. Only a test's own call, MarkPaid, makes the purchase of that
// product go through; the wrapper then does what it does on success, System_Main.UnlockFullVer
// (called by name, as this assembly cannot see the game's).
// iaps is in the global namespace: three of its callers do not import Store. The namespace Store,
// which UI_GoldWindow imports and calls nothing from, holds one type so that it exists.
using System.Collections.Generic;
using UnityEngine;

public class iaps : MonoBehaviour
{
    public static iaps singleton;

    bool initialized;
    readonly HashSet<string> paid = new HashSet<string>();

    void Awake() { singleton = this; }

    // The store answers at once.
    public void InitializePurchasing() { initialized = true; }

    public void BuyProductID(string productId)
    {
        if (!initialized) { Debug.Log("BuyProductID FAIL. Not initialized."); return; }
        if (!paid.Contains(productId))
        {
            Debug.Log("OnPurchaseFailed: FAIL. Product: '" + productId + "', PurchaseFailureReason: PaymentDeclined");
            return;
        }
        // ProcessPurchase: the products on sale unlock the full version.
        System.Type.GetType("System_Main, Assembly-CSharp").GetMethod("UnlockFullVer").Invoke(null, null);
    }

    public void RestorePurchases() { Debug.Log("RestorePurchases: no purchases to restore."); }

    // A test's call: the store takes payment for productId.
    public void MarkPaid(string productId) { paid.Add(productId); }
}

namespace Store
{
    public static class Catalog
    {
    }
}
