/*
 * Kinds of UI item boxes: inventory, equipment, crafting and both trade sides.
 */
using UnityEngine;

public enum UI_ItemBoxType
{
	Default,
    Inventory,
    Equipment,
    Craftables,
    CraftingIngredients,
    TradingClient,
    TradingTrader
}
