/*
 * A Game-group system that loads the Additive_UIItems scene additively and passes show and hide
 * calls to its inventory, crafting, trade and extras UIs. None of the ui_ fields is assigned in
 * this class. Unload unloads the scene and clears singleton.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_UIItems : ISystem
{
    public static System_UIItems singleton;
    public static SystemGroup __group = SystemGroup.Game;

    public UI_Inventory ui_inventory;
    public UI_Crafting ui_crafting;
    public UI_Trade ui_trade;
    public UI_Extras ui_extras;

    public override void Load()
    {
        base.Load();
        // Set before the scene load starts, so the system is reachable while that scene loads.
        singleton = this;

        Core.LoadScene("Additive_UIItems", LoadSceneMode.Additive);
    }

    public void ShowInventory()
    {
        ui_inventory.Show();
    }

    public void HideInventory()
    {
        ui_inventory.Hide();
    }

    public void ShowCrafting()
    {
        ui_crafting.Show();
    }

    public void HideCrafting()
    {
        ui_crafting.Hide();
    }

    public void ShowTrading(IUITrader trader)
    {
        ui_trade.Show(trader);
    }

    public void HideTrading()
    {
        ui_trade.Hide();
    }

    public void ShowExtras()
    {
        ui_extras.Show();
    }

    public override void Unload()
    {
        base.Unload();
        Core.UnloadScene("Additive_UIItems");
        singleton = null;
    }
}
