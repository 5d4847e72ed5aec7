/*
 * Boots the play scene and holds, in static fields, the single-player match settings. Awake starts
 * Core, loads the systems both scenes share and then the game systems in order, and changes to
 * requestedMapName last. SetupRandomPlay fills every setting at random, and the close methods hide
 * the game's windows.
 */
using System.Collections.Generic;
using UnityEngine;

public class Scene_Play : MonoBehaviour
{
    /// <summary>
    /// Defaults to the first Deathmatch map; static initializers run before the class is first
    /// used.
    /// </summary>
    public static string requestedMapName = System_Maps.getMapSceneNameForGameModeByIndex(AIGameMode.Deathmatch, 0);
    public static AIGameMode prefs_singleplayer_gamemode_id = AIGameMode.Deathmatch;
    public static int prefs_singleplayer_gamemode_team_id = 0;
    public static int prefs_singleplayer_opponents_team_a = 0;
    public static int prefs_singleplayer_opponents_team_b = 0;
    public static int prefs_singleplayer_gamemode_allow_bazookas = 0;
    public static int prefs_singleplayer_difficulity = (int)Difficulty.Medium;
    public static bool prefs_singleplayer_bRandomGame = false;

    void Awake()
    {
        Core.SetScriptExecutionOrder(this, Core.ScriptExecutionOrder_MainScenes);
        Core.Start(gameObject);

        Scene_MainMenu.LoadSystemsOfBothScenes();
        Core.LoadSystem(typeof(System_Items));
        Core.LoadSystem(typeof(System_Crafting));
        Core.LoadSystem(typeof(System_Maps));
        Core.LoadSystem(typeof(System_UIItems));
        Core.LoadSystem(typeof(System_Inventory));
        Core.LoadSystem(typeof(System_InputController));
        Core.LoadSystem(typeof(AppleGameControllerKit));
        Core.LoadSystem(typeof(System_HUD));
        Core.LoadSystem(typeof(System_Interaction));
        Core.LoadSystem(typeof(System_PauseMenu));
        Core.LoadSystem(typeof(System_GameSummary));
        Core.LoadSystem(typeof(System_GameZone));
        Core.LoadSystem(typeof(System_AirDrop));
        Core.LoadSystem(typeof(System_Building));
        Core.LoadSystem(typeof(System_DbgTxt));
        Core.LoadSystem(typeof(System_VirtualDebugConsole));
        Core.LoadSystem(typeof(System_AI));
        Core.LoadSystem(typeof(System_MainPlay));

        // Last, so every system loaded above exists before the map changes.
        System_Maps.singleton.ChangeMap(requestedMapName);
    }

    // A random match, as the menu's "random game" asks: mode, map, team, opponents (up to the
    // menu's 12 a side), bazookas and difficulty.
    public static void SetupRandomPlay()
    {
        // Integer Random.Range excludes its max, so any mode from 0 to 9, never MaxGameModes
        // itself.
        prefs_singleplayer_gamemode_id = (AIGameMode)Random.Range(0, (int)AIGameMode.MaxGameModes);
        List<string> maps = System_Maps.getMapSceneNamesForGameMode(prefs_singleplayer_gamemode_id);
        requestedMapName = maps[Random.Range(0, maps.Count)];
        int teams = System_Maps.getPlayerTeamsForGameMode(prefs_singleplayer_gamemode_id).Count;
        prefs_singleplayer_gamemode_team_id = teams > 0 ? Random.Range(0, teams) : 0;
        int countedTeams = System_Maps.getCountTeamsForGameMode(prefs_singleplayer_gamemode_id).Count;
        // Random.Range(1, 13) gives 1..12 opponents; a side gets 0 when the mode counts fewer
        // teams, so one counted team fills only team a.
        prefs_singleplayer_opponents_team_a = countedTeams > 0 ? Random.Range(1, 13) : 0;
        prefs_singleplayer_opponents_team_b = countedTeams > 1 ? Random.Range(1, 13) : 0;
        // Gives 0, 1 or 2.
        prefs_singleplayer_gamemode_allow_bazookas = Random.Range(0, 3);
        // The +1 makes Hard reachable, since the max is excluded.
        prefs_singleplayer_difficulity = Random.Range((int)Difficulty.Easy, (int)Difficulty.Hard + 1);
        prefs_singleplayer_bRandomGame = true;
    }

    // Hides the windows that block the game's input (System_InputController.isAnyGUIBlockingInput).
    public static void CloseAllWindowsForPause()
    {
        System_UIItems.singleton.HideInventory();
        System_UIItems.singleton.HideCrafting();
        System_UIItems.singleton.HideTrading();
        System_UIItems.singleton.ui_extras.Hide();
        System_Settings.singleton.HideSettingsWindow();
        // The gold system and the free-gun dialog are null-checked here, unlike the windows above.
        if (System_Gold.singleton != null)
            System_Gold.singleton.ui_goldWindow.Hide();
        if (Dialog_DialogFreeGun.Singleton != null)
            Dialog_DialogFreeGun.Singleton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does the same as CloseAllWindowsForPause and also hides the pause menu.
    /// </summary>
    public static void CloseAllImportantGUIs()
    {
        CloseAllWindowsForPause();
        System_PauseMenu.singleton.ui_pauseMenu.Hide();
    }
}
