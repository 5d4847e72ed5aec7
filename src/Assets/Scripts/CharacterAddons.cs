/*
 * Shows at most one addon per category by switching entry objects on or off; that active state is
 * the current choice getCurrentAddon reads back, and entry 0's object is never touched.
 */
using UnityEngine;

// The addons a character wears, one per category; the player's choice is kept as "addon_<cat>" and "addon_color_<cat>".
public class CharacterAddons : MonoBehaviour
{
    public CharacterAddonCategory[] cats;

    public void setupPlayerAddons()
    {
        for (int i = 0; i < cats.Length; i++)
        {
            setAddon(i, System_SimplyData.GetInt("addon_" + i), System_Main.ClothColorIdToColor(System_SimplyData.GetInt("addon_color_" + i)));
        }
    }

    /// <summary>
    /// Every entry from 1 up is switched, so id 0 or an out-of-range id hides them all; only the
    /// shown entry, and only if it supports colours, gets col on its child renderers.
    /// </summary>
    public void setAddon(int cat, int id, Color col)
    {
        Addon[] list = cats[cat].list;
        for (int j = 1; j < list.Length; j++)
        {
            list[j].obj.SetActive(j == id);
            if (j == id && list[j].supportColors)
            {
                foreach (Renderer r in list[j].obj.GetComponentsInChildren<Renderer>())
                {
                    r.material.color = col;
                }
            }
        }
    }

    public bool isAddonSupportingColors(int cat, int id)
    {
        return cats[cat].list[id].supportColors;
    }

    /// <summary>
    /// Returns the lowest active entry from 1 up, or 0 when none is shown.
    /// </summary>
    public int getCurrentAddon(int cat)
    {
        Addon[] list = cats[cat].list;
        for (int j = 1; j < list.Length; j++)
        {
            if (list[j].obj.activeSelf)
            {
                return j;
            }
        }
        return 0;
    }

    // a helmet takes the place of the hat (category 0); setupPlayerAddons puts the hat back
    public void clearHelmetAddon()
    {
        setAddon(0, 0, Color.white);
    }

    public void destroyAllAddonsObject()
    {
        foreach (CharacterAddonCategory cat in cats)
        {
            for (int j = 1; j < cat.list.Length; j++)
            {
                Destroy(cat.list[j].obj);
            }
        }
    }
}
