/*
 * Tests the inventory, item menus, crafting, trading, interaction hints, air drops and building
 * against a play scene assembled in code. StartPlay loads "Play", then uses Make and Prefab to
 * create the windows and managers its additive scenes hold, a ground collider, and prefabs for
 * characters, weapons and pickups. It runs ten frames and declines the free gun. Tests then add
 * items through pickups or System_Inventory.addItem, drive the windows with keys, clicks, drags
 * and menu entries, and check slots, counts, texts and objects in the world. MenuAction, Drag and
 * BoxOf wrap the UI steps.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ItemTests : GameTest
{
    // An object of the editor's additive scenes: made inactive, its engine-typed fields wired to
    // child objects of their own (as the editor links them), the rest set by the test, then woken.
    static T Make<T>(string name, Action<T> set = null, Transform parent = null) where T : Component
    {
        // The object is inactive from the start, so neither Awake nor OnEnable runs before its
        // fields are set.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        // Parenting comes before the component is added, so a prefab's component sits under the
        // inactive holder from the outset.
        if (parent != null) go.transform.SetParent(parent);
        T c = go.AddComponent<T>();
        // Wire runs before set, so set can use the child objects that Wire made, such as window or
        // img_bg.
        Wire(c);
        if (set != null) set(c);
        go.SetActive(true);
        return c;
    }

    static void Wire(Component c)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields that already hold a value are kept.
            if (f.GetValue(c) != null) continue;
            // A null array of engine objects becomes an empty array. Such a field then fails the
            // type checks below and gets no child.
            if (f.FieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType())) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            // Only fields of engine types get a child; the game's own component fields stay null
            // unless set fills them.
            if (f.FieldType.Assembly != typeof(GameObject).Assembly) continue;
            // Abstract component types can't be added, so they are skipped, as are engine types
            // that are neither GameObject nor Component.
            if (f.FieldType != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract)) continue;
            GameObject child = new GameObject(f.Name);
            child.AddComponent<RectTransform>();
            child.transform.SetParent(c.transform);
            // A RectTransform field gets the child's existing one. Any other component is looked
            // up first and added only when missing.
            f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)child : child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
        }
    }

    // A prefab asset: active itself, but kept out of the scene (under an inactive holder), so it
    // never wakes; Instantiate copies it without the holder, active as the engine's copies are.
    static T Prefab<T>(string name, Action<T> set = null) where T : Component
    {
        // Each prefab gets a new inactive holder of its own.
        GameObject holder = new GameObject("Assets");
        holder.SetActive(false);
        return Make<T>(name, set, holder.transform);
    }

    /// <summary>
    /// The item-box prefab, shared by the inventory, crafting and trade windows.
    /// </summary>
    GameObject itemBox;

    // The play scene as the program joins it, with what its additive scenes hold for the item jobs.
    void StartPlay()
    {
        Scene_Play.requestedMapName = "Ugandan";
        AIManager.aiGameMode = AIGameMode.Deathmatch; // as AIManager.setupAIGame sets it from the menu's choice
        SceneManager.LoadScene("Play"); Engine.RunFrame();
        itemBox = Prefab<UI_ItemBox>("ItemBox", b => { b.gameObject.AddComponent<CanvasGroup>(); b.gameObject.AddComponent<Image>(); b.gameObject.AddComponent<Button>(); b.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>(); }).gameObject;
        Make<UnityEngine.EventSystems.EventSystem>("MainEventSystem"); // the one Core keeps when additive scenes load
        Make<UI_Notification>("UI_Notification", u => u.img_bg.gameObject.AddComponent<Button>());
        Make<UI_PauseMenu>("UI_PauseMenu", u => u.window.SetActive(false));
        Make<UI_Settings>("UI_Settings");
        Make<UI_PlayerSummary>("UI_PlayerSummary");
        Make<UI_GameSummary>("UI_GameSummary");
        Make<UI_GoldWindow>("UI_GoldWindow", u => u.window.SetActive(false));
        Make<UI_Extras>("UI_Extras", u => u.prefab_extraItem = Prefab<UI_ExtrasItem>("ExtrasItem").gameObject);
        Make<UI_HUD>("UI_HUD", u => { u.img_blood.AddComponent<Image>(); u.dialog_freeGun = Make<Dialog_DialogFreeGun>("DialogFreeGun"); u.dialog_freeGun.gameObject.SetActive(false); });
        Make<UI_Interaction>("UI_Interaction");
        Make<UI_FastNotifcations>("UI_FastNotifications", n => n.Prefab_NewItem = Prefab<UI_FastNotif>("FastNotif", f => f.gameObject.AddComponent<CanvasGroup>()).gameObject);
        Make<UI_ItemIcons>("UI_ItemIcons");
        // Seven equipment boxes, one per equipment slot type in this order, each a child of the
        // inventory.
        Make<UI_Inventory>("UI_Inventory", u => { u.equipmentItems = new List<UI_ItemBox>();
            foreach (SlotType t in new[] { SlotType.Head, SlotType.Chest, SlotType.Weapon1, SlotType.Weapon2, SlotType.Weapon3, SlotType.Throwable, SlotType.Consumable })
                u.equipmentItems.Add(Make<UI_ItemBox>("Equip_" + t, b => { b.type = UI_ItemBoxType.Equipment; b.slotType = t; b.gameObject.AddComponent<CanvasGroup>(); b.gameObject.AddComponent<Image>(); }, u.transform));
            u.prefab_ItemBox = itemBox; u.window.SetActive(false);
            // oneDrop is the drop target for drags out of the inventory; the drag test moves it to
            // a point of its own.
            u.oneDrop.name = "OneDrop"; u.oneDrop.AddComponent<Image>();
            u.dropdownMenu = Make<UI_ItemBoxDropdownMenu>("Dropdown", d => d.Prefab_CSItemMenu = Prefab<CSItemMenu>("CSItemMenu").gameObject);
            u.dropdownMenu.gameObject.SetActive(false); });
        Make<UI_Crafting>("UI_Crafting", u => { u.prefab_ItemBox = itemBox; u.window.SetActive(false); });
        Make<UI_Trade>("UI_Trade", u => { u.prefab_itemBox = itemBox; u.window.SetActive(false); });
        // A 200 × 1 × 200 ground whose top is at y 0, so spawned and dropped items have a floor.
        GameObject ground = new GameObject("Ground");
        ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
        Make<AudioManager>("AudioManager", m => m.prefab_chrAudioSrc = Prefab<AudioSource>("ChrAudioSrc").gameObject);
        // Two character prefabs, each an Animator with a "Model" child.
        Make<CharactersManager>("CharactersManager", m => m.characters = new[] { Character("Knubles"), Character("Queen") });
        Make<WeaponManager>("WeaponManager", m => m.weapons = new[] {
            Prefab<Weapon>("Makarov", w => { w.itemType = ItemType.WP_Makarov; w.weaponClass = WeaponClass.Pistol; w.maxClip = 8; }),
            Prefab<Weapon>("Hammer", w => { w.itemType = ItemType.Hammer; w.weaponClass = WeaponClass.Melee; w.maxClip = 1; }) });
        Make<ItemManager>("ItemManager", m => m.pickups = new[] {
            Pickup(ItemType.WP_Makarov), Pickup(ItemType.FirstAidKit), Pickup(ItemType.Scrap), Pickup(ItemType.Plank), Pickup(ItemType.Helmet_M88), Pickup(ItemType.Hammer) });
        // Ten frames let the additive scenes report loaded and the HUD offer the free gun, whose
        // dialog is then answered.
        Engine.RunFrames(10);
        Dialog_DialogFreeGun.Singleton.Response_No(); // the player declines the free gun the HUD offers
    }

    static GameObject Character(string name)
    {
        GameObject go = Prefab<Animator>(name).gameObject;
        new GameObject("Model").transform.SetParent(go.transform);
        return go;
    }

    static ItemPickup Pickup(ItemType t)
    {
        return Prefab<ItemPickup>("Pickup_" + t, p => { p.itemType = t; p.gameObject.AddComponent<BoxCollider>(); });
    }

    static T Find<T>() where T : UnityEngine.Object
    {
        // Returns the first object of the type found, or null.
        T[] all = UnityEngine.Object.FindObjectsOfType<T>();
        return all.Length > 0 ? all[0] : null;
    }

    static System_Inventory Inv { get { return System_Inventory.singleton; } }
    static UI_Inventory InvUI { get { return System_UIItems.singleton.ui_inventory; } }

    /// <summary>
    /// Pressed for one frame and released for the next, as PlayScene.Tap does.
    /// </summary>
    internal static void Press(KeyCode key)
    {
        Input.PressKey(key); Engine.RunFrame(); Input.ReleaseKey(key); Engine.RunFrame();
    }

    static ItemPickup Spawn(ItemType t, int count, Vector3 pos)
    {
        // Each spawn takes a new number from the pickup counter as its id.
        return ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(t, pos, count, ItemPickup.getAndIncreaseNetItemCounter());
    }

    // Clicks an item box, then the entry of its menu with the given title.
    static void MenuAction(UI_ItemBox box, string title)
    {
        // Clicking a box opens the inventory's dropdown menu, with one CSItemMenu per action.
        box.OnClicked();
        foreach (CSItemMenu m in InvUI.dropdownMenu.GetComponentsInChildren<CSItemMenu>())
            if (m.Title.text == title)
            {
                // The label and the mouse are put at the same point, so the press falls on the
                // entry.
                m.Title.transform.position = Input.mousePosition = new Vector3(9000f, 100f, 0f);
                Press(KeyCode.Mouse0); // pressed on the entry's label: the menu stays for the click
                Assert.True(m != null && InvUI.dropdownMenu.IsShowing);
                m.Clicked(); Engine.RunFrame(); return;
            }
        // Fails the test when the box's menu has no entry with that title.
        throw new Exception("no menu entry " + title);
    }

    static UI_ItemBox BoxOf(ItemType t)
    {
        // Backpack boxes are searched first, then the equipment boxes; the result is null if
        // neither shows the type.
        foreach (UI_ItemBox b in InvUI.content.GetComponentsInChildren<UI_ItemBox>())
            if (b.itemType == t) return b;
        foreach (UI_ItemBox b in InvUI.equipmentItems)
            if (b.itemType == t) return b;
        return null;
    }

    [Fact]
    public void CatalogueGivesEachItemItsNameClassAndStackSize()
    {
        // Only the scene is loaded; System_Items is queried without StartPlay.
        SceneManager.LoadScene("Play"); Engine.RunFrame();
        System_Items items = System_Items.singleton;
        ItemInfo akm = items.GetItemInfo(ItemType.WP_Ak47), scrap = items.GetItemInfo(ItemType.Scrap), bust = items.GetItemInfo(ItemType.Helmet_Bust);
        Assert.Equal(("AKM", ItemClass.Gun, true, 1), (akm.Name, akm.Class, akm.isNonStackable, akm.maxStack));
        Assert.Equal(("Scrap", ItemClass.Standard, false, 20), (scrap.Name, scrap.Class, scrap.isNonStackable, scrap.maxStack));
        Assert.Equal(("Bust Helmet", ItemClass.Helmet, true, 1), (bust.Name, bust.Class, bust.isNonStackable, bust.maxStack));
        Assert.Equal(500, items.GetItemInfo(ItemType.Ammo_9mm).maxStack);
        // every item that can be held has its entry; the other damage sources and None have none
        foreach (ItemType t in Enum.GetValues(typeof(ItemType)))
            Assert.True((items.GetItemInfo(t) == null) == (t == ItemType.None || t == ItemType.Fists || t == ItemType.Fall || t == ItemType.Tank), t.ToString());
    }

    [Fact]
    public void ToastOfACraftWithoutMaterialsShowsThenHidesWhenItsTimeIsUp()
    {
        StartPlay();
        PlayerCharacter.Singleton.pickupItem(Spawn(ItemType.Scrap, 3, Vector3.zero));
        PlayerCharacter.Singleton.pickupItem(Spawn(ItemType.Plank, 2, Vector3.zero));
        Assert.False(System_Crafting.singleton.CraftItem(ItemType.Helmet_Spartan));
        Assert.Equal((3, 2, 0), (Inv.getItemCount(ItemType.Scrap), Inv.getItemCount(ItemType.Plank), Inv.getItemCount(ItemType.Helmet_Spartan)));

        UI_Notification toast = System_UINotification.singleton.ui_notifications;
        Assert.Equal("Don't have required", toast.txt_text.text);
        Assert.True(toast.img_bg.raycastTarget && toast.img_bg.GetComponent<Button>().enabled);
        Engine.RunFrames(180); // shown 0.2 s + 0.15 s a letter: 3.05 s
        // "Don't have required" has 19 characters, so it shows for 0.2 + 0.15 × 19 = 3.05 s. 180
        // frames at 1/60 s are 3.0 s, so it still shows; 4 more frames (about 3.067 s) take it
        // past the end.
        Assert.True(toast.img_bg.raycastTarget);
        Engine.RunFrames(4);
        Assert.False(toast.img_bg.raycastTarget || toast.img_bg.GetComponent<Button>().enabled);
    }

    [Fact]
    public void PickedUpItemsFillTheInventoryWhoseScreenActsOnThem()
    {
        StartPlay();
        PlayerCharacter player = PlayerCharacter.Singleton;
        // Health 20 leaves room for the kit, which brings it to 95 after one use.
        player.ch.health = 20;
        player.pickupItem(Spawn(ItemType.FirstAidKit, 2, Vector3.zero));
        player.pickupItem(Spawn(ItemType.FirstAidKit, 1, Vector3.zero));
        player.pickupItem(Spawn(ItemType.WP_Makarov, 1, Vector3.zero));
        Engine.RunFrame();
        // The two kit pickups merge into one slot of 3, and the gun takes a second slot, equipped
        // in Weapon1.
        Assert.Equal(2, Inv.slots.Count);
        Assert.Equal(3, Inv.getItemCount(ItemType.FirstAidKit));
        Assert.NotNull(Inv.findSlotWithSlotType(ItemType.WP_Makarov, SlotType.Weapon1)); // the first gun is equipped

        Press(KeyCode.I);
        Assert.True(InvUI.isVisible);
        Assert.Equal("3x", BoxOf(ItemType.FirstAidKit).txt_num.text);

        // "USE" heals the player from 20 to 95 and spends one kit.
        MenuAction(BoxOf(ItemType.FirstAidKit), "USE");
        Assert.Equal(95f, player.ch.health);
        Assert.Equal(2, Inv.getItemCount(ItemType.FirstAidKit));

        MenuAction(BoxOf(ItemType.FirstAidKit), "DROP ONE");
        Engine.RunFrame();
        Assert.Equal(1, Inv.getItemCount(ItemType.FirstAidKit));
        ItemPickup dropped = Array.Find(UnityEngine.Object.FindObjectsOfType<ItemPickup>(), p => p.bDroppedByPlayer);
        Assert.Equal(ItemType.FirstAidKit, dropped.itemType);
        // The dropped kit lands within 2 units of the player and is listed as an interaction, so
        // it can be picked up again.
        Assert.True(Vector3.Distance(dropped.transform.position, player.transform.position) < 2f);
        Assert.Contains(dropped, System_Interaction.singleton.interactions);

        int previews = UnityEngine.Object.FindObjectsOfType<CharacterAnimator>().Length;
        // The inventory is closed and opened again, and this must not make a second preview
        // character.
        InvUI.ClickedCloseInventory();
        Press(KeyCode.I);
        Assert.True(InvUI.isVisible);
        Assert.Equal(previews, UnityEngine.Object.FindObjectsOfType<CharacterAnimator>().Length); // the preview character is kept
    }

    static int[] Counts(ItemType t)
    {
        // The counts of all slots holding the type, in slot order.
        return Inv.slots.FindAll(x => x.type == t).ConvertAll(x => x.count).ToArray();
    }

    [Fact]
    public void ItemsStackWhileTheWholeCountFitsElseTakeNewBackpackSlotsUpToSixtyFour()
    {
        StartPlay();
        Inv.addItem(ItemType.Scrap, 15);
        Inv.addItem(ItemType.Scrap, 5);  // fits the stack of 20
        Inv.addItem(ItemType.Scrap, 3);  // the stack is full: a new slot
        Inv.addItem(ItemType.Plank, 45); // more than a stack: one stack after the other
        Assert.Equal(new[] { 20, 3 }, Counts(ItemType.Scrap));
        Assert.Equal(new[] { 20, 20, 5 }, Counts(ItemType.Plank));
        Inv.addItem(ItemType.Helmet_M88);
        Inv.addItem(ItemType.Helmet_Bust); // the head is taken: it stays in the backpack
        Assert.NotNull(Inv.findSlotWithSlotType(ItemType.Helmet_M88, SlotType.Head));
        Assert.NotNull(Inv.findSlotWithSlotType(ItemType.Helmet_Bust, SlotType.Backpack));

        Assert.True(Inv.addItem(ItemType.GoldBar, 7)); // gold goes to the purse
        Assert.Equal(7, System_Gold.GetGold());
        Assert.Empty(Counts(ItemType.GoldBar));
        Assert.True(Inv.addItem(ItemType.Vest1, 1, false, true)); // not to be equipped: the chest stays free
        Assert.NotNull(Inv.findSlotWithSlotType(ItemType.Vest1, SlotType.Backpack));
        while (Inv.getInventorySlotCountWithSlotType(SlotType.Backpack) < 63) Inv.addItem(ItemType.Vest1);
        Assert.False(Inv.addItem(ItemType.Plank, 40)); // two stacks for one free slot: none is taken
        Assert.Equal(new[] { 20, 20, 5 }, Counts(ItemType.Plank));
        while (Inv.addItem(ItemType.Vest1)) { }
        // Once addItem returns false, the backpack holds 64 slots.
        Assert.Equal(64, Inv.getInventorySlotCountWithSlotType(SlotType.Backpack));

        Press(KeyCode.I); // six pages of twelve show each backpack slot once, the equipped ones aside
        HashSet<InventorySlot> shown = new HashSet<InventorySlot>();
        // Six pages of twelve give 72 places, enough for 64; each page's boxes are collected
        // before moving to the next page.
        for (int page = 0; page < 6; page++, InvUI.NextInventoryPage())
            foreach (UI_ItemBox b in InvUI.content.GetComponentsInChildren<UI_ItemBox>()) shown.Add(b.inventorySlot);
        Assert.Equal(64, shown.Count);
    }

    [Fact]
    public void FullBackpackLeavesAPickupOnTheGroundAndRefusesACraftSpendingNothing()
    {
        StartPlay();
        Inv.addItem(ItemType.Scrap, 4);
        Inv.addItem(ItemType.Plank, 2);
        // Vest1 is added until addItem fails, so the backpack is full.
        while (Inv.addItem(ItemType.Vest1)) { }
        // A kit 1.5 units along z, where the use action reaches it.
        ItemPickup kit = Spawn(ItemType.FirstAidKit, 1, new Vector3(0f, 0.3f, 1.5f));
        Engine.RunFrames(20);
        Press(KeyCode.Tab);
        Assert.True(kit != null && kit.gameObject.activeSelf); // refused: it stays where it lies
        Assert.Equal(0, Inv.getItemCount(ItemType.FirstAidKit));

        // N opens the crafting window.
        Press(KeyCode.N);
        UI_Crafting crafting = System_UIItems.singleton.ui_crafting;
        Array.Find(crafting.content_craftables.GetComponentsInChildren<UI_ItemBox>(), b => b.itemType == ItemType.Helmet_Spartan).OnClicked();
        crafting.CraftSelectedCraftableItem();
        Assert.Equal((4, 2, 0), (Inv.getItemCount(ItemType.Scrap), Inv.getItemCount(ItemType.Plank), Inv.getItemCount(ItemType.Helmet_Spartan)));
        // The refusal's notification starts with "No room in your Inventory".
        Assert.StartsWith("No room in your Inventory", System_UINotification.singleton.ui_notifications.txt_text.text);
    }

    static string[] MenuTitles(UI_ItemBox box)
    {
        box.OnClicked();
        string[] titles = Array.ConvertAll(InvUI.dropdownMenu.GetComponentsInChildren<CSItemMenu>(), m => m.Title.text);
        Input.mousePosition = new Vector3(9000f, 9000f, 0f);
        Press(KeyCode.Mouse0); // a click where nothing is closes the menu
        Assert.False(InvUI.dropdownMenu.IsShowing);
        return titles;
    }

    [Fact]
    public void InventoryMenuUnequipsEquipsDestroysAndDropsAWholeGun()
    {
        StartPlay();
        Inv.addItem(ItemType.Helmet_M88);
        Inv.addItem(ItemType.WP_Makarov, 8);
        Inv.addItem(ItemType.Scrap, 5);
        Press(KeyCode.I);
        // The equipped gun's menu offers UNEQUIP, DROP and DESTROY in that order, with none of the
        // ONE entries that the scrap's menu has.
        Assert.Equal(new[] { "UNEQUIP", "DROP", "DESTROY" }, MenuTitles(BoxOf(ItemType.WP_Makarov)));

        MenuAction(BoxOf(ItemType.Helmet_M88), "UNEQUIP");
        Assert.NotNull(Inv.findSlotWithSlotType(ItemType.Helmet_M88, SlotType.Backpack));
        MenuAction(BoxOf(ItemType.Helmet_M88), "EQUIP");
        Assert.NotNull(Inv.findSlotWithSlotType(ItemType.Helmet_M88, SlotType.Head));
        MenuAction(BoxOf(ItemType.Scrap), "DESTROY ONE");
        // One scrap of the five is destroyed; the next entry destroys the rest of the stack.
        Assert.Equal(4, Inv.getItemCount(ItemType.Scrap));
        MenuAction(BoxOf(ItemType.Scrap), "DESTROY");
        Assert.Empty(Counts(ItemType.Scrap));

        MenuAction(BoxOf(ItemType.WP_Makarov), "DROP");
        Engine.RunFrame();
        Assert.Empty(Counts(ItemType.WP_Makarov));
        ItemPickup gun = Array.Find(UnityEngine.Object.FindObjectsOfType<ItemPickup>(), x => x.bDroppedByPlayer);
        // The whole gun drops as one pickup with count 8, marked as dropped by the player.
        Assert.Equal((ItemType.WP_Makarov, 8, true), (gun.itemType, gun.count, gun.bDroppedByPlayer));
    }

    // Drags a box to a screen point and lets it go there.
    static void Drag(UI_ItemBox box, Vector3 to)
    {
        // Begin, move the mouse, drag and end happen in one call, followed by a frame.
        box.OnBeginDrag();
        Input.mousePosition = to;
        box.OnDrag();
        box.OnEndDrag();
        Engine.RunFrame();
    }

    static Vector3 Place(UI_ItemBox box, float x)
    {
        box.transform.position = new Vector3(x, 5000f, 0f); // where the window's layout puts it
        return box.transform.position;
    }

    [Fact]
    public void DraggingABoxSwapsSlotsAndDroppingAnEquippedOneOutUnequipsIt()
    {
        StartPlay();
        Inv.addItem(ItemType.Scrap, 4);
        Inv.addItem(ItemType.Plank, 2);
        Inv.addItem(ItemType.Helmet_M88);
        Inv.addItem(ItemType.Helmet_Bust);
        Press(KeyCode.I);

        // Both boxes are placed before the drag, so the drop point lands on the second box.
        Place(BoxOf(ItemType.Scrap), 5000f);
        Drag(BoxOf(ItemType.Scrap), Place(BoxOf(ItemType.Plank), 6000f));
        // Dropping the scrap on the plank swaps their slots, counts included.
        Assert.Equal(new[] { ItemType.Plank, ItemType.Scrap }, new[] { Inv.slots[0].type, Inv.slots[1].type });
        Assert.Equal(new[] { 2, 4 }, new[] { Inv.slots[0].count, Inv.slots[1].count });

        Place(BoxOf(ItemType.Helmet_Bust), 5000f);
        Drag(BoxOf(ItemType.Helmet_Bust), Place(BoxOf(ItemType.Helmet_M88), 6000f));
        // Dropped on the equipped helmet, the Bust takes the head and the M88 goes to the
        // backpack.
        Assert.NotNull(Inv.findSlotWithSlotType(ItemType.Helmet_Bust, SlotType.Head));
        Assert.NotNull(Inv.findSlotWithSlotType(ItemType.Helmet_M88, SlotType.Backpack));

        // oneDrop is placed away from the boxes. Dragging the equipped helmet onto it leaves no
        // item in the head slot.
        InvUI.oneDrop.transform.position = new Vector3(7000f, 5000f, 0f);
        Place(BoxOf(ItemType.Helmet_Bust), 5000f);
        Drag(BoxOf(ItemType.Helmet_Bust), InvUI.oneDrop.transform.position);
        Assert.Empty(Inv.slots.FindAll(x => x.slotType == SlotType.Head));
    }

    [Fact]
    public void CraftingAHelmetTakesFourScrapAndTwoPlanks()
    {
        StartPlay();
        PlayerCharacter.Singleton.pickupItem(Spawn(ItemType.Scrap, 5, Vector3.zero));
        PlayerCharacter.Singleton.pickupItem(Spawn(ItemType.Plank, 2, Vector3.zero));

        Press(KeyCode.N);
        UI_Crafting crafting = System_UIItems.singleton.ui_crafting;
        Assert.True(crafting.isVisible);
        Array.Find(crafting.content_craftables.GetComponentsInChildren<UI_ItemBox>(), b => b.itemType == ItemType.Helmet_M88).OnClicked();
        // The crafting window lists Helmet_M88 as "ASSAULT HELMET".
        Assert.Equal("ASSAULT HELMET", crafting.craftableSubwindowName.text);
        crafting.CraftSelectedCraftableItem();

        // Four of the five scrap and both planks are spent, and the helmet goes straight to the
        // empty head.
        Assert.Equal(1, Inv.getItemCount(ItemType.Scrap));
        Assert.Equal(0, Inv.getItemCount(ItemType.Plank));
        Assert.NotNull(Inv.findSlotWithSlotType(ItemType.Helmet_M88, SlotType.Head));
    }

    [Fact]
    public void UseActionPicksUpTheItemInViewThenOpensAndClosesTheDoor()
    {
        StartPlay();
        UI_Interaction hint = System_Interaction.singleton.ui_interaction;
        ItemPickup kit = Spawn(ItemType.FirstAidKit, 2, new Vector3(0f, 0.3f, 1.5f));
        Engine.RunFrames(20);
        Assert.True(hint.hintBox.activeSelf);
        // The hint names the item by its type name in capitals.
        Assert.Equal("TO PICK UP FIRSTAIDKIT", hint.txt_hint.text);

        Press(KeyCode.Tab);
        Assert.Equal(2, Inv.getItemCount(ItemType.FirstAidKit));
        // The pickup is destroyed once it is taken.
        Assert.True(kit == null);

        GameObject go = new GameObject("Door");
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>();
        go.transform.position = new Vector3(0f, 1f, 2f);
        Door door = go.AddComponent<Door>();
        // Twenty frames let the hint switch to the door.
        Engine.RunFrames(20);
        Assert.Equal("TO OPEN", hint.txt_hint.text);
        Press(KeyCode.Tab);
        Engine.RunFrames(90);
        // After 90 frames (1.5 s), the door has swung to 90°.
        Assert.Equal(90f, door.transform.localEulerAngles.y, 3);
        Assert.Equal("TO CLOSE", hint.txt_hint.text);
        Press(KeyCode.Tab);
        // Closing gets 125 frames, after which the door reports closed at 0°.
        Engine.RunFrames(125);
        Assert.True(door.isClosed());
        Assert.Equal(0f, door.transform.localEulerAngles.y, 3);
    }

    [Fact]
    public void HintGoesToTheItemMostInViewWithinReachNotBehindAWallNorToAZombie()
    {
        StartPlay();
        UI_Interaction hint = System_Interaction.singleton.ui_interaction;
        Spawn(ItemType.Scrap, 1, new Vector3(0f, 0.3f, 3.5f));  // ahead, out of reach
        Spawn(ItemType.Plank, 1, new Vector3(0f, 0.3f, -2.9f)); // in reach, behind the camera
        GameObject wall = new GameObject("Wall");
        wall.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.2f);
        wall.transform.position = new Vector3(0f, 1f, 0.5f);
        Spawn(ItemType.FirstAidKit, 1, new Vector3(0f, 0.3f, 1.5f));  // behind the wall
        Engine.RunFrames(20);
        // None of the three pickups qualifies, so there is no hint and no active interactable.
        Assert.False(hint.hintBox.activeSelf);
        Assert.Null(System_Interaction.singleton.activeInteractable);

        // Destroy takes effect at the end of the frame; the 20 frames below come after it.
        UnityEngine.Object.Destroy(wall);
        Spawn(ItemType.Helmet_M88, 1, new Vector3(1.5f, 0.3f, 1.5f)); // in reach, further aside
        Engine.RunFrames(20);
        // With the wall gone, the kit straight ahead wins over the helmet placed to the side.
        Assert.Equal("TO PICK UP FIRSTAIDKIT", hint.txt_hint.text);

        PlayerCharacter.Singleton.ch.team = AITeam.Zombies; // zombies pick nothing up
        Engine.RunFrames(20);
        Assert.False(hint.hintBox.activeSelf);
    }

    static InventorySlot Slot(ItemType t, int count)
    {
        // A slot built directly, for chest contents.
        return new InventorySlot { type = t, count = count };
    }

    static UI_ItemBox TradeBox(Transform content, ItemType t)
    {
        return Array.Find(content.GetComponentsInChildren<UI_ItemBox>(), b => b.itemType == t);
    }

    [Fact]
    public void UsedChestOpensTheTradeScreenThatMovesItemsBothWays()
    {
        StartPlay();
        PlayerCharacter.Singleton.pickupItem(Spawn(ItemType.Scrap, 4, Vector3.zero));
        GameObject go = new GameObject("Chest");
        go.AddComponent<BoxCollider>();
        go.transform.position = new Vector3(0f, 0.5f, 1.5f);
        BoxOfItems chest = go.AddComponent<BoxOfItems>();
        // The chest starts with 30 rounds of 9 mm and 3 first aid kits.
        chest.setContents(new List<InventorySlot> { Slot(ItemType.Ammo_9mm, 30), Slot(ItemType.FirstAidKit, 3) });
        Engine.RunFrames(20);
        Assert.Equal("TO OPEN CHEST", System_Interaction.singleton.ui_interaction.txt_hint.text);

        Press(KeyCode.Tab);
        UI_Trade trade = System_UIItems.singleton.ui_trade;
        Assert.True(trade.isVisible);
        Assert.Equal("CHEST", trade.txt_traderName.text);
        TradeBox(trade.content_traderItems, ItemType.FirstAidKit).OnClicked();
        // The amount is set to 2 before trading, so two of the three kits move to the player.
        trade.OnItemAmountChangedFromUI("2");
        trade.TradeToLeft();
        TradeBox(trade.content_clientItems, ItemType.Scrap).OnClicked();
        // The selected scrap stack, all 4, goes to the chest.
        trade.TradeToRight();
        trade.Clicked_Close();

        Assert.False(trade.isVisible);
        Assert.Equal(2, Inv.getItemCount(ItemType.FirstAidKit));
        Assert.Equal(0, Inv.getItemCount(ItemType.Scrap));
        // The chest keeps its slot order, with the received scrap last.
        Assert.Equal(new[] { "Ammo_9mm 30", "FirstAidKit 1", "Scrap 4" }, chest.getItems().ConvertAll(x => x.type + " " + x.count).ToArray());
    }

    [Fact]
    public void EmptyChestGivesNothingAndAGunMovesWholeWithItsAmmo()
    {
        StartPlay();
        UI_Trade trade = System_UIItems.singleton.ui_trade;
        BoxOfItems chest = new GameObject("Chest").AddComponent<BoxOfItems>();
        Engine.RunFrame();
        // The chest is opened by calling it directly, without the use key.
        chest.OnLocalPlayerInteraction();
        Assert.Empty(trade.content_traderItems.GetComponentsInChildren<UI_ItemBox>());
        trade.TradeToLeft();
        // With nothing selected, the trade moves nothing and says so.
        Assert.Equal("Select any slot!", System_UINotification.singleton.ui_notifications.txt_text.text);
        Assert.Empty(Inv.slots);
        trade.Clicked_Close();

        chest.setContents(new List<InventorySlot> { Slot((ItemType)40, 2), Slot(ItemType.WP_Makarov, 8) }); // the first an item this game has no entry for
        chest.OnLocalPlayerInteraction();
        Assert.Equal("2x", TradeBox(trade.content_traderItems, (ItemType)40).txt_num.text);
        TradeBox(trade.content_traderItems, ItemType.WP_Makarov).OnClicked();
        // Selecting the gun sets the amount to 1, because a gun moves as one item.
        Assert.Equal("1", trade.field_itemAmount.text);
        trade.TradeToLeft();
        Assert.Single(chest.getItems());
        // The gun arrives equipped in Weapon1 with its count of 8.
        Assert.Equal(8, Inv.findSlotWithSlotType(ItemType.WP_Makarov, SlotType.Weapon1).count);

        TradeBox(trade.content_clientItems, ItemType.WP_Makarov).OnClicked();
        trade.TradeToRight();
        Assert.Empty(Inv.slots);
        // Traded back, the gun comes after the unknown item and keeps its count.
        Assert.Equal(new[] { "40 2", "WP_Makarov 8" }, chest.getItems().ConvertAll(x => x.type + " " + x.count).ToArray());
    }

    [Fact]
    public void OfflineTimerSendsAPlaneWhoseCrateComesDownAsALootableBox()
    {
        StartPlay();
        // the map's drop area over a hill, the air-drop scene's manager with its plane and crate
        BoxCollider area = new GameObject("DropArea").AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.size = new Vector3(20f, 1f, 20f);
        // A 20 × 20 trigger area centred at (30, 60, 30), so drops land between x 20 and x 40.
        area.transform.position = new Vector3(30f, 60f, 30f);
        Make<AirDropSpawnAreaManager>("AirDropAreas", m => m.spawnAreas = new[] { area });
        GameObject hill = new GameObject("Hill");
        hill.AddComponent<BoxCollider>().size = new Vector3(40f, 60f, 40f);
        // The hill is 60 tall and centred at y 30, so its top is at y 60.
        hill.transform.position = new Vector3(30f, 30f, 30f);
        Make<AirDropManager>("AirDropManager", m => {
            m.prefabsForPlanes = new[] { Prefab<AirDropPlane>("Plane") };
            m.prefabsForBoxes = new[] { Prefab<AirDropBox>("Crate", c => { c.gameObject.AddComponent<BoxCollider>(); new GameObject("WhiteSmoke").transform.SetParent(c.transform); }) };
        });
        Make<MainPlay>("MainPlay");
        Time.timeScale = 5f; // the clock runs fast: 1/12 s a frame

        // 365 frames at 1/12 s come to about 30.4 s, just past the 30 s wait.
        Engine.RunFrames(365); // the first drop is due after 30 s
        Assert.NotNull(Find<AirDropPlane>());
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<UI_FastNotif>(), n => n.leftText.text == "AIRDROP IS ON DE WAE!");

        AirDropBox crate = null;
        // Runs for up to 400 frames, until the crate exists and has lost its Rigidbody by landing.
        for (int i = 0; i < 400 && (crate == null || crate.GetComponent<Rigidbody>() != null); i++)
        {
            Engine.RunFrame();
            if (crate == null && (crate = Find<AirDropBox>()) != null)
            {
                // One frame after the crate appears, its box must still be shut.
                Engine.RunFrame();
                Assert.False(crate.GetComponent<BoxOfItems>().GetState()); // not opened while it falls
            }
        }
        Assert.True(crate.GetComponent<Rigidbody>() == null);
        // The crate's default 1-unit collider rests on the hilltop at y 60, which puts its centre
        // at 60.5.
        Assert.Equal(60.5f, crate.transform.position.y, 2);
        Assert.InRange(crate.transform.position.x, 20f, 40f);
        Assert.True(crate.transform.Find("WhiteSmoke").gameObject.activeSelf);
        BoxOfItems box = crate.GetComponent<BoxOfItems>();
        Assert.True(box.GetState());
        Assert.Contains(box, System_Interaction.singleton.interactions);
        // Once landed, the box is open, listed as an interaction, and holds a Makarov, 9 mm ammo
        // and a first aid kit.
        Assert.Equal(new[] { ItemType.WP_Makarov, ItemType.Ammo_9mm, ItemType.FirstAidKit }, box.getItems().ConvertAll(x => x.type).ToArray());
    }

    static GameObject Buildable(BuildableType t)
    {
        // Two white materials with no shader, so the test can check that the placed piece kept
        // them, plus a 1 × 0.1 × 1 collider.
        Buildable b = Prefab<Buildable>(t.ToString(), x => { x.type = t; x.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material((Shader)null) { color = Color.white }, new Material((Shader)null) { color = Color.white } }; x.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 1f); });
        new GameObject("Part").transform.SetParent(b.transform);
        return b.gameObject;
    }

    [Fact]
    public void HammerInHandPlacesTheChosenBuildableWhereThePlayerAims()
    {
        StartPlay();
        Press(KeyCode.F9); // a save before the map's building system is there: nothing is written, nothing fails
        Assert.DoesNotContain(log, l => l.StartsWith("NullReferenceException"));
        BuildSystem build = Make<BuildSystem>("BuildSystem", b => {
            b.tempObject = null; // no ghost until the system makes one
            b.prefab_floor = Buildable(BuildableType.Floor); b.prefab_stairs = Buildable(BuildableType.Stairs);
            b.prefab_wall = Buildable(BuildableType.Wall); b.prefab_wall_window = Buildable(BuildableType.WallWithWindow);
            b.prefab_wall_balustrade = Buildable(BuildableType.WallBalustrade); b.prefab_catcher = Buildable(BuildableType.Floor_Catcher);
            b.prefab_door = Buildable(BuildableType.Door); b.prefab_pillar = Buildable(BuildableType.Pillar);
            b.prefab_pillar_horizontal = Buildable(BuildableType.PillarHorizontal); b.prefab_ladder = Buildable(BuildableType.Ladder); });
        PlayerCharacter.Singleton.pickupItem(Spawn(ItemType.Hammer, 1, Vector3.zero)); // the only weapon: taken in hand
        System_InputAction.UpdateCustomInput(CustomInputCode.Touch_fullScreen_Y, -1f); // a finger drags the view down
        // Fifty frames of the drag tilt the view down far enough to aim at the ground.
        Engine.RunFrames(50);
        System_InputAction.UpdateCustomInput(CustomInputCode.Touch_fullScreen_Y, 0f);
        Engine.RunFrame();
        Assert.True(build.tempObject.activeSelf);
        Assert.Equal(new Vector3(0f, 0f, 4f), build.tempObject.transform.position); // the free cell by the raft in view

        Press(KeyCode.Mouse0);
        // The map already holds 36 buildables, so the new floor is the 37th, at index 36.
        Assert.Equal(37, build.build.Count);
        Buildable placed = build.build[36];
        Assert.Equal(BuildableType.Floor, placed.type);
        // gridZ 2 sits at z 4, so the expected grid steps by 2 units.
        Assert.Equal(new[] { 0, 0, 2 }, new[] { placed.gridX, placed.gridY, placed.gridZ });
        Assert.Equal(new Vector3(0f, 0f, 4f), placed.transform.position);
        Assert.Equal(new[] { Color.white, Color.white }, Array.ConvertAll(placed.GetComponent<MeshRenderer>().sharedMaterials, m => m.color)); // the ghost's tint is its own

        // Y turns the ghost a quarter turn, to rotation index 1 and 90°.
        Press(KeyCode.Y);
        Assert.Equal(1, build.chosenRotIndex);
        Assert.Equal(90f, build.tempObject.transform.eulerAngles.y, 3);
        // U moves on to the next buildable type, the stairs after the floor.
        Press(KeyCode.U);
        Assert.Equal(BuildableType.Stairs, build.getCurrentBuildableType());

        string save = System.IO.Path.Combine(Application.persistentDataPath, "testsave.h");
        Press(KeyCode.F9); // nor without the save system
        Make<DataSystem>("DataSystem");
        // Adding DataSystem writes nothing by itself; only the next F9 makes the file.
        Assert.False(System.IO.File.Exists(save));
        Press(KeyCode.F9);
        Assert.True(System.IO.File.Exists(save));
    }

    [Fact]
    public void OfflineTimerWithoutTheAirDropSceneSendsNoPlane()
    {
        StartPlay();
        // MainPlay alone, without the air-drop managers or drop areas.
        Make<MainPlay>("MainPlay");
        Time.timeScale = 5f;
        Engine.RunFrames(365); // the first drop is due after 30 s
        Assert.Null(Find<AirDropPlane>());
        // The timer runs past 30 s with no plane and no null reference error in the log.
        Assert.DoesNotContain(log, l => l.StartsWith("NullReferenceException"));
    }
}
