/*
 * Trader contract: list the items, try to add or take a count of an item type in a slot, give a
 * name, and end the trade.
 */
using System.Collections.Generic;

public interface IUITrader
{
    List<InventorySlot> getItems();

    bool tryAddItem(InventorySlot slot, ItemType t, int count);

    bool tryTakeItem(InventorySlot slot, ItemType t, int count);

    string getTraderName();

    void onTradeFinished();
}
