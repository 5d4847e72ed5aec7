// Stand-in for the game's billing wrapper `iaps` (a Unity IAP "Purchaser"-style MonoBehaviour
// reached through iaps.singleton) and the store behind it. It answers unpaid: a purchase fails
// and a restore restores nothing. Only a test's own call, MarkPaid, makes the purchase of that
// product go through; for the full-version product the wrapper then does what it does on success,
// System_Main.UnlockFullVer (called by name, as this assembly cannot see the game's).
// iaps is in the global namespace: three of its callers do not import Store. The namespace Store,
// which UI_GoldWindow imports and calls nothing from, holds one type so that it exists.
using System.Collections.Generic;
using UnityEngine;

public class iaps : MonoBehaviour
{
    public static iaps singleton;
    // the product id the game's unlock buttons buy (UI_MainMenu.UnlockFullVer, UI_PauseMenu "remove_ads")
    const string FullVersionProduct = "com.example.game.unlock_full_version";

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
        // ProcessPurchase: the full-version product unlocks the full version; the wrapper knows no other.
        if (productId != FullVersionProduct) { Debug.Log("ProcessPurchase: FAIL. Unrecognized product: '" + productId + "'"); return; }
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
