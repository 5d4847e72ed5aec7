/*
 * Lists extras that can be bought with gold and decides each purchase by asking registered
 * IListener_Extras handlers. A click on a listed extra reaches OnExtrasRequestBuy, which checks
 * the gold balance and asks every handler. It takes the gold only when no handler disallowed the
 * purchase. A finished rewarded ad instead grants extraForAd through the same handlers without
 * charging gold, while AddExtra and RemoveExtra create and destroy the list rows under
 * contentTransform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Data for one extra: the shown title, the id that RemoveExtra matches on, and the price in gold.
/// </summary>
public class BuyableExtras
{
    public string title;
    public string id;
    public int value;
}

public class UI_Extras : MonoBehaviour
{
    public bool isVisible;
    public GameObject window;
    public GameObject prefab_extraItem;
    public Transform contentTransform;

    List<UI_ExtrasItem> uiExtrasList = new List<UI_ExtrasItem>();

    /// <summary>
    /// Handlers asked in Trigger_OnExtraBought whether a bought extra is allowed.
    /// </summary>
    public EventHandlers<IListener_Extras> eventHandlers = new EventHandlers<IListener_Extras>();

    public static BuyableExtras CreateBuyableExtra(string title, string id, int value)
    {
        BuyableExtras b = new BuyableExtras();
        b.title = title;
        b.id = id;
        b.value = value;

        return b;
    }

    BuyableExtras extraForAd;
    bool isBusy = false;

    /// <summary>
    /// Every handler is called, even after one returns Disallow, so all of them see the purchase;
    /// any single Disallow makes the result false.
    /// </summary>
    public bool Trigger_OnExtraBought(BuyableExtras extra)
    {
        bool canBuy = true;
        for(int i=0; i<eventHandlers.Count; i++)
        {
            BuyableExtrasBuyResult result = eventHandlers[i].OnExtraBought(extra);
            if(result == BuyableExtrasBuyResult.Disallow)
            {
                canBuy = false;
            }
        }

        return canBuy;
    }

    public void Clicked_GetGold()
    {
        System_Gold.singleton.ui_goldWindow.Show();
    }

    /// <summary>
    /// Only a finished ad grants the extra, and it takes no gold; the handlers' answer is not used
    /// here. Time scale is set back to 1 for every outcome.
    /// </summary>
    public void RewardAd_Callback_ForExtras(ShowResult result)
    {
        isBusy = false;
        switch (result)
        {
            case ShowResult.Finished:
                if (extraForAd != null)
                    Trigger_OnExtraBought(extraForAd);
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                System_UINotification.SafeShow("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
                break;
        }
        Time.timeScale = 1f;
    }

    void Awake()
    {
        System_UIItems.singleton.ui_extras = this;
    }

    /// <summary>
    /// Removes only the first row whose extra id matches; the loop breaks right after removing
    /// because the list has just changed under it.
    /// </summary>
    public void RemoveExtra(string id)
    {
        for(int i=0; i<uiExtrasList.Count; i++)
        {
            UI_ExtrasItem uiExtras = uiExtrasList[i];
            if (uiExtras.extra.id == id) {
                uiExtras.transform.SetParent(null);
                Destroy(uiExtras.gameObject);
                uiExtrasList.Remove(uiExtras);
                break;
            }
        }
    }

    public void AddExtra(BuyableExtras extra)
    {
        if (extra == null)
            return;

        UI_ExtrasItem extrasItem = Instantiate(prefab_extraItem).GetComponent<UI_ExtrasItem>();
        extrasItem.gameObject.SetActive(true);
        // Passing false keeps the prefab's local position, rotation and scale rather than its
        // world values.
        extrasItem.transform.SetParent(contentTransform, false);
        extrasItem.title.text = extra.title.ToUpper();
        extrasItem.owner = this;
        extrasItem.extra = extra;
        // For example, a value of 150 shows as "150 Gold".
        extrasItem.value.text = extra.value + " Gold";
        extrasItem.transform.localScale = Vector3.one;

        uiExtrasList.Add(extrasItem);
    }

    public void OnExtrasRequestBuy(BuyableExtras extra)
    {
        // A price equal to the balance is allowed. With 80 gold, an 80-gold extra gives 0 and
        // passes, while a 100-gold one gives -20 and is refused.
        int g = System_Gold.GetGold();
        if (g - extra.value < 0)
        {
            System_UINotification.SafeShow("Not enough gold!");
            return;
        }
        else
        {
            // Gold is taken only after the handlers have accepted, so a disallowed purchase costs
            // nothing.
            bool result = Trigger_OnExtraBought(extra);
            if (result == true)
                System_Gold.TryTakeGold(extra.value);
        }
    }

    public void Show()
    {
        window.SetActive(true);
        isVisible = true;
    }

    public void Hide()
    {
        window.SetActive(false);
        isVisible = false;
    }
}
