/*
 * Holds the player's items as a flat list of slots, each with an item type, a count and a slot
 * type. Operations cover stacking adds, swaps, equipping by changing the slot type, drops, uses,
 * deletes, and checking or spending item costs. Each slot type caps how many slots may carry it
 * and which item classes it accepts. Most mutations end in onInventoryModified, which prunes empty
 * non-weapon slots and then notifies listeners, so a slot reference held by a caller can leave the
 * list. List order matters because lookups return the first match and re-typed slots move to the
 * end.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// count is the number of items stacked here; slotType is where the slot sits (backpack or an
/// equipment position), set independently of the item type.
/// </summary>
public class InventorySlot
{
    public int count;
    public ItemType type;
    public SlotType slotType;
}

public class System_Inventory : ISystem
{
    public static SystemGroup __group = SystemGroup.Game;
    /// <summary>
    /// Listeners that the Trigger_ methods call in list order.
    /// </summary>
    public static EventHandlers<IListener_Inventory> eventHandlers = new EventHandlers<IListener_Inventory>();

    public static System_Inventory singleton;
    public List<InventorySlot> slots = new List<InventorySlot>();

    public void Trigger_OnInventoryModified()
    {
        for (int i = 0; i < eventHandlers.Count; i++)
        {
            eventHandlers[i].OnInventoryModified();
        }
    }

    public void Trigger_OnInventorySlotDropped(InventorySlot slot, int droppedAmount)
    {
        for (int i = 0; i < eventHandlers.Count; i++)
        {
            eventHandlers[i].OnInventorySlotDropped(slot, droppedAmount);
        }
    }

    public void Trigger_OnInventorySlotDeleted(InventorySlot slot)
    {
        for (int i = 0; i < eventHandlers.Count; i++)
        {
            eventHandlers[i].OnInventorySlotDeleted(slot);
        }
    }

    public void Trigger_OnInventorySlotUse(InventorySlot slot)
    {
        for (int i = 0; i < eventHandlers.Count; i++)
        {
            eventHandlers[i].OnInventorySlotUse(slot);
        }
    }

    public void Trigger_OnInventorySlotEquipped(InventorySlot slot)
    {
        for (int i = 0; i < eventHandlers.Count; i++)
        {
            eventHandlers[i].OnInventorySlotEquipped(slot);
        }
    }

    public override void Load()
    {
        singleton = this;
    }

    public override void Unload()
    {
        singleton = null;
    }

    /// <summary>
    /// Swaps only when canSwapInventorySlots would succeed.
    /// </summary>
    public bool trySwapInventorySlots(InventorySlot slot1, InventorySlot slot2)
    {
        return canSwapInventorySlots(slot1, slot2, true);
    }

    /// <summary>
    /// Both items need item info, and each must fit the other slot's slot type. Executing exchanges
    /// only item type and count, so both slots keep their list positions and slot types.
    /// </summary>
    public bool canSwapInventorySlots(InventorySlot slot1, InventorySlot slot2, bool withExecute = false)
    {
        if (slot1.type == ItemType.None)
        {
            return false;
        }

        if (slot1.type == ItemType.None && slot2.type == ItemType.None)
        {
            return false;
        }

        if (slot1 == slot2) return false;

        if (slot1 == null) return false;
        if (slot2 == null) return false;

        var itemInfo1 = System_Items.singleton.GetItemInfo(slot1.type);
        if (itemInfo1 == null)
        {
            return false;
        }

        var itemInfo2 = System_Items.singleton.GetItemInfo(slot2.type);
        if (itemInfo2 == null)
        {
            return false;
        }

        bool ret1 = canInventorySlotTypeContainItemOfClass(slot2.slotType, itemInfo1.Class);        
        bool ret2 = canInventorySlotTypeContainItemOfClass(slot1.slotType, itemInfo2.Class);

        if (ret1 == false || ret2 == false)
        {
            return false;
        }

        if (withExecute)
        {
            var i1 = slot1.type;
            var i2 = slot2.type;
            var c1 = slot1.count;
            var c2 = slot2.count;

            slot1.type = i2;
            slot2.type = i1;
            slot1.count = c2;
            slot2.count = c1;

            this.onInventoryModified();
        }

        return true;
    }

    /// <summary>
    /// A re-typed slot moves to the end, so it becomes the last match in lookups for its new slot
    /// type.
    /// </summary>
    private void moveInventorySlotToListEnd(InventorySlot slot)
    {
        slots.Remove(slot);
        slots.Add(slot);
    }

    public bool trySetInventorySlotType(InventorySlot slot, SlotType newSlotType)
    {
        return canInventorySlotChangeSlotTypeTo(slot, newSlotType, true);
    }

    /// <summary>
    /// Caps per slot type: 64 backpack slots, 100000 for Any, and 1 for every other type, so each
    /// equipment position holds a single slot.
    /// </summary>
    public int getMaxSlotsForSlotType(SlotType type)
    {
        if (type == SlotType.Backpack)
        {
            //backpack is special case, we can add as many backpacks as we want
            //trying to imitate real infinite backpack

            return 64;
        }

        if (type == SlotType.Any)
        {
            return 100000;
        }

        //maximum 1 slot with given type in opposite case (except Backpack and None)
        return 1;
    }

    /// <summary>
    /// Example: with 63 backpack slots and count 1, 63 + 1 &lt;= 64 passes; with 64 slots it fails.
    /// </summary>
    public bool hasSlotTypeSpaceForSlotCount(SlotType type, int count)
    {
        int currSlotCounts = getInventorySlotCountWithSlotType(type);
        int maxSlots = getMaxSlotsForSlotType(type);

        if (currSlotCounts + count > maxSlots)
        {
            return false;
        }

        return true;
    }

    public int getInventorySlotCountWithSlotType(SlotType requiredSlotType)
    {
        int counter = 0;

        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].slotType == requiredSlotType)
            {
                counter++;
            }
        }

        return counter;
    }

    /// <summary>
    /// Listeners get the modified event before the deleted one, with the slot already out of the
    /// list.
    /// </summary>
    public void deleteIventorySlot(InventorySlot slot)
    {
        slots.Remove(slot);

        onInventoryModified();
        this.Trigger_OnInventorySlotDeleted(slot);

        slot = null;
    }

    /// <summary>
    /// Walks backward so removals do not shift unvisited indices; a single modified event follows
    /// all the deleted events.
    /// </summary>
    public void deleteAllIventorySlots()
    {
        for (int i = slots.Count-1; i >= 0; i--)
        {
            var slot = slots[i];
            slots.Remove(slot);

            this.Trigger_OnInventorySlotDeleted(slot);

            slot = null;

        }

        onInventoryModified();
    }

    public void decrementInventorySlotCount(InventorySlot slot)
    {
        setInventorySlotItemCount(slot, slot.count - 1);
    }

    public void incrementInventorySlotCount(InventorySlot slot)
    {
        setInventorySlotItemCount(slot, slot.count + 1);
    }

    /// <summary>
    /// The decrement runs onInventoryModified first, so a slot that reaches zero is already pruned
    /// (unless weapon-related) when the dropped event fires with amount 1.
    /// </summary>
    public bool dropOneInventorySlot(InventorySlot slot)
    {
        if (slot.count == 0)
        {
            //drop nothing
            return false;
        }

        var prevCount = slot.count;

        decrementInventorySlotCount(slot);

        this.Trigger_OnInventorySlotDropped(slot, Mathf.Abs(prevCount - slot.count));

        return true;
    }

    /// <summary>
    /// Unlike a single drop, the dropped event fires while the slot is still listed, and the slot
    /// is then removed even if it holds a weapon.
    /// </summary>
    public bool dropAllInventorySlot(InventorySlot slot)
    {
        if (slot.count == 0)
        {
            //drop nothing
            return false;
        }

        var prevCount = slot.count;

        slot.count = 0;

        this.Trigger_OnInventorySlotDropped(slot, Mathf.Abs(prevCount - slot.count));

        slots.Remove(slot);

        onInventoryModified();

        slot = null;

        return true;
    }

    /// <summary>
    /// Negative counts clamp to 0; a zero count removes the slot in the following prune unless it
    /// holds a weapon or sits in a weapon slot.
    /// </summary>
    public void setInventorySlotItemCount(InventorySlot slot, int newCount)
    {
        if(newCount < 0)
        {
            newCount = 0;
        }

        slot.count = newCount;

        onInventoryModified();
    }

    /// <summary>
    /// Only Consumable or Any items are used. The count drops by one, possibly pruning the slot,
    /// before listeners get the use event.
    /// </summary>
    public bool useInventorySlot(InventorySlot slot)
    {
        var itemInfo = System_Items.singleton.GetItemInfo(slot.type);
        if(itemInfo == null)
        {
            return false;
        }

        if(isItemUsable(itemInfo.Class))
        {
            decrementInventorySlotCount(slot);
            this.Trigger_OnInventorySlotUse(slot);

            slot = null;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Tries each SlotType in the enum's declared order, skipping Any and Backpack. The first type
    /// that accepts the item's class and still has room wins, and listeners get the equipped event.
    /// </summary>
    public void equipInventorySlot(InventorySlot slot, bool hideNotifs = false)
    {
        var itemInfo = System_Items.singleton.GetItemInfo(slot.type);
        if (itemInfo == null)
        {
            return;
        }

        if (isItemEquipable(itemInfo.Class))
        {
            foreach (SlotType stype in System.Enum.GetValues(typeof(SlotType)))
            {
                if (stype == SlotType.Any) continue;
                if (stype == SlotType.Backpack) continue;

                if(System_Inventory.singleton.trySetInventorySlotType(slot, stype))
                {
                    this.Trigger_OnInventorySlotEquipped(slot);
                    if (!hideNotifs)
                    {
                        System_UINotification.SafeShow(itemInfo.Name + " has been equipped!");
                    }

                    return;
                }
            }

            if (!hideNotifs)
            {
                System_UINotification.SafeShow("You have no place in your equipment to equip " + itemInfo.Name + "!");
            }
        }
    }

    /// <summary>
    /// Moves the slot back to the backpack; this fails when the backpack already has its 64 slots.
    /// </summary>
    public void unequipInventorySlot(InventorySlot slot)
    {
        var itemInfo = System_Items.singleton.GetItemInfo(slot.type);
        if (itemInfo == null)
        {
            return;
        }

        if (isItemEquipable(itemInfo.Class))
        {
            if (System_Inventory.singleton.trySetInventorySlotType(slot, SlotType.Backpack))
            {
                System_UINotification.SafeShow(itemInfo.Name + " has been unequipped!");
            }
            else
            {
                System_UINotification.SafeShow("Can not unequip " + itemInfo.Name);
            }

        }
    }

    /// <summary>
    /// Fails when the slot holds no item type, the target rejects the item's class, the slot
    /// already has that type, or the target type is at its cap. Executing re-types the slot, moves
    /// it to the list end and fires the modified event.
    /// </summary>
    public bool canInventorySlotChangeSlotTypeTo(InventorySlot slot1, SlotType newSlotType, bool withExecute = false)
    {
        if (slot1.type == ItemType.None)
        {
            return false;
        }

        var itemInfo1 = System_Items.singleton.GetItemInfo(slot1.type);

        bool ret1 = canInventorySlotTypeContainItemOfClass(newSlotType, itemInfo1.Class);

        if (ret1 == false)
        {
            return false;
        }

        if (slot1.slotType == newSlotType) return false;

        if (hasSlotTypeSpaceForSlotCount(newSlotType, 1) == false)
        {
            return false;
        }

        if (withExecute)
        {
            slot1.slotType = newSlotType;

            moveInventorySlotToListEnd(slot1);

            this.onInventoryModified();
        }

        return true;
    }

    /// <summary>
    /// Returns the first slot in list order with the given slot type, or null.
    /// </summary>
    public InventorySlot getInventorySlotOfSlotType(SlotType requiredSlotType)
    {

        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].slotType == requiredSlotType)
            {
                return slots[i];
            }
        }

        return null;
    }

    public bool isItemUsable(ItemClass clas)
    {
        if (clas == ItemClass.Consumable)
        {
            return true;
        }

        if (clas == ItemClass.Any)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Consumable and Any also pass, so equipInventorySlot can move consumables into the Consumable
    /// slot type.
    /// </summary>
    public bool isItemEquipable(ItemClass clas)
    {
        if (clas == ItemClass.Helmet)
        {
            return true;
        }

        if (clas == ItemClass.Vest)
        {
            return true;
        }

        if (clas == ItemClass.MeleeWeapon)
        {
            return true;
        }

        if (clas == ItemClass.Gun)
        {
            return true;
        }

        if (clas == ItemClass.Throwable)
        {
            return true;
        }

        if (clas == ItemClass.Any)
        {
            return true;
        }

        if (clas == ItemClass.Consumable)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any and Backpack accept every class; the three weapon slot types accept Gun or MeleeWeapon;
    /// Head, Chest, Consumable and Throwable each accept only their matching class.
    /// </summary>
    public bool canInventorySlotTypeContainItemOfClass(SlotType slot, ItemClass clas)
    {
        if (slot == SlotType.Any)
        {
            return true;
        }

        if (slot == SlotType.Backpack)
        {
            return true;
        }

        if (slot == SlotType.Consumable)
        {
            if (clas == ItemClass.Consumable) return true;
        }

        if (slot == SlotType.Head)
        {
            if (clas == ItemClass.Helmet) return true;
        }

        if (slot == SlotType.Chest)
        {
            if (clas == ItemClass.Vest) return true;
        }

        if (slot == SlotType.Weapon1 || slot == SlotType.Weapon2 || slot == SlotType.Weapon3)
        {
            if (clas == ItemClass.Gun || clas == ItemClass.MeleeWeapon)
                return true;
        }

        if (slot == SlotType.Throwable)
        {
            if (clas == ItemClass.Throwable) return true;
        }

        return false;
    }

    /// <summary>
    /// Removes zero-count slots but keeps weapon items and anything in a weapon slot even at zero;
    /// i-- re-checks the index that the next slot shifted into.
    /// </summary>
    public void removeEmptySlots()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            var slot = slots[i];

            if (WeaponManager.Singleton.isWeapon(slot.type))
            {
                continue;
            }

            if (slot.slotType == SlotType.Weapon1)
            {
                continue;
            }

            if (slot.slotType == SlotType.Weapon2)
            {
                continue;
            }

            if (slot.slotType == SlotType.Weapon3)
            {
                continue;
            }

            if (slot.count == 0)
            {
                slots.RemoveAt(i);
                i--;
            }
        }
    }
	
    /// <summary>
    /// Mutations route here, so listeners see the list only after pruning.
    /// </summary>
    public void onInventoryModified()
    {
        removeEmptySlots();

        this.Trigger_OnInventoryModified();
    }

    /// <summary>
    /// True only when each required type is held in at least its count, summed over all slots; each
    /// pair is checked on its own.
    /// </summary>
    public bool canBuy(ItemType[] reqTypes, int[] reqCnts)
    {
        for (int i = 0; i < reqTypes.Length; i++)
        {
            if (hasItem(reqTypes[i], reqCnts[i]) == false)
            {
                return false;
            }
        }

        return true;
    }

    public bool canBuy(CraftableDef b)
    {
        return canBuy(b.reqTypes, b.reqCnts);
    }

    public int getItemCount(ItemType t)
    {
        int foundCount = 0;
        for (int i = 0; i < slots.Count; i++)
        {
            InventorySlot s = slots[i];
            if (s.type == t)
            {
                foundCount += s.count;
            }
        }

        return foundCount;
    }

    public bool hasFunds(ItemType reqType, int reqCnt)
    {
        int k = getItemCount(reqType);

        if (k >= reqCnt)
            return true;

        return false;
    }

    /// <summary>
    /// The first pass totals the type across slots and returns false without changes if short. The
    /// second pass removes items slot by slot in list order. Example: Scrap slots of 3 and 2, need
    /// 4: the first slot goes to 0, the second to 1, then the emptied slot is pruned.
    /// </summary>
    public bool takeFunds(ItemType reqType, int reqCnt)
    {
        int found = 0;

        for (int i = 0; i < slots.Count; i++)
        {
            var slot = slots[i];

            if (slot.type == reqType)
            {
                found += slot.count;
            }
        }

        if (found < reqCnt)
        {
            return false;
        }

        found = 0;

        for (int i = 0; i < slots.Count; i++)
        {
            var slot = slots[i];
            if (slot.type == reqType)
            {
                while (true)
                {
                    if (slot.count - 1 < 0)
                        break;

                    if (found + 1 > reqCnt)
                        break;

                    found++;
                    slot.count--;
                }

                if (found >= reqCnt)
                    break;
            }
        }

        onInventoryModified();

        return true;
    }

    /// <summary>
    /// Checks every pair before taking any, so a shortfall in one type leaves all counts untouched.
    /// </summary>
    public bool takeFunds(ItemType[] reqTypes, int[] reqCnts)
    {
        for (int i = 0; i < reqTypes.Length; i++)
        {
            if (hasFunds(reqTypes[i], reqCnts[i]) == false)
            {
                return false;
            }
        }

        for (int i = 0; i < reqTypes.Length; i++)
        {
            takeFunds(reqTypes[i], reqCnts[i]);
        }

        return true;
    }

    public void takeFunds(CraftableDef b)
    {
        takeFunds(b.reqTypes, b.reqCnts);
    }

    public bool hasItem(ItemType t, int cnt = 1)
    {
        return hasFunds(t, cnt);
    }

    /// <summary>
    /// Matches item type and slot type only, ignoring how full the slot is.
    /// </summary>
    public InventorySlot findSlotWithSlotType(ItemType t, SlotType preferedSlotType = SlotType.Backpack)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            var s = slots[i];

            if (s.type == t)
            {
                if (s.slotType == preferedSlotType)
                {
                    return s;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Like the search below, but restricted to one slot type.
    /// </summary>
    public InventorySlot findFirstSlotWithSlotTypeThatHasRequiredSpace(ItemType t, int cnt, SlotType preferedSlotType)
    {
        var itemInfo = System_Items.singleton.GetItemInfo(t);
        if (itemInfo == null)
        {
            return null;
        }

        for (int i = 0; i < slots.Count; i++)
        {
            var s = slots[i];

            if (s.type == t)
            {
                if (s.slotType == preferedSlotType)
                {
                    if (s.count + cnt <= itemInfo.maxStack)
                    {
                        return s;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first slot of this item type, in any slot type, whose count plus the whole cnt
    /// fits within maxStack; partial fits are not returned.
    /// </summary>
    public InventorySlot findFirstSlotThatHasRequiredSpace(ItemType t, int cnt)
    {
        var itemInfo = System_Items.singleton.GetItemInfo(t);
        if (itemInfo == null)
        {
            return null;
        }

        for (int i = 0; i < slots.Count; i++)
        {
            var s = slots[i];

            if (s.type == t)
            {
                {
                    if (s.count + cnt <= itemInfo.maxStack)
                    {
                        return s;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Adds a zero-count slot with no capacity check or event; addItem fills it afterwards.
    /// </summary>
    public InventorySlot createSlot(ItemType t, SlotType preferedSlotType = SlotType.Backpack)
    {
        InventorySlot slot = new InventorySlot();
        slot.type = t;
        slot.slotType = preferedSlotType;

        slots.Add(slot);

        return slot;
    }

    /// <summary>
    /// Returns the 1-based rank of the slot among slots of requiredSlotType, logging each
    /// comparison, or -1 if the slot is absent. Example: [Backpack A, Head H, Backpack B] with B
    /// and Backpack gives 2.
    /// </summary>
    public int getSlotInSlotTypeId(InventorySlot slot, SlotType requiredSlotType)
    {
        int counter = 0;

        for (int i = 0; i < slots.Count; i++)
        {
            var s = slots[i];
            if (s.slotType == requiredSlotType)
            {
                counter++;
            }

            Core.DebugLog(s.count + " vs " + slot.count);
            Core.DebugLog(s.slotType + " vs " + slot.slotType);
            Core.DebugLog(s.type + " vs " + slot.type);
            if (s == slot)
            {
                return counter;
            }
        }

        return -1;
    }

    public int getSlotId(InventorySlot slot)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            var s = slots[i];
            if (s == slot)
            {
                return i;
            }
        }

        return -1;
    }

    internal void clearAllSlotsBeforeReadingSave()
    {
        slots.Clear();
        onInventoryModified();
    }

    /// <summary>
    /// Appends a slot exactly as given, with no class or capacity checks; a zero count is pruned at
    /// once unless weapon-related.
    /// </summary>
    public void addSlotRaw(ItemType type, SlotType slotType, int count)
    {
        InventorySlot slot = new InventorySlot();
        slot.type = type;
        slot.slotType = slotType;
        slot.count = count;

        slots.Add(slot);

        onInventoryModified();
    }

    /// <summary>
    /// GoldBar bypasses the slots and goes to System_Gold, and other types need item info. A
    /// stackable item reuses the first slot with room for the whole cnt; otherwise a new backpack
    /// slot is made if the backpack is under its 64-slot cap.
    /// </summary>
    public bool addItem(ItemType t, int cnt = 1, bool doNotShowNotif = false, bool doNotTryAutoEquip = false)
    {
        if (cnt == 0)
            return false;

        if (t == ItemType.None)
            return false;

        if(t == ItemType.GoldBar)
        {
            System_Gold.GiveGold(cnt, 0.25f);
            return true;
        }

        var itemInfo = System_Items.singleton.GetItemInfo(t);
        if (itemInfo == null)
        {
            Core.DebugLog("System_Inventory::AddItem: item " + t.ToString() + " has no item info!");

            return false;
        }

        InventorySlot slot = null;
        
        bool hasToCreateSlot = false;

        if (itemInfo.isNonStackable == false)
        {
            slot = findFirstSlotThatHasRequiredSpace(t, cnt);

            if (slot == null)
            {
                hasToCreateSlot = true;
            }
            
        }else
        if(itemInfo.isNonStackable == true)
        {
            hasToCreateSlot = true;
        }

        if(hasToCreateSlot)
        {
            // Free slot doesn't exits, trying to create a new one 

            //Check if this item can be placed in backpack
            bool ret1 = canInventorySlotTypeContainItemOfClass(SlotType.Backpack, itemInfo.Class);

            if (ret1 == false)
            {
                return false; //it can't be placed into backpack
            }
            
            //Check if there is free space in backpack
            bool ret2 = hasSlotTypeSpaceForSlotCount(SlotType.Backpack, 1);
            if (ret2 == false)
            {
                return false; // there is not free space in backpack
            }

            //Create a new slot for item
            slot = createSlot(t, SlotType.Backpack);
        }

        if(slot == null)
        {
            hasToCreateSlot = true;
        }

        if (itemInfo.isNonStackable == false)
        {
            int rem = cnt;

            // Fills one item at a time up to maxStack and hands the rest to a recursive addItem.
            // Example: maxStack 10 and cnt 25 with no roomy slot end in three new slots of 10, 10
            // and 5, because no slot has room for the whole remainder.
            while (rem > 0)
            {
                if (slot.count + 1 <= itemInfo.maxStack)
                {
                    slot.count += 1;
                    rem -= 1;
                }
                else
                {
                    if (addItem(t, rem, doNotShowNotif, doNotTryAutoEquip) == false)
                    {
                        slots.Remove(slot); // no room for the rest: the new slot is taken back, nothing is added
                        return false;
                    }
                    break;
                }
            }
        }else
        {
            // A non-stackable add always gets a fresh slot, and the whole cnt goes into it
            // regardless of maxStack.
            slot.count += cnt;
        }

        // The prune and notify run before any auto-equip attempt; equipping is silent here and
        // does nothing for classes that cannot be equipped.
        onInventoryModified();       

        //attempt auto equip
        if (!doNotTryAutoEquip)
            equipInventorySlot(slot, hideNotifs: true);
        
        return true;
    }
}
