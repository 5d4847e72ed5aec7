/*
 * Game-group system for the main play session. Load loads the additive play scene; OnReady
 * prepares AI, makes sure a local character exists and sets the water level; Unload reverses Load.
 * The static spawn helpers create the local character when it is missing, then place it, re-enable
 * it and dress it according to the AI game mode and saved appearance settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_MainPlay :
    ISystem {
    public static System_MainPlay singleton;

    public static SystemGroup __group = SystemGroup.Game; // magic-injected, do not modify!

    public System_MainPlay() { }

    public override void Load() {
        base.Load();
        singleton = this;
        Core.LoadScene("Additive_MainPlay", LoadSceneMode.Additive);
    }

    public override void OnReady() {
        if( System_AI.aiMgr != null ) {
            System_AI.aiMgr.setupAIGame();
        }
        doCharacterSpawnIfNeeded();

        // Later checks override earlier ones: the default is 24.2, DropOut uses -10, Maze uses 40,
        // and the TankLand2 map uses -56.1 whatever the mode.
        System_Water.SetWaterLevel( 24.2f );
        if( AIManager.aiGameMode == AIGameMode.DropOutGame ) {
            System_Water.SetWaterLevel( -10f );
        }
        if( AIManager.aiGameMode == AIGameMode.MazeGame ) {
            System_Water.SetWaterLevel( 40f );
        }
        if( Scene_Play.requestedMapName == "TankLand2" ) {
            System_Water.SetWaterLevel( -56.1f );
        }
    }


    /// <summary>
    /// Spawns only when a CharactersManager exists and there is no local player yet. After spawning
    /// at the origin, it calls respawnPlayer to move and set up the character.
    /// </summary>
    public static void doCharacterSpawnIfNeeded() {
        if( CharactersManager.instance == null ) {
            return;
        }
        if( PlayerCharacter.Singleton != null ) {
            return;
        }

        CharacterType testType = CharacterType.Knubles;
        CharactersManager.instance.spawnCharacter( testType, Vector3.zero, true, false );

        respawnPlayer();
    }

    public static void respawnPlayer() {
        // Makes sure a character exists. The call from doCharacterSpawnIfNeeded re-enters here,
        // and the nested call returns early once PlayerCharacter.Singleton is set.
        doCharacterSpawnIfNeeded();

        GameObject go = PlayerCharacter.Singleton.gameObject;
        go.name = "LocalPlayer";

        Vector3 rp;

        if( AIManager.aiGameMode == AIGameMode.Arena ) {
            rp = SpawnPoint.GetRandomSpawnPointForTeam( AITeam.None );
        } else if( AIManager.aiGameMode == AIGameMode.TankAttack ) {
            if( SmartPlayerRespawnPoint.currentlyActive != null ) {
                rp = SmartPlayerRespawnPoint.currentlyActive.transform.position;
            } else {
                // A last death position within 1 unit of the origin is treated as unset, so a
                // random Reds spawn point is used instead of the nearest one.
                if( Vector3.Distance( PlayerCharacter.lastDeathPosition, Vector3.zero ) > 1f ) {
                    rp = SpawnPoint.GetNearestSpawnPointForTeam( PlayerCharacter.lastDeathPosition, AITeam.Reds );
                } else {
                    rp = SpawnPoint.GetRandomSpawnPointForTeam( AITeam.Reds );
                }
            }
        } else if( AIManager.aiGameMode == AIGameMode.DefendBeach ) {
            Debug.Log( "DEFENDBEACH: player team is " + AIManager.playerTeam );
            rp = SpawnPoint.GetRandomSpawnPointForTeam( AIManager.playerTeam );
        } else {
            rp = RespawnZone.getRandomSpawnPoint_FarFromOthers();
        }

        PlayerCharacter.Singleton.transform.position = rp;

        Character ch = go.GetComponent<Character>();
        ch.enabled = true;
        ch.handleRespawn();

        // Appearance comes from stored integer settings, and System_Main maps the colour IDs to
        // colours.
        CharacterClothes cc = go.GetComponent<CharacterClothes>();
        if( cc != null ) {
            cc.setLegs( System_SimplyData.GetInt( "cloth_legs" ) );
            cc.setShirt( System_SimplyData.GetInt( "cloth_shirt" ) );
            cc.setShoes( System_SimplyData.GetInt( "cloth_shoes" ) );

            cc.SetSkinColor( System_Main.SkinColorIdToColor( System_SimplyData.GetInt( "skin_color_id" ) ) );
            cc.setLegsColor( System_Main.ClothColorIdToColor( System_SimplyData.GetInt( "cloth_legs_colorId" ) ) );
            cc.setShirtColor( System_Main.ClothColorIdToColor( System_SimplyData.GetInt( "cloth_shirt_colorId" ) ) );
            cc.setShoesColor( System_Main.ClothColorIdToColor( System_SimplyData.GetInt( "cloth_shoes_colorId" ) ) );
        }

        CharacterAddons ad = go.GetComponent<CharacterAddons>();
        if( ad != null ) {
            ad.setupPlayerAddons();
        }
    }


    public override void Unload() {
        base.Unload();
        singleton = null;
        Core.UnloadScene( "Additive_MainPlay" );
    }
}
