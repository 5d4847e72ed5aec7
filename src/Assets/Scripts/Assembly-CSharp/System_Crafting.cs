/*
 * Keeps a list of crafting recipes and turns a craft request into inventory operations. Each
 * recipe names one produced item type plus parallel arrays of required item types and counts. Load
 * fills the list and publishes the singleton. CanCraft and CraftItem both look up the first recipe
 * for the requested type and ask the inventory whether every required count is held. CraftItem
 * then adds the product before removing the ingredients, and reports each outcome through a UI
 * notification.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// reqTypes[i] pairs with reqCnts[i], so both arrays must have the same length.
/// </summary>
public class CraftableDef
{
    public ItemType createdType;
    public ItemType[] reqTypes;
    public int[] reqCnts;
}

public class System_Crafting : ISystem
{
    public static System_Crafting singleton;

    /// <summary>
    /// Check with no side effects: true only when a recipe exists and every ingredient count is
    /// held.
    /// </summary>
    public bool CanCraft(ItemType t)
    {
        var findDef = FindDefForItem(t);
        if(findDef == null)
        {
            return false;
        }

        if(System_Inventory.singleton.canBuy(findDef) == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Linear scan that returns the first recipe whose product matches, or null; if two recipes
    /// share a product, the earlier one wins.
    /// </summary>
    public CraftableDef FindDefForItem(ItemType t)
    {
        for (int i = 0; i < defs.Count; i++)
        {
            if(defs[i].createdType == t)
            {
                return defs[i];
            }
        }

        return null;
    }

    public List<CraftableDef> defs = new List<CraftableDef>();

    public override void Load()
    {
        singleton = this;

        {
            // Every recipe defined here costs 4 Scrap and 2 Plank.
            CraftableDef d = new CraftableDef();
            d.createdType = ItemType.Helmet_Barbute;
            d.reqTypes = new ItemType[] { ItemType.Scrap, ItemType.Plank};        
            d.reqCnts = new int[] { 4, 2 };
            defs.Add(d);
        }

        {
            CraftableDef d = new CraftableDef();
            d.createdType = ItemType.Helmet_Bust;
            d.reqTypes = new ItemType[] { ItemType.Scrap, ItemType.Plank };
            d.reqCnts = new int[] { 4, 2 };
            defs.Add(d);
        }

        {
            CraftableDef d = new CraftableDef();
            d.createdType = ItemType.Helmet_M88;
            d.reqTypes = new ItemType[] { ItemType.Scrap, ItemType.Plank };
            d.reqCnts = new int[] { 4, 2 };
            defs.Add(d);
        }

        {
            CraftableDef d = new CraftableDef();
            d.createdType = ItemType.Helmet_rx7gp;
            d.reqTypes = new ItemType[] { ItemType.Scrap, ItemType.Plank };
            d.reqCnts = new int[] { 4, 2 };
            defs.Add(d);
        }

        {
            CraftableDef d = new CraftableDef();
            d.createdType = ItemType.Helmet_Spartan;
            d.reqTypes = new ItemType[] { ItemType.Scrap, ItemType.Plank };
            d.reqCnts = new int[] { 4, 2 };
            defs.Add(d);
        }

        {
            CraftableDef d = new CraftableDef();
            d.createdType = ItemType.Helmet_Stanhelm;
            d.reqTypes = new ItemType[] { ItemType.Scrap, ItemType.Plank };
            d.reqCnts = new int[] { 4, 2 };
            defs.Add(d);
        }
    }

    public bool CraftItem(ItemType t)
    {
        var findDef = FindDefForItem(t);
        if(findDef == null)
        {
            System_UINotification.SafeShow(t.ToString()+ " is not craftable.");
            return false;
        }

        if(System_Inventory.singleton.canBuy(findDef) == false)
        {
            System_UINotification.SafeShow("Don't have required");
            return false;
        }

        // The product is added before ingredients are taken, so a full inventory aborts the craft
        // with the ingredients untouched; addItem may also auto-equip the new helmet.
        if(System_Inventory.singleton.addItem(findDef.createdType, 1) == false)
        {
            System_UINotification.SafeShow("No room in your Inventory for " + Helpers.FixSpacesInStr(findDef.createdType.ToString()) + ".");
            return false;
        }

        // Resources were checked above, so every required count is removed here; slots it empties
        // are then pruned by the inventory.
        System_Inventory.singleton.takeFunds(findDef);
        System_UINotification.SafeShow("Successfully crafted " + Helpers.FixSpacesInStr(findDef.createdType.ToString()) + ". You can find it in your Inventory.");
        return true;
    }
}
