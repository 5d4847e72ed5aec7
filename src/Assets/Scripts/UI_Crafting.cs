/*
 * Shows a crafting window with one box per craftable definition, tinted green or red by whether
 * the inventory holds every required ingredient, and a detail panel that lists the ingredients of
 * the chosen item. Awake builds the craftable boxes once and hides the detail panel. Show
 * refreshes tints and counts, then subscribes to inventory events so later inventory changes
 * refresh them again until Hide unsubscribes. Selecting a box rebuilds the ingredient boxes and
 * remembers its item type, which the craft button then hands to the crafting system.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_Crafting : MonoBehaviour, IListener_Inventory
{
    public bool isVisible;
    public GameObject window;
    public Object prefab_ItemBox;
    public Transform content_craftables;
    public GameObject craftableSubwindow;
    public Text craftableSubwindowName;
    public Text craftableSubwindowDesc;
    public Transform content_ingredients;

    /// <summary>
    /// Item type chosen last in ShowInfoCraftableItem; CraftSelectedCraftableItem crafts this type.
    /// </summary>
    ItemType selectedCraftable;
    /// <summary>
    /// Built once in Awake and kept for the life of the window; only their tints change afterwards.
    /// </summary>
    List<UI_ItemBox> craftableBoxes = new List<UI_ItemBox>();
    /// <summary>
    /// Rebuilt on every selection; ClearRequiredItemsToCraft destroys the previous set first.
    /// </summary>
    List<UI_ItemBox> ingredientBoxes = new List<UI_ItemBox>();

    public void Close()
    {
        System_UIItems.singleton.HideCrafting();
    }

    public void OnInventorySlotDropped(InventorySlot slot, int amount)
    {

    }

    public void OnInventorySlotDeleted(InventorySlot slot)
    {

    }

    public void OnInventorySlotEquipped(InventorySlot slot)
    {

    }

    public void OnInventorySlotUse(InventorySlot slot)
    {

    }

    public void OnInventoryModified()
    {
        // Refreshes only while this component's GameObject is active.
        if (gameObject.active == true)
            UpdateAll();
    }

    void UpdateAll()
    {
        UpdateRequiredCraftItems();
        UpdateCraftableItems();
    }

    /// <summary>
    /// Recomputes every craftable box's tint. reqTypes and reqCnts are parallel arrays, so entry i
    /// needs reqCnts[i] of reqTypes[i]. The first shortfall marks the box red: needing 3 of a type
    /// while holding 2 fails. A definition with no requirements stays green.
    /// </summary>
    public void UpdateCraftableItems()
    {
        foreach (UI_ItemBox box in craftableBoxes)
        {
            bool canCraft = true;
            CraftableDef def = System_Crafting.singleton.FindDefForItem(box.itemType);
            for (int i = 0; i < def.reqTypes.Length; i++)
            {
                int cnt = def.reqCnts[i];
                ItemType type = def.reqTypes[i];
                int howMany = System_Inventory.singleton.getItemCount(type);
                if (howMany < cnt)
                {
                    canCraft = false;
                    break;
                }
            }

            if (canCraft == true)
                box.img_bg.color = UI_ItemBox.colorCellBgGreen;
            else
                box.img_bg.color = UI_ItemBox.colorCellBgRed;
        }
    }

    void UpdateRequiredCraftItems()
    {
        foreach (UI_ItemBox box in ingredientBoxes)
            box.UpdateCount();
    }

    void Awake()
    {
        // Registers this window with System_UIItems, which reaches it through ui_crafting.
        System_UIItems.singleton.ui_crafting = this;
        AddAllCraftableItems();
        CloseCraftSubwindow();
    }

    public void Show()
    {
        // A second Show while visible returns without subscribing again, so the handler is added
        // only once.
        if (isVisible == true)
            return;

        // Tints and counts are refreshed before subscribing and showing, so the window opens with
        // current colours.
        UpdateAll();
        System_Inventory.eventHandlers.AddHandler(this);
        window.SetActive(true);
        isVisible = true;
    }

    public void Hide()
    {
        System_Inventory.eventHandlers.RemoveHandler(this);
        window.SetActive(false);
        isVisible = false;
    }

    void CloseCraftSubwindow()
    {
        craftableSubwindow.SetActive(false);
    }

    void AddAllCraftableItems()
    {
        for (int i = 0; i < System_Crafting.singleton.defs.Count; i++)
        {
            // prefab_ItemBox is typed as Object, so the copy is cast to GameObject to reach its
            // UI_ItemBox.
            UI_ItemBox box = ((GameObject)Instantiate(prefab_ItemBox)).GetComponent<UI_ItemBox>();
            box.gameObject.SetActive(true);

            Destroy(box.GetComponent<EventTrigger>());

            CraftableDef aCraftable = System_Crafting.singleton.defs[i];
            box.transform.SetParent(content_craftables.transform);
            box.transform.localScale = Vector3.one;
            box.itemType = aCraftable.createdType;
            box.type = UI_ItemBoxType.Craftables;
            box.UpdateData();

            craftableBoxes.Add(box);
        }
    }

    public void CraftSelectedCraftableItem()
    {
        System_Crafting.singleton.CraftItem(selectedCraftable);
    }

    void ClearRequiredItemsToCraft()
    {
        foreach (UI_ItemBox box in ingredientBoxes)
        {
            // Detaching first takes the box out of the layout at once, because Destroy only takes
            // effect at the end of the frame.
            box.transform.SetParent(null);
            Destroy(box.gameObject);
        }

        ingredientBoxes.Clear();
    }

    public void ShowInfoCraftableItem(UI_ItemBox item)
    {
        // Clears the previous selection's ingredients so the lists do not pile up across
        // selections.
        ClearRequiredItemsToCraft();

        craftableSubwindow.SetActive(true);
        craftableSubwindowName.text = item.txt_name.text;
        selectedCraftable = item.itemType;

        CraftableDef def = System_Crafting.singleton.FindDefForItem(item.itemType);
        for (int i = 0; i < def.reqTypes.Length; i++)
        {
            UI_ItemBox box = ((GameObject)Instantiate(prefab_ItemBox)).GetComponent<UI_ItemBox>();
            box.gameObject.SetActive(true);

            Destroy(box.GetComponent<EventTrigger>());
            // Ingredient boxes are display-only: their EventTrigger is removed, their Button is
            // disabled, and they are drawn at three-quarter scale.
            box.GetComponent<Button>().enabled = false;

            box.transform.SetParent(content_ingredients.transform);
            box.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

            box.itemType = def.reqTypes[i];
            box.type = UI_ItemBoxType.CraftingIngredients;
            box.requiredCountToCraft = def.reqCnts[i];
            box.UpdateData();

            // UpdateRequiredCraftItems refreshes these boxes through UpdateCount whenever the
            // inventory changes while the window is shown.
            ingredientBoxes.Add(box);
        }
    }
}
