/*
 * Drives one slot cell used by the inventory, equipment, crafting and trade screens, where the
 * type field selects what each method does. UpdateData refreshes the name, count, icon and bottom
 * strip in that order. GetItemInfo, called by the name and count steps, caches itemInfo, which
 * UpdateBottom then reads. Dragging applies only to Inventory and Equipment boxes: OnBeginDrag
 * spawns a faded clone that follows the cursor, and the inventory UI's shared isDragging flag
 * blocks clicks and second drags. OnEndDrag raycasts under the cursor to move, equip or swap
 * slots. CleanupDraggingAfterDragging restores the box and also runs when it is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_ItemBox : MonoBehaviour
{
    public Image img_picture;
    public RawImage img_bg;
    public RawImage img_bottom;
    public Text txt_num;
    public Text txt_name;
    [HideInInspector]
    private UI_ItemBox draggingItem;
    public UI_ItemBoxType type;
    public ItemType itemType;
    /// <summary>
    /// Read only by CraftingIngredients boxes, as the "need" half of the "have/need" text.
    /// </summary>
    public int requiredCountToCraft;
    public int customItemCount;
    public InventorySlot inventorySlot;
    public SlotType slotType;
    public ItemInfo itemInfo;
    public UnityEngine.Color originalColor = UnityEngine.Color.white;

    /// <summary>
    /// Palette for the bottom strip that UpdateBottom picks by slot type or item class.
    /// </summary>
    private static Color blue = new Color(0.0f, 0.4039216f, 0.8745098f);
    private static Color brown = new Color(0.4941177f, 0.3215686f, 0.06666667f);
    private static Color violet = new Color(0.6941177f, 0.3098039f, 0.7372549f);
    private static Color darkGrey = new Color(0.3843137f, 0.3843137f, 0.3843137f);
    private static Color green = new Color(0.2666667f, 0.5882353f, 0.3215686f);
    private static Color orange = new Color(0.9254902f, 0.3607843f, 0f);
    private static Color black = new Color(0.1411765f, 0.1411765f, 0.1411765f);
    /// <summary>
    /// Background colors for crafting ingredients: green when enough are held, red when short.
    /// </summary>
    public static Color colorCellBgGreen = new Color(0.1764706f, 0.8745098f, 0f);
    public static Color colorCellBgRed = new Color(0.9333334f, 0.09803922f, 0f);


    public void UpdateCount()
    {
        if (type == UI_ItemBoxType.Equipment ||
            type == UI_ItemBoxType.Inventory ||
            type == UI_ItemBoxType.TradingClient ||
            type == UI_ItemBoxType.TradingTrader)
        { 
            // An empty equipment slot shows no count.
            if (type == UI_ItemBoxType.Equipment && inventorySlot == null)
            {
                txt_num.text = string.Empty;
                return;
            }
            if (type == UI_ItemBoxType.Inventory)
            {
                if (inventorySlot == null || itemType == ItemType.None)
                {
                    txt_num.text = string.Empty;
                    return;
                }
            }
            // A gun shows its count over its clip size, so 12 rounds with a 30-round clip reads
            // "12/30". Non-stackable items show nothing, and anything else shows the count with an
            // x, for example "5x".
            var info = GetItemInfo();
            if (info != null && info.Class == ItemClass.Gun)
            {
                txt_num.text = inventorySlot.count + "/" + WeaponManager.Singleton.getMaxClipSizeForItemType(itemType);
                return;
            }
            if (info != null && info.isNonStackable)
            {
                txt_num.text = string.Empty;
                return;
            }
            txt_num.text = "" + inventorySlot.count + "x";
            return;
        }
        if (type == UI_ItemBoxType.CraftingIngredients)
        {
            int currentCountInInventory = System_Inventory.singleton.getItemCount(itemType);
            // With 3 held and 5 required, this reads "3/5" on a red background. At 5 or more the
            // background is green.
            txt_num.text = "" + currentCountInInventory + "/" + requiredCountToCraft;
            if (currentCountInInventory < requiredCountToCraft)
            {
                this.img_bg.color = colorCellBgRed;
            }
            else
            {
                this.img_bg.color = colorCellBgGreen;
            }
            return;
        }

        if (type == UI_ItemBoxType.Craftables)
        {
            // Craftables show no count. Box types not handled here leave txt_num unchanged.
            txt_num.text = string.Empty;
            return;
        }
    }


    /// <summary>
    /// Looks up the info again on every call, so the cached itemInfo follows the current itemType.
    /// The result may be null.
    /// </summary>
    private ItemInfo GetItemInfo()
    {
        this.itemInfo = System_Items.singleton.GetItemInfo( this.itemType );
        return this.itemInfo;
    }

    private void UpdateNameBasedOnInfo()
    {
        var info = GetItemInfo();
        if(info != null)
        {
            txt_name.text = info.Name;
        }
        else
        {
            // Without item info, the enum name is shown after Helpers.FixSpacesInStr.
            txt_name.text = Helpers.FixSpacesInStr( this.itemType.ToString() );
        }
    }

    private void Awake()
    {
        // An empty equipment slot gets its placeholder label, dimmed icon and slot color at once.
        // Filled boxes wait for the code that fills them to call UpdateData.
        if(type == UI_ItemBoxType.Equipment && inventorySlot == null)
        {
            UpdateData();
        }

    }


    public void UpdateName()
    {
        // An empty equipment slot shows its slot type, with weapon slots spelled "Weapon 1" to
        // "Weapon 3". Every label is uppercased.
        if (type == UI_ItemBoxType.Equipment)
        {
            if(inventorySlot == null)
            {
                txt_name.text = slotType.ToString();
                if(slotType == SlotType.Weapon1)
                {
                    txt_name.text = "Weapon 1";
                }
                if (slotType == SlotType.Weapon2)
                {
                    txt_name.text = "Weapon 2";
                }
                if (slotType == SlotType.Weapon3)
                {
                    txt_name.text = "Weapon 3";
                }
                txt_name.text = txt_name.text.ToUpper();
            }
            else
            {
                UpdateNameBasedOnInfo();
                txt_name.text = txt_name.text.ToUpper();
            }
            return;
        }

        UpdateNameBasedOnInfo();
        txt_name.text = txt_name.text.ToUpper();

        // "EMPTY" is set after the uppercasing step, so it replaces whatever name the lookup
        // produced for an empty inventory slot.
        if (type == UI_ItemBoxType.Inventory && itemType == ItemType.None)
        {
            txt_name.text = "EMPTY";
        }
    }

    public void UpdateIcon()
    {
        // Visibility and alpha are reset first, so dimming left over from an earlier empty state
        // does not persist.
        img_picture.gameObject.SetActive(true);
        GetComponent<CanvasGroup>().alpha = 1;
        if (type == UI_ItemBoxType.Equipment && inventorySlot == null)
        {
            img_picture.sprite = null;
            // An empty equipment slot fades the whole cell to 0.6 alpha through its CanvasGroup.
            GetComponent<CanvasGroup>().alpha = 0.6f;
            img_picture.gameObject.SetActive(false);
            return;
        }
        if (itemType == ItemType.None)
        {
            img_picture.sprite = null;
            img_picture.gameObject.SetActive(false);
            return;
        }

        // Every filled item uses the one shared default sprite, so UI_ItemIcons must have woken
        // first.
        img_picture.sprite = UI_ItemIcons.singleton.defaultIco;
    }

    public void UpdateColor()
    {
        img_bg.color = originalColor;
    }

    public void UpdateData()
    {
        UpdateName();
        UpdateCount();
        UpdateIcon();
        UpdateBottom();
    }

    public void UpdateBottom()
    {
        // Starts gray, then applies the slot-type color for an empty equipment slot. If itemInfo
        // is set, the item-class color overrides it, and the last matching if wins. A class that
        // matches none of the checks stays brown. itemInfo is refreshed only by GetItemInfo, so
        // this step belongs after UpdateName and UpdateCount, as in UpdateData.
        img_bottom.color = UnityEngine.Color.gray;
        if(type == UI_ItemBoxType.Equipment && inventorySlot == null)
        {
            img_bottom.color = brown;
            if(slotType == SlotType.Weapon1 || slotType == SlotType.Weapon2 || slotType == SlotType.Weapon3)
            {
                img_bottom.color = UnityEngine.Color.red;
            }
            if (slotType == SlotType.Consumable)
            {
                img_bottom.color = blue;
            }
            if (slotType == SlotType.Throwable)
            {
                img_bottom.color = UnityEngine.Color.red;
            }
            if (slotType == SlotType.Chest)
            {
                img_bottom.color = violet;
            }
            if (slotType == SlotType.Head)
            {
                img_bottom.color = green;
            }
        }
        if(this.itemInfo != null)
        {
            img_bottom.color = brown;
            if(itemInfo.Class == ItemClass.Gun)
            {
                img_bottom.color = UnityEngine.Color.red;
            }
            if (itemInfo.Class == ItemClass.Ammo)
            {
                img_bottom.color = black;
            }
            if (itemInfo.Class == ItemClass.Consumable)
            {
                img_bottom.color = blue;
            }
            if (itemInfo.Class == ItemClass.Throwable)
            {
                img_bottom.color = UnityEngine.Color.red;
            }
            if (itemInfo.Class == ItemClass.Vest)
            {
                img_bottom.color = violet;
            }
            if (itemInfo.Class == ItemClass.Helmet)
            {
                img_bottom.color = green;
            }
        }
    }

    private void DefaultColor()
    {
        this.img_bg.color = UnityEngine.Color.white;
    }

    public void OnClicked()
    {
        if( type == UI_ItemBoxType.Equipment ||
            type == UI_ItemBoxType.Inventory )
        {
            // While any drag is in progress, clicks on inventory and equipment boxes are ignored
            // so the drop is not read as a click.
            if( System_UIItems.singleton.ui_inventory.isDragging )
            {
                return;
            }
        }

        if(type == UI_ItemBoxType.Equipment)
        {
            System_UIItems.singleton.ui_inventory.ShowDropdownMenu(this);
            return;
        }
        if (type == UI_ItemBoxType.Inventory)
        {
            System_UIItems.singleton.ui_inventory.ShowDropdownMenu(this);
            return;
        }

        // Other box types route their click to the crafting info panel or to trade selection.
        if (type == UI_ItemBoxType.Craftables)
        {
            System_UIItems.singleton.ui_crafting.ShowInfoCraftableItem(this);
            return;
        }
        if(type == UI_ItemBoxType.TradingClient ||
            type == UI_ItemBoxType.TradingTrader)
        {
            System_UIItems.singleton.ui_trade.SelectItem(this);
            return;
        }
    }

    public void OnPointerUp()
    {
        
    }

    public void OnPointerDown()
    {
        
    }

    public void OnBeginDrag()
    {
        if(type == UI_ItemBoxType.Inventory ||
            type == UI_ItemBoxType.Equipment)
        {
            // No second drag can start, and empty equipment slots and None items cannot be
            // dragged.
            if (System_UIItems.singleton.ui_inventory.isDragging)
            {
                return;
            }
            if(type == UI_ItemBoxType.Equipment && inventorySlot == null)
            {
                return;
            }
            if (itemType == ItemType.None)
            {
                return;
            }
            // The clone copies this whole object. It is parented to the inventory UI, so it moves
            // with the cursor independently of the grid.
            draggingItem = Instantiate(this.gameObject).GetComponent<UI_ItemBox>();
            draggingItem.transform.SetParent(System_UIItems.singleton.ui_inventory.transform);

            draggingItem.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;
            draggingItem.transform.localScale = Vector3.one;
            // The clone stops blocking raycasts, so the OnEndDrag raycast finds the box underneath
            // rather than the clone.
            draggingItem.GetComponent<CanvasGroup>().blocksRaycasts = false;
            draggingItem.GetComponent<CanvasGroup>().alpha = 0.5f;

            if (type == UI_ItemBoxType.Equipment)
            {
                // An equipment clone is given its item and slot explicitly and refreshed, so it
                // displays the carried item.
                draggingItem.itemType = this.itemType;
                draggingItem.inventorySlot = inventorySlot;
                draggingItem.UpdateData();
            }

            System_UIItems.singleton.ui_inventory.OnStartedDraggingItemBox(this);
            var color = this.img_bg.color;
            // The source cell stays at 0.75 alpha until CleanupDraggingAfterDragging sets it back
            // to 1.
            color.a = 0.75f;
            this.img_bg.color = color;
            System_UIItems.singleton.ui_inventory.isDragging = true;
            // Runs after isDragging is set, because OnDrag returns early without it. This places
            // the clone under the cursor at once.
            OnDrag();
            System_UIItems.singleton.ui_inventory.dropdownMenu.Hide();
        }
    }

    public void OnDrag()
    {
        if (type == UI_ItemBoxType.Inventory ||
            type == UI_ItemBoxType.Equipment)
        {
            if( itemType == ItemType.None )
            {
                return;
            }
            if (!System_UIItems.singleton.ui_inventory.isDragging || draggingItem == null)
            {
                return;
            }
            // The clone's count is refreshed on each drag event, and it follows the cursor in
            // screen pixels.
            draggingItem.UpdateCount();
            Vector3 mousePosition = Input.mousePosition;
            draggingItem.transform.position = mousePosition;
        }
    }

    public void OnEndDrag()
    {
        if (type == UI_ItemBoxType.Inventory ||
            type == UI_ItemBoxType.Equipment)
        {
            if (!System_UIItems.singleton.ui_inventory.isDragging || draggingItem == null)
            {
                return;
            }
            
            {
                PointerEventData eventData = new PointerEventData(EventSystem.current);
                eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                List<RaycastResult> hits = new List<RaycastResult>();
                EventSystem.current.RaycastAll(eventData, hits);

                if (type == UI_ItemBoxType.Inventory ||
                    type == UI_ItemBoxType.Equipment)
                {
                    // Cleanup runs before the hits are handled, so the clone and the shared flag
                    // are cleared even when nothing valid is under the cursor.
                    CleanupDraggingAfterDragging();
                    // Each raycast hit is handled in turn. Hits without a UI_ItemBox fall through
                    // except for the object named "OneDrop".
                    foreach (var hit in hits)
                    {
                        UI_ItemBox itemBox = hit.gameObject.GetComponent<UI_ItemBox>();

                        if (type == UI_ItemBoxType.Inventory ||
                            type == UI_ItemBoxType.Equipment)
                        {
                            // Dropping an equipment item on "OneDrop" moves it to the backpack and
                            // opens its page. At backpack index 25 with 20 per page,
                            // CeilToInt(1.25) is 2, so zero-based page 1 is shown. The slot is
                            // captured before the move, and the method returns after the first
                            // such hit whether or not the move succeeded.
                            if(type == UI_ItemBoxType.Equipment && hit.gameObject.name == "OneDrop")
                            {
                                var slot = this.inventorySlot;
                                if (System_Inventory.singleton.trySetInventorySlotType(
                                    this.inventorySlot,
                                    SlotType.Backpack))
                                {
                                    float slotIndex = System_Inventory.singleton.getSlotInSlotTypeId(slot, SlotType.Backpack);
                                    float itemsPerPage = UI_Inventory.itemsPerPage;
                                    int page = Mathf.CeilToInt(slotIndex / itemsPerPage);

                                    System_UIItems.singleton.ui_inventory.SetInventoryPage(page - 1);
                                }
                                return;
                            }

                            // A drop on an empty equipment slot tries to move this slot into that
                            // slot type. A drop on any box that holds a slot tries a swap and
                            // reports the result.
                            if (itemBox != null && itemBox.inventorySlot == null && itemBox.type == UI_ItemBoxType.Equipment )
                            {
                                System_Inventory.singleton.trySetInventorySlotType( this.inventorySlot, itemBox.slotType);
                            }
                            else if (itemBox != null && itemBox.inventorySlot != null)
                            {
                                if (System_Inventory.singleton.trySwapInventorySlots(this.inventorySlot, itemBox.inventorySlot))
                                {
                                    System_UINotification.SafeShow("Slots swapped!");
                                }
                                else
                                {
                                    System_UINotification.SafeShow("Failed to swap slots!");
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public void CleanupDraggingAfterDragging()
    {
        if (type == UI_ItemBoxType.Inventory ||
            type == UI_ItemBoxType.Equipment)
        {
            // Can also run when nothing is being dragged, in which case it only restores full
            // alpha and clears the shared flag.
            var color = this.img_bg.color;
            color.a = 1;
            this.img_bg.color = color;
            if(System_UIItems.singleton != null)
            {
                if (System_UIItems.singleton.ui_inventory.isDragging)
                {
                    System_UIItems.singleton.ui_inventory.isDragging = false;
                }
            }

            if(draggingItem == null)
            {
                return;
            }
            System_UIItems.singleton.ui_inventory.OnEndedDraggingItemBox();
            // Unparenting removes the clone from the inventory hierarchy immediately, while
            // Destroy completes later in the frame.
            draggingItem.transform.SetParent(null);
            Destroy(draggingItem.gameObject);
            draggingItem = null;
        }
    }

    public void OnPointerOver()
    {
        if( type == UI_ItemBoxType.Equipment ||
            type == UI_ItemBoxType.Inventory )
        {
            // During a drag, a filled inventory or equipment box under the pointer dims to 0.5
            // alpha. OnPointerOverLeft sets it back to 1, and None boxes are left alone.
            if (System_UIItems.singleton.ui_inventory.isDragging)
            {
                if (itemType == ItemType.None)
                {
                    return;
                }
                var color = this.img_bg.color;
                color.a = 0.5f;
                this.img_bg.color = color;
            }
        }
    }

    public void OnPointerOverLeft()
    {
        if (type == UI_ItemBoxType.Equipment ||
            type == UI_ItemBoxType.Inventory)
        {
            if (System_UIItems.singleton.ui_inventory.isDragging)
            {
                if (itemType == ItemType.None)
                {
                    return;
                }
                var color = this.img_bg.color;
                color.a = 1f;
                this.img_bg.color = color;
            }
        }
    }

    void OnEnable()
    {
        // Equipment boxes reset their background to white each time they are enabled.
        if (type == UI_ItemBoxType.Equipment)
        {
            DefaultColor();
        }
    }

    void OnDisable()
    {
        // Disabling a box mid-drag ends the drag and removes its clone.
        if (type == UI_ItemBoxType.Inventory ||
            type == UI_ItemBoxType.Equipment)
        {
            CleanupDraggingAfterDragging();
        }
    }
}
