/*
 * Runs the trade window between the player inventory (client boxes) and an IUITrader (trader
 * boxes). Show binds the trader, builds boxes for both sides and registers for inventory events,
 * so the client side is rebuilt on each change. Hide notifies the trader, destroys both sides and
 * unregisters. Selecting a box dims all others, enables one move button and presets the amount.
 * TradeToRight and TradeToLeft pass the selected slot, type and amount to the trader.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class UI_Trade : MonoBehaviour, IListener_Inventory
{
    public bool isVisible;
    public GameObject window;
    public UnityEngine.Object prefab_itemBox;
    public Transform content_clientItems;
    public Transform content_traderItems;
    public Text txt_traderName;
    public Text txt_tradeRightButtonName;

    /// <summary>
    /// Set by Show and cleared by Hide, so it is null while the window is closed.
    /// </summary>
    private IUITrader trader;
    private UI_ItemBox selectedItem;
    /// <summary>
    /// The amount sent to the trader, kept between 1 and 1,000,000 by ValidatemItemAmountNum.
    /// </summary>
    private int itemAmount;

    public InputField field_itemAmount;
    public Button btn_left;
    public Button btn_right;
    public GameObject win_ready;

    List<UI_ItemBox> clientBoxes = new List<UI_ItemBox>();
    List<UI_ItemBox> traderBoxes = new List<UI_ItemBox>();

    public void OnInventoryModified()
    {
        // Each inventory change rebuilds every client box and dims them all again.
        UpdateClientItems();
    }
    public void OnInventorySlotDropped(InventorySlot slot, int amount)
    {
        
    }

    public void OnInventorySlotDeleted(InventorySlot slot)
    {
        
    }

    public void OnInventorySlotUse(InventorySlot slot)
    {
        
    }

    public void OnInventorySlotEquipped(InventorySlot slot)
    {
        
    }

    public void IncreseAmount()
    {
        ValidatemItemAmountNum(itemAmount + 1);
        UpdateFieldInput();
    }

    void UpdateFieldInput()
    {
        field_itemAmount.text = "" + itemAmount;
    }

    /// <summary>
    /// Clamps the amount, so 0 becomes 1 and 2,000,000 becomes 1,000,000.
    /// </summary>
    void ValidatemItemAmountNum(int amount)
    {
        if(amount < 1)
        {
            amount = 1;
        }
        if(amount > 1000000)
        {
            amount = 1000000;
        }
        itemAmount = amount;
    }

    public void OnItemAmountChangedFromUI( string newAmount )
    {
        var amount = 0;
        // Non-numeric text is ignored. The field is not rewritten here, so typing 0 leaves "0"
        // displayed while itemAmount becomes 1.
        if(int.TryParse(newAmount, out amount))
        {
            ValidatemItemAmountNum(amount);
        }
    }

    public void DecreaseAmount()
    {
        ValidatemItemAmountNum(itemAmount - 1);
        UpdateFieldInput();
    }

    

    public void CleanClientItems()
    {
        foreach( var box in clientBoxes)
        {
            // Unparenting removes the box from the layout at once, since Destroy completes later.
            box.transform.SetParent(null);
            Destroy(box.gameObject);
        }
        clientBoxes.Clear();
    }

    public void CleanTraderItems()
    {
        foreach (var box in traderBoxes)
        {
            box.transform.SetParent(null);
            Destroy(box.gameObject);
        }
        traderBoxes.Clear();
    }

    public void SetReady(bool state)
    {
        win_ready.SetActive(state);
    }

    public void UpdateClientItems()
    {
        CleanClientItems();
        int count = System_Inventory.singleton.slots.Count;
        // Every inventory slot, empty or not, gets a box in slot order.
        for (int i = 0; i < count; ++i)
        {
            var slot = System_Inventory.singleton.slots[i];
            UI_ItemBox itemBox = ((Instantiate(prefab_itemBox) as GameObject).GetComponent<UI_ItemBox>());
            itemBox.gameObject.SetActive(true);
            // Removing the prefab's EventTrigger keeps the entries wired on the prefab from firing
            // on these trade boxes.
            Destroy(itemBox.GetComponent<EventTrigger>());
            itemBox.transform.SetParent(this.content_clientItems.transform);
            // Client boxes are drawn at 0.75 scale and trader boxes at 0.8.
            itemBox.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
            itemBox.inventorySlot = slot;
            itemBox.itemType = slot.type;
            itemBox.type = UI_ItemBoxType.TradingClient;
            itemBox.UpdateData();

            clientBoxes.Add(itemBox);
        }
        DeselectAllClientItems();
    }

    public void UpdateTraderItems()
    {
        // Does nothing before Show has bound a trader.
        if(trader == null)
        {
            return;
        }
        CleanTraderItems();
        var slots = trader.getItems();
        foreach (var slot in slots)
        {
            UI_ItemBox itemBox = ((Instantiate(prefab_itemBox) as GameObject).GetComponent<UI_ItemBox>());
            itemBox.gameObject.SetActive(true);
            Destroy(itemBox.GetComponent<EventTrigger>());
            itemBox.transform.SetParent(this.content_traderItems.transform);
            itemBox.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            itemBox.inventorySlot = slot;
            itemBox.itemType = slot.type;
            itemBox.type = UI_ItemBoxType.TradingTrader;
            itemBox.UpdateData();

            traderBoxes.Add(itemBox);
        }
        DeselectAllTraderItems();
    }

    public void SelectItem( UI_ItemBox item )
    {
        // Every box is dimmed to 0.4 alpha and both buttons are disabled, then only the chosen box
        // is lit and only its side's button is enabled.
        DeselectAllTraderItems();
        DeselectAllClientItems();

        if (item.type == UI_ItemBoxType.TradingTrader)
        {
            btn_right.interactable = true;
        }
        if (item.type == UI_ItemBoxType.TradingClient)
        {
            btn_left.interactable = true;
        }

        item.GetComponent<CanvasGroup>().alpha = 1.0f;
        this.selectedItem = item;

        ValidatemItemAmountNum(1);
        UpdateFieldInput();

        var itemInfo = System_Items.singleton.GetItemInfo(selectedItem.itemType);
        // Guns and non-stackable items preset an amount of 1. Other items preset the whole slot,
        // so a slot of 20 presets 20, and a count of 0 is clamped to 1.
        if( itemInfo.Class == ItemClass.Gun)
        {
            ValidatemItemAmountNum(1);
            UpdateFieldInput();
            return;
        }
        if(itemInfo.isNonStackable)
        {
            ValidatemItemAmountNum(1);
            UpdateFieldInput();
            return;
        }
        ValidatemItemAmountNum(selectedItem.inventorySlot.count);
        UpdateFieldInput();
    }

    void DeselectAllTraderItems()
    {
        foreach ( var box in traderBoxes)
        {
            box.GetComponent<CanvasGroup>().alpha = 0.4f;
        }
        btn_right.interactable = false;
    }

    void DeselectAllClientItems()
    {
        foreach (var box in clientBoxes)
        {
            box.GetComponent<CanvasGroup>().alpha = 0.4f;
        }
        btn_left.interactable = false;
    }

    public void TradeToRight()
    {
        // Only a client box can be moved to the trader. A success clears the selection, and a
        // failure keeps it so the user can retry.
        if(selectedItem != null && selectedItem.type == UI_ItemBoxType.TradingClient)
        {
            var result = this.trader.tryAddItem(
                selectedItem.inventorySlot,
                selectedItem.itemType,
                itemAmount );

            if (result)
            {
                selectedItem = null;
            }
        }
        else
        {
            System_UINotification.SafeShow("Select any slot!");
        }
    }
    public void TradeToLeft()
    {
        // Only a trader box can be taken. A success clears the selection in the same way.
        if (selectedItem != null && selectedItem.type == UI_ItemBoxType.TradingTrader)
        {
            var result = this.trader.tryTakeItem(
                selectedItem.inventorySlot,
                selectedItem.itemType,
                itemAmount
            );

            if (result)
            {
                selectedItem = null;
            }
        }
        else
        {
            System_UINotification.SafeShow("Select any slot!");
        }
    }

    public void Clicked_Close()
    {
        System_UIItems.singleton.HideTrading();
    }

    void Awake()
    {
        // Registers with System_UIItems on Awake, so that system must exist before this window
        // wakes.
        System_UIItems.singleton.ui_trade = this;
    }

    public void Show( IUITrader source, TradeMode mode = TradeMode.Both )
    {
        // A second Show while visible is ignored, so switching traders requires Hide first. A null
        // source is also ignored.
        if (isVisible)
        {
            return;
        }
        if (source == null)
        {
            return;
        }

        SetReady(false);

        btn_left.gameObject.SetActive(true);
        btn_right.gameObject.SetActive(true);
        // Left mode hides the right button and Right mode hides the left one. Both keeps both.
        if (mode == TradeMode.Left)
        {
            btn_right.gameObject.SetActive(false);
        }
        if (mode == TradeMode.Right)
        {
            btn_left.gameObject.SetActive(false);
        }
        trader = source;
        txt_traderName.text = trader.getTraderName().ToUpper();
        txt_tradeRightButtonName.text = "Move to " + trader.getTraderName();
        txt_tradeRightButtonName.text = txt_tradeRightButtonName.text.ToUpper();
        itemAmount = 1;
        UpdateFieldInput();
        UpdateTraderItems();
        UpdateClientItems();
        // Paired with RemoveHandler in Hide, so inventory events reach this window only while it
        // is open.
        System_Inventory.eventHandlers.AddHandler( this );
        window.gameObject.SetActive( true );
        this.isVisible = true;
    }

    public void Hide()
    {
        // Hide may run when the window is not open. The trader callback then runs only if a trader
        // is still bound.
        if(trader != null)
        {
            trader.onTradeFinished();
        }
        CleanClientItems();
        CleanTraderItems();
        trader = null;

        window.gameObject.SetActive(false);
        isVisible = false;
        System_Inventory.eventHandlers.RemoveHandler(this);
    }
}
