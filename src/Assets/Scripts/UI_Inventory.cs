/*
 * Drives the inventory window: a paged grid of backpack slots, fixed equipment boxes, a dropdown
 * of item actions, drag highlighting, and a posed 3D preview of the player dressed from saved
 * clothing values. Show builds the preview once, subscribes to inventory events and draws the
 * current page. Every inventory change while active redraws the page through SetInventoryPage,
 * which rebuilds all backpack boxes and rebinds the equipment boxes from System_Inventory's slot
 * list. Dropdown entries carry action strings that OnDropdownMenuAction maps to System_Inventory
 * calls, and Hide destroys the page boxes and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Inventory : MonoBehaviour, IListener_Inventory
{
    /// <summary>
    /// Backpack boxes per page; the page count is the backpack capacity divided by this, rounded
    /// up.
    /// </summary>
    public static int itemsPerPage = 12;
    public bool isVisible;
    public GameObject window;
    public Object prefab_ItemBox;

    public Button button_backPage;
    public Button button_nextPage;
    public Transform content;
    public Text txt_pageNum;

    public GameObject selectedItemWindow;
    public Text selectedItemWindowDesc;
    public Text selectedItemWindowName;

    /// <summary>
    /// Boxes set up in the editor, one per equipment slot type; they are reused and rebound on
    /// every page redraw and never destroyed here.
    /// </summary>
    public List<UI_ItemBox> equipmentItems;

    /// <summary>
    /// Zero-based current page, stored only after SetInventoryPage has clamped it.
    /// </summary>
    private int page;
    /// <summary>
    /// Boxes of the current page, both filled and empty; destroyed and recreated on every redraw
    /// and on Hide.
    /// </summary>
    List<UI_ItemBox> inventoryItems = new List<UI_ItemBox>();

    public GameObject RTWorld;
    public GameObject oneDrop;
    public UI_ItemBoxDropdownMenu dropdownMenu;

    public bool isDragging;

    public void UpdateAll()
    {
    }

    void OnEnable()
    {
        dropdownMenu.Hide();
    }

    public void ShowDropdownMenu(UI_ItemBox item)
    {
        // Empty boxes and items without an ItemInfo get no menu.
        if (item.itemType == ItemType.None)
            return;

        ItemInfo info = System_Items.singleton.GetItemInfo(item.itemType);
        if (info == null)
            return;

        dropdownMenu.Show(item);

        if (System_Inventory.singleton.isItemUsable(info.Class))
        {
            dropdownMenu.AddItem("Use", item, "use");
        }

        // Equipment boxes hold non-backpack slots, so a backpack item offers Equip and an equipped
        // one offers Unequip; the "enequip" string is what OnDropdownMenuAction matches.
        if (System_Inventory.singleton.isItemEquipable(info.Class))
        {
            if (item.inventorySlot.slotType == SlotType.Backpack)
                dropdownMenu.AddItem("Equip", item, "equip");
            else
                dropdownMenu.AddItem("Unequip", item, "enequip");
        }

        dropdownMenu.AddItem("Drop", item, "drop_all");

        // Guns only offer dropping or destroying the whole slot, not a single unit.
        if (info.Class != ItemClass.Gun)
            dropdownMenu.AddItem("Drop One", item, "drop_one");

        dropdownMenu.AddItem("Destroy", item, "destroy");

        if (info.Class != ItemClass.Gun)
            dropdownMenu.AddItem("Destroy One", item, "destroy_single");
    }

    public void OnDropdownMenuAction(UI_ItemBox itemBox, string actionName)
    {
        // Placeholder boxes have no slot, so no action applies to them.
        if (itemBox.inventorySlot == null)
            return;

        if (actionName == "drop_one")
        {
            System_Inventory.singleton.dropOneInventorySlot(itemBox.inventorySlot);
        }
        else if (actionName == "drop_all")
        {
            System_Inventory.singleton.dropAllInventorySlot(itemBox.inventorySlot);
        }
        else if (actionName == "destroy")
        {
            System_Inventory.singleton.deleteIventorySlot(itemBox.inventorySlot);
        }
        else if (actionName == "destroy_single")
        {
            System_Inventory.singleton.decrementInventorySlotCount(itemBox.inventorySlot);
        }
        else if (actionName == "use")
        {
            System_Inventory.singleton.useInventorySlot(itemBox.inventorySlot);
        }
        else if (actionName == "equip")
        {
            System_Inventory.singleton.equipInventorySlot(itemBox.inventorySlot, false);
        }
        else if (actionName == "enequip")
        {
            System_Inventory.singleton.unequipInventorySlot(itemBox.inventorySlot);
        }
    }

    public void OnSelectedItemInInv(UI_ItemBox item)
    {
        selectedItemWindow.SetActive(true);
        // Falls back to an empty description when the box has no ItemInfo.
        selectedItemWindowDesc.text = item.itemInfo != null ? item.itemInfo.Desc : string.Empty;
        selectedItemWindowName.text = item.txt_name.text;
    }

    public void ClickedCloseInventory()
    {
        System_UIItems.singleton.HideInventory();
    }

    public Transform characterPoint;
    public Character equipmentChr;

    /// <summary>
    /// Applies the layer to the given transform and recursively to every descendant, so the whole
    /// model, not only its root, sits on the render-target layer.
    /// </summary>
    void SetLayer(int newLayer, Transform trans)
    {
        trans.gameObject.layer = newLayer;
        foreach (Transform child in trans)
        {
            child.gameObject.layer = newLayer;
            if (child.childCount > 0)
                SetLayer(newLayer, child.transform);
        }
    }

    public void Show()
    {
        if (isVisible == true)
            return;

        // The preview model is built only on the first Show; later calls find it under
        // characterPoint and reuse it.
        if (characterPoint.childCount == 0)
        {
            CharacterType chrType = CharacterType.Knubles;
            equipmentChr = CharactersManager.instance.spawnCharacter(chrType, characterPoint.position, false, false).GetComponent<Character>();
            equipmentChr.gameObject.layer = LayerMask.NameToLayer("RenderTarget_Inventory");
            SetLayer(LayerMask.NameToLayer("RenderTarget_Inventory"), equipmentChr.gameObject.transform);

            // Both components are destroyed, but Unity carries out Destroy at the end of the
            // frame, so the setup calls below still reach equipmentChr in this frame.
            Destroy(equipmentChr.gameObject.GetComponent<Character>());
            Destroy(equipmentChr.gameObject.GetComponent<CharacterController>());

            equipmentChr.enableAnimationOverride();
            equipmentChr.setAnimation(CharacterState.UnarmedIdle);
            equipmentChr.setTorsoAnimation(CharacterTorsoState.Unarmed);
            equipmentChr.setBAllowHeadLook(false);

            equipmentChr.transform.SetParent(characterPoint);
            equipmentChr.transform.localScale = new Vector3(0.32f, 0.32f, 0.32f);  

            // Copies the player's current full-body skin when the player has that component.
            CharacterFullBodySkins skins = PlayerCharacter.Singleton.ch.GetComponent<CharacterFullBodySkins>();
            if(skins != null)
            {
                equipmentChr.SetSkin(skins.GetSkinId());
            }

            equipmentChr.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
            equipmentChr.transform.localPosition = new Vector3(0, 0, 0);

            CharacterAddons addons = equipmentChr.GetComponent<CharacterAddons>();
            if (addons != null)
            {
                addons.setupPlayerAddons();
            }

            // Clothing pieces and their colours come from saved integer values, and colour ids go
            // through System_Main's lookups.
            CharacterClothes clothes = equipmentChr.GetComponent<CharacterClothes>();
            if (clothes != null)
            {
                clothes.setLegs(System_SimplyData.GetInt("cloth_legs"));
                clothes.setShirt(System_SimplyData.GetInt("cloth_shirt"));
                clothes.setShoes(System_SimplyData.GetInt("cloth_shoes"));
                clothes.setLegsColor(System_Main.ClothColorIdToColor(System_SimplyData.GetInt("cloth_legs_colorId")));
                clothes.setShirtColor(System_Main.ClothColorIdToColor(System_SimplyData.GetInt("cloth_shirt_colorId")));
                clothes.setShoesColor(System_Main.ClothColorIdToColor(System_SimplyData.GetInt("cloth_shoes_colorId")));

                // Zombie-team players get skin texture 1 with red eyes; all others get texture 0
                // with white eyes.
                if (PlayerCharacter.Singleton.ch.team == AITeam.Zombies)
                {
                    clothes.SetSkinTexture(1);
                    clothes.SetEyesColor(Color.red);
                }
                else
                {
                    clothes.SetSkinTexture(0);
                    clothes.SetEyesColor(Color.white);
                }
                clothes.SetSkinColor(System_Main.SkinColorIdToColor(System_SimplyData.GetInt("skin_color_id")));
            }
        }

        System_Inventory.eventHandlers.AddHandler(this);
        RTWorld.SetActive(true);
        selectedItemWindow.SetActive(false);
        window.SetActive(true);
        // isVisible must be set before SetInventoryPage, which returns early while it is false.
        isVisible = true;

        SetInventoryPage(page);
    }

    public void Hide()
    {
        RTWorld.SetActive(false);
        // Page boxes are destroyed here and rebuilt by the next Show.
        RemoveAllInventoryItems();
        System_Inventory.eventHandlers.RemoveHandler(this);
        window.SetActive(false);
        isVisible = false;
    }

    public void NextInventoryPage()
    {
        // A request past the last page is clamped back to the last page.
        SetInventoryPage(page + 1);
    }

    public void BackInventoryPage()
    {
        // Going back from page 0 asks for -1, which SetInventoryPage ignores.
        SetInventoryPage(page - 1);
    }

    void RemoveAllInventoryItems()
    {
        foreach (UI_ItemBox item in inventoryItems)
        {
            item.gameObject.transform.SetParent(null);
            Destroy(item.gameObject);
        }

        inventoryItems.Clear();
    }

    public void RefreshInventoryPage()
    {
        SetInventoryPage(page);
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

    public void OnInventoryModified()
    {
        // Redraws only while this component's GameObject is active.
        if (gameObject.active == true)
            RefreshInventoryPage();
    }

    public void SetInventoryPage(int requestedPage)
    {
        // Drag highlights and an open dropdown are cleared even when the call then returns early.
        ClearAfterDragging();
        dropdownMenu.Hide();

        if (isVisible == false || window.active == false)
            return;

        // Negative pages are ignored and the current page stays.
        if (requestedPage < 0)
            return;

        int maxSlots = System_Inventory.singleton.getMaxSlotsForSlotType(SlotType.Backpack);
        // Example: 30 backpack slots give ceil(30/12) = 3 pages, so a request for page 5 steps
        // down to 2. With 0 slots the loop steps down to -1, and the next check resets it to 0.
        int maxPages = Mathf.CeilToInt((float)maxSlots / (float)itemsPerPage);
        while(requestedPage + 1 > maxPages)
        {
            requestedPage--;
        }

        if (maxPages == 0)
            requestedPage = 0;

        // Back is disabled on the first page; Next is disabled on the last page or when there are
        // no pages.
        if (requestedPage == 0)
            button_backPage.interactable = false;
        else
            button_backPage.interactable = true;
        if (requestedPage + 1 == maxPages || maxPages == 0)
            button_nextPage.interactable = false;
        else
            button_nextPage.interactable = true;

        // Backpack position of the first box on this page, counted among backpack slots only; for
        // example, 24 on page 2.
        int slotPos = requestedPage * itemsPerPage;

        RemoveAllInventoryItems();

        // Every equipment box is emptied first, so one whose slot is no longer in the list shows
        // as empty.
        foreach (UI_ItemBox equipmentItem in equipmentItems)
        {
            equipmentItem.inventorySlot = null;
            equipmentItem.itemType = ItemType.None;
            equipmentItem.itemInfo = null;
            equipmentItem.CleanupDraggingAfterDragging();
            equipmentItem.UpdateData();
        }

        for (int i = 0; i < System_Inventory.singleton.slots.Count; i++)
        {
            InventorySlot slot = System_Inventory.singleton.slots[i];
            // Each non-backpack slot binds to the first equipment box with the same slotType; null
            // entries are skipped.
            if (slot != null && slot.slotType != SlotType.Backpack)
            {
                foreach (UI_ItemBox box in equipmentItems)
                {
                    if (box.slotType == slot.slotType)
                    {
                        box.inventorySlot = slot;
                        box.itemType = slot.type;
                        box.UpdateData();
                        break;
                    }
                }
            }
        }

        int slotsFound = 0;

        int slotIdx = -1;
        // Walks past the first slotPos backpack entries of the list, counting only Backpack slots.
        // Afterwards slotIdx is the index of the last skipped one, or -1 on page 0, and the scan
        // below continues from the next index.
        for (int skipped = 0; skipped < slotPos && slotIdx + 1 < System_Inventory.singleton.slots.Count; slotIdx++)
        {
            if (System_Inventory.singleton.slots[slotIdx + 1].slotType == SlotType.Backpack)
                skipped++; // the backpack slots of the pages before
        }
        int slotNum = slotPos;
        InventorySlot nextSlot;
        for (int i = 0; i < itemsPerPage; i++)
        {
            // Scans forward to the next non-null backpack slot; it stops with no box once the list
            // ends or slotNum reaches the capacity.
            while (true)
            {
                nextSlot = null;
                slotIdx++;
                if (slotIdx >= System_Inventory.singleton.slots.Count || slotNum >= maxSlots)
                    break;

                nextSlot = System_Inventory.singleton.slots[slotIdx];
                if (nextSlot != null && nextSlot.slotType == SlotType.Backpack)
                {
                    UI_ItemBox box = ((GameObject)Instantiate(prefab_ItemBox)).GetComponent<UI_ItemBox>();
                    box.gameObject.SetActive(true);

                    box.transform.SetParent(content.transform);
                    box.transform.localScale = Vector3.one * 0.97f;
                    box.inventorySlot = nextSlot;
                    box.itemType = nextSlot.type;
                    box.slotType = SlotType.Backpack;
                    box.type = UI_ItemBoxType.Inventory;
                    box.originalColor = Color.white;
                    box.UpdateColor();
                    box.UpdateData();

                    inventoryItems.Add(box);

                    slotsFound++;
                    slotNum++;
                    break;
                }
            }
        }

        // The rest of the page is filled with faded, button-less empty boxes up to the capacity.
        // Example: capacity 30 on page 2 with 4 filled boxes leaves slotNum at 28, so only 2 empty
        // boxes are added, not 8.
        for (int i = 0; i < itemsPerPage - slotsFound; i++)
        {
            if (slotNum >= maxSlots)
                break;

            UI_ItemBox box = ((GameObject)Instantiate(prefab_ItemBox)).GetComponent<UI_ItemBox>();
            box.gameObject.SetActive(true);

            box.transform.SetParent(content.transform);
            box.transform.localScale = Vector3.one * 0.97f;
            box.inventorySlot = null;
            box.itemType = ItemType.None;
            Destroy(box.GetComponent<Button>());
            box.slotType = SlotType.Backpack;
            box.type = UI_ItemBoxType.Inventory;
            box.originalColor = Color.white;
            box.originalColor.a = 0.35f;
            box.UpdateColor();
            box.UpdateData();

            inventoryItems.Add(box);

            slotNum++;
        }

        // Shows, for example, "3/3" on the last of three pages; with no pages the label reads
        // "1/1".
        int pageNum = maxPages;
        if (maxPages == 0)
            pageNum = 1;

        page = requestedPage;
        txt_pageNum.text = (page + 1) + "/" + pageNum;

        UpdateAll();
    }

    void Awake()
    {
        System_UIItems.singleton.ui_inventory = this;
        // Both page buttons stay disabled until the first SetInventoryPage sets them.
        button_backPage.interactable = false;
        button_nextPage.interactable = false;
    }

    /// <summary>
    /// Colours possible drop targets green or red. An empty equipment box is tested by whether the
    /// dragged slot can change to that box's slot type, and a filled one by whether the two slots
    /// can swap.
    /// </summary>
    public void OnStartedDraggingItemBox(UI_ItemBox draggableItem)
    {
        foreach (UI_ItemBox equipmentItem in equipmentItems)
        {
            if (equipmentItem == draggableItem)
                continue;

            if (equipmentItem.inventorySlot == null)
            {
                if (System_Inventory.singleton.canInventorySlotChangeSlotTypeTo(draggableItem.inventorySlot, equipmentItem.slotType, false) == true)
                {
                    equipmentItem.img_bg.color = UI_ItemBox.colorCellBgGreen;
                }
                else
                {
                    equipmentItem.img_bg.color = UI_ItemBox.colorCellBgRed;
                }
            }
            else
            {
                if (System_Inventory.singleton.canSwapInventorySlots(draggableItem.inventorySlot, equipmentItem.inventorySlot, false) == true)
                {
                    equipmentItem.img_bg.color = UI_ItemBox.colorCellBgGreen;
                }
                else
                {
                    equipmentItem.img_bg.color = UI_ItemBox.colorCellBgRed;
                }
            }
        }

        // Backpack boxes are only tested when the drag starts outside the equipment boxes, and
        // empty backpack boxes are left uncoloured. Dragging an equipment item shows oneDrop
        // instead.
        if(draggableItem.type != UI_ItemBoxType.Equipment)
        {
            foreach (UI_ItemBox inventoryItem in inventoryItems)
            {
                if (inventoryItem == draggableItem)
                    continue;

                if (inventoryItem.itemType != ItemType.None)
                {
                    if (System_Inventory.singleton.canSwapInventorySlots(draggableItem.inventorySlot, inventoryItem.inventorySlot, false) == true)
                    {
                        inventoryItem.img_bg.color = UI_ItemBox.colorCellBgGreen;
                    }
                    else
                    {
                        inventoryItem.img_bg.color = UI_ItemBox.colorCellBgRed;
                    }
                }
            }
        }
        else
        {
            oneDrop.SetActive(true);
        }
    }

    /// <summary>
    /// Restores the normal colours through UpdateColor and hides oneDrop; empty backpack boxes are
    /// skipped, since drag highlighting never recolours them.
    /// </summary>
    public void ClearAfterDragging()
    {
        oneDrop.SetActive(false);

        foreach (UI_ItemBox equipmentItem in equipmentItems)
        {
            equipmentItem.UpdateColor();
        }

        foreach (UI_ItemBox inventoryItem in inventoryItems)
        {
            if (inventoryItem.itemType != ItemType.None)
            {
                inventoryItem.UpdateColor();
            }
        }
    }

    public void OnEndedDraggingItemBox()
    {
        ClearAfterDragging();
    }
}
