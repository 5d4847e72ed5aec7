/*
 * Shows a context menu for one item box at the mouse cursor. Show toggles the menu, so calling it
 * while the menu is open closes it. AddItem creates entry objects from a prefab, but only while
 * the menu is showing, so callers must call Show first. Hide destroys every entry it created.
 * Update closes the menu on a left click unless the topmost UI hit is an entry, the menu itself or
 * an item box. IsShowing and SelectedCSItem are shared with callers and are reset together on
 * Hide.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UI_ItemBoxDropdownMenu : MonoBehaviour
{
    public Object Prefab_CSItemMenu;

    public bool IsShowing = false;

    public UI_ItemBox SelectedCSItem;

    /// <summary>
    /// Entries created by AddItem. This menu owns them, and Hide destroys all of them and empties
    /// the list.
    /// </summary>
    private List<CSItemMenu> CachedItems = new List<CSItemMenu>();

    public void Show(UI_ItemBox item)
    {
        // A second Show while open closes the menu and does not reopen it for the new item.
        if (IsShowing)
        {
            Hide();
            return;
        }
        SelectedCSItem = item;
        // Input.mousePosition is in screen pixels, which a screen-space canvas uses directly as
        // world position.
        GetComponent<RectTransform>().transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        gameObject.SetActive(true);
        IsShowing = true;
    }

    public void Hide()
    {
        if (!IsShowing)
            return;
        SelectedCSItem = null;
        gameObject.SetActive(false);
        foreach (CSItemMenu menuItem in CachedItems)
        {
            Destroy(menuItem.gameObject);
        }
        CachedItems.Clear();
        IsShowing = false;
    }

    public void AddItem(string title, UI_ItemBox itemBox, string actionName)
    {
        // Items added while hidden are dropped, so no entries pile up under an inactive menu.
        if (!IsShowing)
        {
            return;
        }
        CSItemMenu csItemMenu = (Instantiate(Prefab_CSItemMenu) as GameObject).GetComponent<CSItemMenu>();
        csItemMenu.transform.SetParent(this.transform);
        // Reparenting can leave an inherited scale, so the scale is reset to 1.
        csItemMenu.gameObject.transform.localScale = new Vector3(1, 1, 1);
        csItemMenu.gameObject.SetActive(true);
        csItemMenu.AttachedCSItem = itemBox;
        csItemMenu.Title.text = title.ToUpper();
        csItemMenu.actionName = actionName;
        CachedItems.Add(csItemMenu);
    }

    private void Update()
    {
        if (gameObject.active && Input.GetKeyDown(KeyCode.Mouse0))
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            {
                List<RaycastResult> hits = new List<RaycastResult>();
                EventSystem.current.RaycastAll(eventData, hits);
                // Only the first hit, which is the topmost, is examined because of the break. With
                // no hits, or a topmost hit outside the menu, its entries and the item boxes, the
                // menu closes. GetComponentInParent also catches clicks on an entry's child text.
                foreach (var hit in hits)
                {
                    if (hit.gameObject.GetComponentInParent<CSItemMenu>() != null ||
                        hit.gameObject.GetComponent<UI_ItemBoxDropdownMenu>() != null ||
                        hit.gameObject.GetComponent<UI_ItemBox>() != null)
                    {
                        return;
                    }
                    break;
                }
                Hide();
            }
        }
    }
}
