/*
 * Acts as a static event hub for IListener_Character handlers and tracks which of the local
 * player's three weapon slots is selected. It also reacts to inventory events as an
 * IListener_Inventory. The weapon slots are mirrored from System_Inventory into mySlots whenever
 * the inventory changes. The selection lives in static fields: activeItem indexes mySlots, with -1
 * meaning fists. activeItemType and activeItemSlot describe that selection. Weapon switching,
 * equipping, dropping and deleting all end in Trigger_OnLocalPlayerChangedActiveWeapon. OnUpdate
 * pushes the selected item type to the player character every frame. OnReady must run before
 * selection works, since it resets the fields and subscribes to inventory events.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
public class System_Characters : ISystem, IListener_Inventory {

    public static System_Characters singleton;
    static ItemType activeItemType;
    /// <summary>
    /// Records the slot as activeItemSlot before notifying, so listeners calling getActiveSlotType
    /// already see the new slot.
    /// </summary>
    public static void Trigger_OnLocalPlayerChangedActiveWeapon(SlotType slot) {
        System_Characters.activeItemSlot = slot;
        for(int i = 0; i < eventHandlers.Count; i++) {
            eventHandlers[i].OnLocalPlayerChangedActiveWeapon(slot);
        }
    }
    public static void Trigger_OnPlayerSpawn(PlayerCharacter character) {
        for(int i = 0; i < eventHandlers.Count; i++) {
            eventHandlers[i].OnPlayerSpawn(character);
        }
    }

    internal static void Trigger_OnLocalPlayerFire(SlotType activeSlot) {
        for(int i = 0; i < eventHandlers.Count; i++) {
            eventHandlers[i].OnLocalPlayerFire(activeSlot);
        }
    }

    public static EventHandlers<IListener_Character> eventHandlers = new EventHandlers<IListener_Character>();

    internal static void Trigger_OnLocalPlayerBecameSpectator() {
        for(int i = 0; i < eventHandlers.Count; i++) {
            eventHandlers[i].OnLocalPlayerBecameSpectator();
        }
    }

    internal static void Trigger_OnLocalPlayerDamage(Vector3 pos, DamageSource damageSource) {
        for(int i = 0; i < eventHandlers.Count; i++) {
            eventHandlers[i].OnLocalPlayerDamage(pos, damageSource);
        }
    }

    internal static void Trigger_OnPlayerDeath(string nicknameVictim, string nicknameAttacker, ItemType weapon) {
        for(int i = 0; i < eventHandlers.Count; i++) {
            eventHandlers[i].OnPlayerDeath(nicknameVictim, nicknameAttacker, weapon);
        }
    }

    public override void Load() {
        base.Load();
        singleton = this;

        Core.LoadScene("Additive_CharactersSystem", LoadSceneMode.Additive);
    }

    static SlotType activeItemSlot;
    public override void OnReady() {
        base.OnReady();
        
        // Start with fists selected and empty mirror slots; the inventory subscription fills
        // mySlots on the first modification.
        activeItem = -1;
        mySlots = new  InventorySlot[3];
        activeItemType = ItemType.None;
        activeItemSlot = SlotType.Any;
        if(System_Inventory.eventHandlers != null) {
            System_Inventory.eventHandlers.AddHandler(this);
        }

        // fist by default, do not delete
        Trigger_OnLocalPlayerChangedActiveWeapon(SlotType.Fists);
    }

    public static void onPlayerSpawn(PlayerCharacter character) {
        System_HUD.singleton.uiHud.SetSpecMode(false);
        Trigger_OnLocalPlayerChangedActiveWeapon(SlotType.Fists);
    }

    public override void Unload() {
        base.Unload();

        Core.UnloadScene("Additive_CharactersSystem");

        singleton = null;
        if(System_Inventory.eventHandlers != null) {
            System_Inventory.eventHandlers.RemoveHandler(this);
        }
    }

    /// <summary>
    /// Only the three mirrored weapon slots count; fists and non-weapon slots do not.
    /// </summary>
    static bool hasAnyWeapon() {
        if(mySlots == null) {
            return false;
        }
        
        // others dont count
        for(int i = 0; i < mySlots.Length; i++) {
            if(mySlots[i] == null) {
                continue;
            }
            if(mySlots[i].type != ItemType.None) {
                return true;
            }
        }
        return false;
    }

    public static SystemGroup __group = SystemGroup.Game;
    /// <summary>
    /// Index into mySlots, or -1 for fists; the weapon-cycling loops pass through -1 as one step of
    /// the cycle.
    /// </summary>
    public static int activeItem = -1;
    /// <summary>
    /// Mirrors Weapon1, Weapon2 and Weapon3 by index 0, 1 and 2 as copies, so inventory objects are
    /// not shared.
    /// </summary>
    public static InventorySlot[] mySlots = new InventorySlot[3];


    /// <summary>
    /// Reapplied every frame, so the character always matches the current selection even if it
    /// spawned after the change.
    /// </summary>
    public override void OnUpdate() {
        
        if(PlayerCharacter.Singleton != null ) {
            PlayerCharacter.Singleton.onActiveItemChange(activeItemType);
        }
    }

    public static void onReloadRequestButton() {

        if(!hasAnyWeapon()) {
            Core.DebugLog("onNextWeaponButton: can't reload because there is no weapon");
            return;
        }

        PlayerCharacter.Singleton.requestReload();
    }

    public static void onNextWeaponButton() {
        
        if(!hasAnyWeapon()) {
            Core.DebugLog("onNextWeaponButton: can't change because player has no weapons");
            return;
        }


        // Steps forward, wrapping to -1 (fists) past the last slot; the loop stops at fists, at a
        // filled slot, or back at the start. Example: slots [Rifle, None, Pistol] with activeItem
        // 0 goes 1 (empty, skipped) then 2; next from 2 wraps to -1.
        int pi = activeItem;
        while(true) {
            activeItem ++;
            if(activeItem >= mySlots.Length) {
                activeItem = -1;
            }
            if(activeItem == -1) {
                break;
            }
            if(mySlots[activeItem].type != ItemType.None) {
                break;
            }
            if(activeItem == pi) {
                break;
            }
        }
        // Listeners are notified only when the selection actually moved.
        if(pi != activeItem) {
        
            onActiveItemChange();
        }
       

        Core.DebugLog("onNextWeaponButton: prev item: " + pi + ", cur item: " + activeItem + "!");
    }

    /// <summary>
    /// Derives the slot and item type from the selected entry, or fists and None for -1, then
    /// broadcasts the slot change.
    /// </summary>
    static void onActiveItemChange() {

        SlotType slotType;
        if(activeItem < 0) {
            slotType = SlotType.Fists;
            
            activeItemType = ItemType.None;
        }else {
            slotType = mySlots[activeItem].slotType;
            
            activeItemType =  mySlots[activeItem].type;
        }


        Trigger_OnLocalPlayerChangedActiveWeapon(slotType);
    }

    public static void onPrevWeaponButton() {
        if(!hasAnyWeapon()) {
            Core.DebugLog("onNextWeaponButton: can't change because player has no weapons");
            return;
        }
        

        // Mirror of next-weapon cycling: going below -1 wraps to the last slot, so from fists the
        // previous step lands on slot 2.
        int pi = activeItem;

        while(true) {

        
            activeItem --;
            if(activeItem < -1) {
                activeItem = mySlots.Length - 1;
            }
            if(activeItem == -1) {
                break;
            }
            if(mySlots[activeItem].type != ItemType.None) {
                break;
            }
            
            if(activeItem == pi) {
                break;
            }
        }


        
        if(pi != activeItem) {
            onActiveItemChange();
        }

        Core.DebugLog("onPrevWeaponButton: prev item: " + pi + ", cur item: " + activeItem + "!");
    }

    public void OnInventoryModified() {
        // Applies the head slot's item as the helmet, or clears it when the slot is empty, but
        // only while the character and its ca are present.
        InventorySlot helmet = System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Head);
        if(PlayerCharacter.Singleton.ch != null && PlayerCharacter.Singleton.ch.ca != null) {
            if(helmet != null) {
                PlayerCharacter.Singleton.ch.ca.setHelmet(helmet.type);
            }else {
                PlayerCharacter.Singleton.ch.ca.setHelmet(ItemType.None);
            }
        }
        // Looked up before the mirror refresh so it reflects what the currently selected slot type
        // now holds.
        InventorySlot cachedSlot = System_Inventory.singleton.getInventorySlotOfSlotType(activeItemSlot);

        InventorySlot[] slots = new InventorySlot[] {
											System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Weapon1),
											System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Weapon2),
											System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Weapon3)};
        // Missing inventory slots become placeholders with count 0, SlotType.Any and
        // ItemType.None, so mySlots entries are never null after this loop.
        for(int i = 0; i < slots.Length; i ++) {
            if(mySlots[i] == null) {
                mySlots[i] = new InventorySlot();
            }
            if(slots[i] == null) {
                mySlots[i].count = 0;
                mySlots[i].slotType = SlotType.Any;
                mySlots[i].type = ItemType.None;
            }else {
                mySlots[i].count = slots[i].count;
                mySlots[i].slotType = slots[i].slotType;
                mySlots[i].type = slots[i].type;
            }

        }

        InventorySlot chest = System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Chest);

        InventorySlot head = System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Head);

        
        // If the selected slot vanished or now holds a different item type, the selection falls
        // back to fists and listeners are told.
        if(cachedSlot == null || cachedSlot != null && cachedSlot.type != activeItemType) {
            activeItem = -1;
            activeItemType = ItemType.None;
            activeItemSlot = SlotType.Any;
            onActiveItemChange();
        }
        

        // A selected slot with an empty count asks the character to reload.
        if(cachedSlot != null && cachedSlot.count == 0) {
            PlayerCharacter.Singleton.requestReload();
        }
        
    }

    internal static SlotType getActiveSlotType() {
        return activeItemSlot;
    }

    public void OnInventorySlotEquipped(InventorySlot slot) {
        // Determine which slot it should be focused on.
        InventorySlot[] slots = new InventorySlot[] {
											System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Weapon1),
											System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Weapon2),
											System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Weapon3)};


        // Counts weapon slots that hold an item with a nonzero count, remembering the last such
        // slot.
        int availableItemsCount = 0;
        int foundIndex = 0;
        SlotType st = SlotType.Any;
        InventorySlot foundSlot = null;
        for(int i = 0; i < slots.Length; i++) {
            InventorySlot s = slots[i];
            if(s == null) {
                continue;   
            }

            if(s.count != 0 && s.type != ItemType.None) {
                foundSlot = s;
                availableItemsCount ++;
                foundIndex = i;
                st = s.slotType;
            }
        }

        // Auto-selects only when exactly one weapon is available; with two or more, the player's
        // current choice is kept.
        if(availableItemsCount != 1) {
            return;
        }

        if(foundSlot == null) {
            return;
        }

        activeItem = foundIndex;
        activeItemSlot = st;
        onActiveItemChange();
        

    }

    public void OnInventorySlotDropped(InventorySlot slot, int amount) {
        // throw away a gun basicly
        Core.DebugLog("System_Character::OnInventorySlotDropped: " + slot.type.ToString() + " " + slot.slotType.ToString() + "!");
        // The pickup appears 1 unit in front of the player and 0.5 units up.
        Vector3 dropPos = PlayerCharacter.Singleton.transform.position + PlayerCharacter.Singleton.transform.forward * 1 + Vector3.up * 0.5f;
        PlayerCharacter.Singleton.onItemDropped(slot.type);

        int numDropped = amount;
        // Online, the spawn is sent over the network; offline, the pickup is created locally,
        // marked as player-dropped and given physics.
        if(NetGame.state != NetGameState.Offline) {
            NetGame.Singleton.SendItemSpawn(numDropped, slot.type, dropPos);
        }else {

            ItemPickup ip = ItemManager.Singleton.instantiateItemPickup(slot.type);
            if(ip == null) {
                Core.DebugLog("FAILED TO SPAWN PICKUP FOR " + slot.type.ToString() + " " + slot.slotType.ToString() + "!");
            }else {
                ip.bDroppedByPlayer = true;
                ip.count = numDropped;
                ip.transform.position = dropPos;
                ip.enableRigidBody();
                
            }
        }

        // Runs after spawning so that, if the dropped slot was selected, the player is switched to
        // fists.
        handleSlotRemoval(slot);

    }

    void handleSlotRemoval(InventorySlot slot) {
        
        

        // Only the removal of the currently selected slot type resets the selection; other slots
        // leave it untouched.
        if(slot.slotType == System_Characters.activeItemSlot) {
            // The held weapon model is removed at once, before listeners hear about the switch to
            // fists.
            PlayerCharacter.Singleton.immediatelyRemoveNextOrCurWeapon();
            activeItemSlot = SlotType.Fists;
            activeItem = -1;
            activeItemType = ItemType.None;
            System_Characters.Trigger_OnLocalPlayerChangedActiveWeapon(activeItemSlot);
        }
    }

    public void OnInventorySlotDeleted(InventorySlot slot) {
        Core.DebugLog("System_Character::OnInventorySlotDeleted: " + slot.type.ToString() + " " + slot.slotType.ToString() + "!");

        handleSlotRemoval(slot);
    }

    /// <summary>
    /// Sends the health gain over the network and applies it to the local character.
    /// </summary>
    void doHealing(int val) {
        NetGame.Singleton.sendAddHealth(val);
        PlayerCharacter.Singleton.ch.addHealth(val);
    }

    void addStamina(int val) {
        Core.DebugLog("Adding stamina - " + val);
        PlayerCharacter.Singleton.ch.addStamina(val);
    }

    /// <summary>
    /// Fixed effects per consumable (health, stamina): first aid 75/0, bandage 30/0, pills 20/25,
    /// adrenaline 5/90, cola 10/10, water 5/5; other types only log.
    /// </summary>
    void useItemCharge(ItemType t) {
        if(t == ItemType.FirstAidKit) {
            Core.DebugLog("useItemCharge: used FIRST AID KIT!!!");
            doHealing(75);
        }else if(t == ItemType.Bandage) {
            Core.DebugLog("useItemCharge: used BANDAGE!!!");
            doHealing(30);
        }else if(t == ItemType.Pills) {
            Core.DebugLog("useItemCharge: used PILLS!!!");
            doHealing(20);
            addStamina(25);
        }else if(t == ItemType.Adrenaline) {
            Core.DebugLog("useItemCharge: used ADRENALINE!!!");
            doHealing(5);
            addStamina(90);
        }else if(t == ItemType.ColaDrink) {
            Core.DebugLog("useItemCharge: used ColaDrink!!!");
            doHealing(10);
            addStamina(10);
        }else if(t == ItemType.BottleOfWater) {
            Core.DebugLog("useItemCharge: used BottleOfWater!!!");
            doHealing(5);
            addStamina(5);
        }else {
            Core.DebugLog("useItemCharge: unhandled item type " + t + "!!");
        }
    }

    /// <summary>
    /// A missing or empty consumable slot shows the same notice and does nothing else.
    /// </summary>
    public static void useConsumable() {
        InventorySlot slot = System_Inventory.singleton.getInventorySlotOfSlotType(SlotType.Consumable);
        if(slot == null) {
            System_HUD.singleton.TriggerFastNotifcation("YOUR EQUIPMENT CONSUMABLE SLOT IS EMPTY!", string.Empty, System_HUD.DefaultFastNotifDuration);
            return;
        }
        if(slot.count == 0) {
            System_HUD.singleton.TriggerFastNotifcation("YOUR EQUIPMENT CONSUMABLE SLOT IS EMPTY!", string.Empty, System_HUD.DefaultFastNotifDuration);
            return;
        }
        // The effect is applied before the count drops by one, and onInventoryModified then makes
        // listeners refresh.
        System_Characters.singleton.OnInventorySlotUse(slot);
        slot.count -= 1;
        var itemInfo = System_Items.singleton.GetItemInfo(slot.type);
        if(itemInfo != null) {
            System_HUD.singleton.TriggerFastNotifcation("YOU HAVE USED CONSUMABLE (" + itemInfo.Name + ")", string.Empty, System_HUD.DefaultFastNotifDuration);
        }
        System_Inventory.singleton.onInventoryModified();
    }

    public void OnInventorySlotUse(InventorySlot slot) {
        ItemType t = slot.type; // indicate the type of item that is going use
        Core.DebugLog("System_Character::OnInventorySlotUse: " + t.ToString() + " " + slot.slotType.ToString() + "!");
        
        useItemCharge(t);
    }
}
