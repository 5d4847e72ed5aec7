/*
 * Holds the fixed data for one item type (display name, description, class and stacking limits)
 * that the inventory reads when it places items.
 */
using UnityEngine;

public class ItemInfo
{
    public string Name;
    public string Desc;
    public ItemClass Class;
    public bool isNonStackable;
    public int maxStack;

    public ItemInfo(string name, string desc, ItemClass itemClass, bool _isNonStackable, int _maxStack)
    {
        Name = name;
        Desc = desc;
        Class = itemClass;
        isNonStackable = _isNonStackable;
        maxStack = _maxStack;
    }
}
