/*
 * The pause window in the additive scene. Awake registers it on System_PauseMenu.singleton and
 * sets button visibility from the game mode and the release flag. DoAction dispatches button
 * clicks by string name to resume, options, rate, purchase, return to the main menu, or reload the
 * Play scene. Opening the window through Show or Toggle also asks Scene_Play to close its other
 * windows.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_PauseMenu : MonoBehaviour
{
    public GameObject window;
    public Transform[] onlyDevButtons;
    public Transform restartButton;
    public GameObject btn_removeAds;
    public GameObject btn_rate;

    public bool isVisible
    {
        get
        {
            return window.active;
        }
    }

    void Awake()
    {
        // Requires System_PauseMenu.Load to have run first, or singleton is null here.
        System_PauseMenu.singleton.ui_pauseMenu = this;

        // The restart button is shown only in single player.
        if (System_Main.IsSinglePlayer())
        {
            restartButton.gameObject.SetActive(true);
        }
        else
        {
            restartButton.gameObject.SetActive(false);
        }

        if (btn_rate != null)
        {
            if (UI_MainMenu.bIsReleased)
            {
                btn_rate.SetActive(true);
            }
            else
            {
                btn_rate.SetActive(false);
            }
        }

        // The remove-ads button is always hidden here, although DoAction still handles
        // "remove_ads".
        btn_removeAds.gameObject.SetActive(false);
    }

    public void Show()
    {
        window.SetActive(true);

        Scene_Play.CloseAllWindowsForPause();
    }

    public void Hide()
    {
        window.SetActive(false);
    }

    public void Toggle()
    {
        // Toggle flips the window first and checks afterwards, so other windows are closed only
        // when the result is visible.
        window.SetActive(!window.active);

        if (isVisible)
        {
            Scene_Play.CloseAllWindowsForPause();
        }
    }

    public void DoAction(string name)
    {
        // "resume" has no return, but no later name matches it, so only Hide runs.
        if (name == "resume")
        {
            Hide();
        }
        if (name == "remove_ads")
        {
            if (iaps.singleton != null)
            {
                iaps.singleton.BuyProductID("com.example.game.unlock_full_version");
            }
            return;
        }
        if (name == "menu")
        {
            // Leaving for the menu first tells NetGame, clears the main menu's starting message
            // and shows the load screen, and only then starts the scene load.
            NetGame.onGoToMenu();
            Scene_MainMenu.startingMessage = string.Empty;
            System_LoadScreen.singleton.ShowLoadScreen();
            SceneManager.LoadScene("MainMenu");
            return;
        }
        if (name == "options")
        {
            System_Settings.singleton.ShowSettingsWindow();
            return;
        }
        if (name == "rate")
        {
            System_Main.OpenRate();
            return;
        }
        // Identical to "menu" except that it reloads the Play scene.
        if (name == "restart_play")
        {
            NetGame.onGoToMenu();
            Scene_MainMenu.startingMessage = string.Empty;
            System_LoadScreen.singleton.ShowLoadScreen();
            SceneManager.LoadScene("Play");
            return;
        }
    }
}
