/*
 * A dropdown entry: clicking passes its item box and action name to the inventory, then hides the
 * dropdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CSItemMenu : MonoBehaviour
{
    public UI_ItemBox AttachedCSItem;
    public Text Title;
    public string actionName;

    public void Clicked()
    {
        UI_Inventory inventory = System_UIItems.singleton.ui_inventory;
        inventory.OnDropdownMenuAction(AttachedCSItem, actionName);
        inventory.dropdownMenu.Hide();
    }
}
