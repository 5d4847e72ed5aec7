/*
 * Loads the additive pause-menu scene and publishes itself as singleton, so the UI_PauseMenu in
 * that scene can register. The show, hide and toggle calls pass straight to that UI, so they only
 * work after the scene's Awake has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_PauseMenu : ISystem
{
    public static System_PauseMenu singleton;
    public static SystemGroup __group = SystemGroup.Game;
    public UI_PauseMenu ui_pauseMenu;

    public override void Load()
    {
        base.Load();
        singleton = this;

        Core.LoadScene("Additive_PauseMenu", LoadSceneMode.Additive);
    }

    public void ShowPauseMenu()
    {
        ui_pauseMenu.Show();
    }

    public void HidePauseMenu()
    {
        ui_pauseMenu.Hide();
    }

    public void TogglePuaseMenu()
    {
        ui_pauseMenu.Toggle();
    }

    public override void Unload()
    {
        base.Unload();
        // The singleton is cleared last, after the scene unload has been requested.
        Core.UnloadScene("Additive_PauseMenu");
        singleton = null;
    }
}
