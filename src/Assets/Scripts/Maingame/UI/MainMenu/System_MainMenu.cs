/*
 * Main-menu system. On Load it creates the listener list, registers itself as the singleton, adds
 * the Additive_MainMenu scene and frees the cursor; Unload removes the scene and clears both.
 * UI_MainMenu reports page changes through Trigger_OnMainMenuContentChanged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_MainMenu : ISystem {
    public static System_MainMenu singleton;
    public static SystemGroup __group = SystemGroup.Game;

    public UI_MainMenu ui_mainMenu;

    public EventHandlers<IListener_MainMenu> eventHandlers;
    /// <summary>
    /// Notifies each registered listener in order. eventHandlers is null outside Load..Unload, so
    /// this may only be called while the system is loaded.
    /// </summary>
    public void Trigger_OnMainMenuContentChanged(IContent newContent) {
        for (int i = 0; i < eventHandlers.Count; i++) {
            eventHandlers[i].OnMainMenuContentChanged(newContent);
        }
    }

    public override void Load() {
        base.Load();
        eventHandlers = new EventHandlers<IListener_MainMenu>();
        singleton = this;

        Core.LoadScene("Additive_MainMenu", LoadSceneMode.Additive);

        Debug.Log("System_MainMenu:Load=" + Time.frameCount);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public override void OnReady() {
        base.OnReady();
        System_Water.SetWaterLevel(-1.9f);
    }

    public override void Unload() {
        base.Unload();

        Core.UnloadScene("Additive_MainMenu");
        singleton = null;
        eventHandlers = null;
    }
}
