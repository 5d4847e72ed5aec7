/*
 * Map and game-mode catalogue, plus loading of the current map scene. A fixed table pairs each
 * map's scene name with its display label, and static lists say which maps and team labels each
 * AIGameMode offers. Lookups go from mode to scene names and then to labels. The instance keeps at
 * most one map loaded, as the additive scene "Additive_" plus the map name, and ChangeMap swaps
 * maps by unloading before loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_Maps : ISystem {
    private class MapDef {
        public String sceneName;
        public String label;

        public MapDef( String sn, String lab ) {
            sceneName = sn;
            label = lab;
        }
    };
    /// <summary>
    /// Scene-name and label pairs, searched in order by the two lookup functions; every name in the
    /// per-mode map lists below appears here.
    /// </summary>
    private static MapDef[] maps = new MapDef[] {
        new MapDef("Arena", "Small Arena"),
        new MapDef("Arena2", "Big Arena"),
        new MapDef("Arena3", "Double Arena"),
        new MapDef("UgandaBeach", "Beach"),
        new MapDef("Dropout", "Dropout"),
        new MapDef("Maze", "Maze"),
        new MapDef("TankLand", "Tank Land"),
        new MapDef("TankLand2", "Sky Road"),
        new MapDef("Ugandan", "Battle Royale"),
    };

    static List<String> arenaMaps = new List<string>() {
        "Arena", "Arena2", "Arena3"
    };
    static List<String> defaultMaps = new List<string>() {
        "Ugandan"
    };
    static List<String> beachMaps = new List<string>() {
        "UgandaBeach"
    };
    static List<String> mazeMaps = new List<string>() {
        "Maze"
    };
    static List<String> dropoutMaps = new List<string>() {
        "Dropout"
    };
    static List<String> tankMaps = new List<string>() {
        "TankLand", "TankLand2"
    };

    /// <summary>
    /// The team label lists are returned directly, not copied, so callers share them and must not
    /// modify them.
    /// </summary>
    static List<String> zombieTeams = new List<string>(new string[] { "Survivor", "Zombie" } );
    static List<String> zombieTeamsSwapped = new List<string>( new string[] { "Zombies", "Survivors" } );
    static List<String> warTeams = new List<string>(new string[] { "Red", "Blue" } );
    static List<String> tankTeams = new List<string>(new string[] { "Red (You)", "Blue (Enemies)" } );
    static List<String> defendTeams = new List<string>( new string[] { "Attackers", "Defenders" } );
    static List<string> emptyStrings = new List<string>();
    static List<string> enemies = new List<string>( new string[] { "Enemies" } );

    public static System_Maps singleton;
    /// <summary>
    /// Empty means no map scene is loaded.
    /// </summary>
    private String loadedMap = string.Empty;

    public static SystemGroup __group = SystemGroup.Game; // magic-injected, do not modify!

    public override void Load() {
        base.Load();

        singleton = this;
    }

    public void ChangeMap(String mapName) {
        UnloadMap();
        LoadMap(mapName);
    }

    private void LoadMap(String mapName) {
        // Refuses to load a second map while one is loaded; ChangeMap unloads first, so this guard
        // passes.
        if (loadedMap != string.Empty) return;

        loadedMap = mapName;

        Core.LoadScene("Additive_" + mapName, LoadSceneMode.Additive);
    }

    private void UnloadMap() {
        if (loadedMap == string.Empty) return;

        Core.UnloadScene("Additive_"+loadedMap);
        loadedMap = string.Empty;
    }


    public static String getLabelNameForSceneName( String scene ) {
        for(int i=0; i < maps.Length; i++) {
            MapDef md = maps[i];
            // The comparison ignores case, so "arena2" gives "Big Arena"; an unknown scene returns
            // an empty string.
            if( String.Compare( md.sceneName, scene, true ) == 0 ) {
                return md.label;
            }
        }
        return string.Empty;
    }
    public static String getSceneNameForLabel( String label ) {
        for( int i = 0; i < maps.Length; i++ ) {
            MapDef md = maps[i];
            // Inverse lookup, also case-insensitive: "sky road" gives "TankLand2".
            if( String.Compare( md.label, label, true ) == 0 ) {
                return md.sceneName;
            }
        }
        return string.Empty;
    }
    public static String getGameModeLabel(AIGameMode gm) {
        if(gm == AIGameMode.AllVsPlayer) {
            return "Battle Royale 1 vs All";
        }
        if( gm == AIGameMode.Deathmatch ) {
            return "Battle Royale DM";
        }
        if(gm == AIGameMode.DefendBeach) {
            return "Attack vs Defend";
        }
        if(gm == AIGameMode.DropOutGame) {
            return "Dropout";
        }
        if(gm == AIGameMode.MazeGame) {
            return "Maze";
        }
        if(gm == AIGameMode.TankAttack) {
            return "Tank Battle";
        }
        if(gm == AIGameMode.TeamDeathMatch) {
            return "Battle Royale TDM";
        }
        if(gm == AIGameMode.Zombie1vsAll) {
            return "Zombie Battle Royale 1 vs All";
        }
        if(gm == AIGameMode.ZombieTDM) {
            return "Zombie Battle Royale TDM";
        }
        if(gm == AIGameMode.Arena) {
            return "Battle Arena";
        }
        // Modes not matched above get this fixed fallback label.
        return "TODO";
    }

    /// <summary>
    /// Teams the player can pick for a mode. The list is empty for Arena, TankAttack, DropOut,
    /// Maze, Deathmatch and AllVsPlayer, and holds attacker/defender or zombie labels for those
    /// modes. Any mode not listed, such as TeamDeathMatch, gets Red/Blue.
    /// </summary>
    public static List<String> getPlayerTeamsForGameMode( AIGameMode gm ) {
        if(gm == AIGameMode.DefendBeach) {
            return defendTeams;
        }
        if(gm == AIGameMode.Zombie1vsAll) {
            return zombieTeams;
        }
        if(gm == AIGameMode.ZombieTDM) {
            return zombieTeams;
        }
        if(gm == AIGameMode.Arena) {
            return emptyStrings;
        }
        if(gm == AIGameMode.TankAttack) {
            return emptyStrings;
        }
        if(gm == AIGameMode.DropOutGame) {
            return emptyStrings;
        }
        if(gm == AIGameMode.MazeGame) {
            return emptyStrings;
        }
        if(gm == AIGameMode.Deathmatch) {
            return emptyStrings;
        }
        if(gm == AIGameMode.AllVsPlayer) {
            return emptyStrings;
        }
        return warTeams;
    }

    /// <summary>
    /// A second set of team labels per mode that differs from the pick list. ZombieTDM gets the
    /// swapped plural labels, TankAttack gets the Red (You)/Blue (Enemies) pair, and Zombie1vsAll,
    /// Maze, Deathmatch and AllVsPlayer get a single Enemies entry.
    /// </summary>
    public static List<String> getCountTeamsForGameMode( AIGameMode gm ) {
        if(gm == AIGameMode.DefendBeach) {
            return defendTeams;
        }
        if(gm == AIGameMode.Zombie1vsAll) {
            return enemies;
        }
        if(gm == AIGameMode.ZombieTDM) {
            return zombieTeamsSwapped;
        }
        if(gm == AIGameMode.Arena) {
            return emptyStrings;
        }
        if(gm == AIGameMode.TankAttack) {
            return tankTeams;
        }
        if(gm == AIGameMode.DropOutGame) {
            return emptyStrings;
        }
        if(gm == AIGameMode.MazeGame) {
            return enemies;
        }
        if(gm == AIGameMode.Deathmatch) {
            return enemies;
        }
        if(gm == AIGameMode.AllVsPlayer) {
            return enemies;
        }
        return warTeams;
    }


    public static List<String> getMapLabelNamesForGameMode(AIGameMode gm) {
        List<String> mn = getMapSceneNamesForGameMode( gm );
        // Labels come out in the same order as the scene names; for example, TankAttack gives Tank
        // Land, then Sky Road.
        List<String> ln = getLabelNamesForSceneNames( mn );
        return ln;
    }

    private static List<string> getLabelNamesForSceneNames( List<string> scenes ) {
        List<String> labels = new List<string>();
        for(int i=0; i < scenes.Count; i++) {
            String labelN = getLabelNameForSceneName(scenes[i]);
            labels.Add(labelN);
        }
        return labels;
    }

    public static String getMapSceneNameForGameModeByIndex( AIGameMode gm, int index ) {
        List<String> scenes = getMapSceneNamesForGameMode( gm );
        // An index out of range on either side gives an empty string. For example, Arena index 1
        // is Arena2, while index 3 is empty.
        if(scenes.Count <= index) {
            return string.Empty;
        }
        if(index < 0) {
            return string.Empty;
        }
        return scenes[index];
    }

    public static List<String> getMapSceneNamesForGameMode( AIGameMode gm ) {
        if( gm == AIGameMode.Arena ) {
            return arenaMaps;
        }
        if( gm == AIGameMode.DefendBeach ) {
            return beachMaps;
        }
        if( gm == AIGameMode.DropOutGame ) {
            return dropoutMaps;
        }
        if( gm == AIGameMode.MazeGame ) {
            return mazeMaps;
        }
        if( gm == AIGameMode.TankAttack ) {
            return tankMaps;
        }
        // Modes without their own list, such as Deathmatch or the zombie modes, play on the single
        // Ugandan map.
        return defaultMaps;
    }


    public override void Unload() {
        base.Unload();
        // Unloads any loaded map scene before clearing singleton.
        UnloadMap();
        singleton = null;
    }
}
