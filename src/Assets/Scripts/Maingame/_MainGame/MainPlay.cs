/*
 * Runs per-frame offline match logic. While NetGame is offline it shrinks the game zone and,
 * outside DefendBeach and DropOutGame, schedules airdrops at growing intervals. Start queues the
 * mode's intro message after 0.1 s and a notification registration after 15 s. Both the zone and
 * airdrop timers scale with System_Main.gameSpeed and stop while it is below 0.01.
 */
using System;
using UnityEngine;

public class MainPlay : MonoBehaviour {
    /// <summary>
    /// The zone radius shrinks linearly from 300 to 30 over zone_shrinkTotalTime, measured in the
    /// half-speed time that zone_shrinkCurTime accumulates.
    /// </summary>
    float zone_startRadius = 300;
    float zone_endRadius = 30;
    float zone_shrinkCurTime = 0;
    float zone_shrinkTotalTime = 120;

    /// <summary>
    /// The first airdrop comes after 30 seconds of scaled time; doneAirDrops lengthens each later
    /// gap.
    /// </summary>
    float timeUntilNextAirDrop = 30;
    int doneAirDrops = 0;

    private void updateAirdropTimer() {
        if (NetGame.state != NetGameState.Offline) {
            return;
        }

        if (System_Main.gameSpeed < 0.01f) {
            return;
        }

        timeUntilNextAirDrop = timeUntilNextAirDrop - Time.deltaTime * System_Main.gameSpeed;
        if (timeUntilNextAirDrop < 0) {
            doneAirDrops++;
            // The next gap is a random 20..60 seconds times the drop count, so the gap before the
            // third drop is 40..120 seconds.
            timeUntilNextAirDrop = UnityEngine.Random.RandomRange(20f, 60f) * doneAirDrops;

            // The default position is random in 400..600 on X and Z; the integer overload returns
            // whole numbers and excludes 600.
            Vector3 pos = new Vector3(UnityEngine.Random.RandomRange(400, 600), 0, UnityEngine.Random.RandomRange(400, 600));
            if (System_AirDrop.airDropMgr != null) {
                // Placement depends on the mode: the maze uses a random spawn point, Arena a
                // random target, and TankAttack a random point in the spawn area indexed by the
                // number of captured flags. Any early return below still consumes the drop,
                // because the timer and count have already advanced.
                if (AIManager.aiGameMode == AIGameMode.MazeGame) {
                    pos = SpawnPoint.GetRandomSpawnPointForTeam(AITeam.None);
                }
                else if (AIManager.aiGameMode == AIGameMode.Arena) {
                    AI_RandomTarget rt = AI_RandomTarget.getRandomRandomTarget();
                    if (rt == null) {
                        return;
                    }
                    pos = rt.transform.position;
                }
                else if (AIManager.aiGameMode == AIGameMode.TankAttack) {
                    if (AirDropSpawnAreaManager.singleton == null) {
                        return;
                    }
                    int captured = FlagOneTimeCapture.getTriggeredCount();
                    // Once captures reach the number of areas, for example 3 captures with 3
                    // areas, the default random position is kept.
                    if (captured < AirDropSpawnAreaManager.singleton.spawnAreas.Length) {
                        BoxCollider b = AirDropSpawnAreaManager.singleton.spawnAreas[captured];
                        float newX = UnityEngine.Random.Range(b.bounds.min.x, b.bounds.max.x);
                        float newZ = UnityEngine.Random.Range(b.bounds.min.z, b.bounds.max.z);
                        pos = new Vector3(newX, 0, newZ);
                    }
                }
            }
            // On this map the first spawn area overrides any earlier position, whatever the mode.
            if (Scene_Play.requestedMapName == "Ugandan") {
                int captured = 0;
                if (AirDropSpawnAreaManager.singleton != null && captured < AirDropSpawnAreaManager.singleton.spawnAreas.Length) {
                    BoxCollider b = AirDropSpawnAreaManager.singleton.spawnAreas[captured];
                    float newX = UnityEngine.Random.Range(b.bounds.min.x, b.bounds.max.x);
                    float newZ = UnityEngine.Random.Range(b.bounds.min.z, b.bounds.max.z);
                    pos = new Vector3(newX, 0, newZ);
                }
                
            }

            if (AIManager.aiGameMode == AIGameMode.DefendBeach) {
                return;
            }

            if (AIManager.aiGameMode == AIGameMode.DropOutGame) {
                return;
            }

            if (System_AirDrop.airDropMgr == null) {
                return;
            }

            System_AirDrop.airDropMgr.doAirDrop(pos, 0, 0);
            System_HUD.singleton.TriggerFastNotifcation("Airdrop is on de wae!", string.Empty, 10f);
        }
    }

    /// <summary>
    /// Accumulates half of the scaled time. With a total of 120 and gameSpeed 1, the zone needs 240
    /// real seconds to reach 30; at 120 s the delta is 0.5 and the radius is 300 + (30 - 300) * 0.5
    /// = 165.
    /// </summary>
    private void updateOfflineGameZone() {
        if (System_Main.gameSpeed < 0.01f) {
            return;
        }

        if (System_GameZone.gameZone != null) {
            this.zone_shrinkCurTime += Time.deltaTime * System_Main.gameSpeed / 2f;
            float zone_shrinkDelta = this.zone_shrinkCurTime / this.zone_shrinkTotalTime;
            // Clamping holds the radius at 30 once the time passes the total.
            zone_shrinkDelta = Mathf.Clamp01(zone_shrinkDelta);
            float radius = this.zone_startRadius + (this.zone_endRadius - this.zone_startRadius) * zone_shrinkDelta;
            System_GameZone.gameZone.SetRadius(radius);
        }
    }

    private void updateOfflineGameLogic()
    {
        this.updateOfflineGameZone();
        // The zone still updates in these modes; only airdrops are skipped.
        if (AIManager.aiGameMode == AIGameMode.DefendBeach || AIManager.aiGameMode == AIGameMode.DropOutGame)  {
            return;
        }

        this.updateAirdropTimer();
    }

    void RegisterNotificationsInGameDeleayed()
    {
        System_Main.RegisterForLocalNotifsAndUpdateNotifs();
    }

    /// <summary>
    /// Picks a start text for each mode, with team-specific variants for DefendBeach, Zombie1vsAll
    /// and ZombieTDM; modes not listed show the enum name.
    /// </summary>
    void showStartMessage() {
        string text = string.Empty;

        if (AIManager.aiGameMode == AIGameMode.Deathmatch) {
            text = "This is Deathmatch - kill everyone!";
        }
        else if (AIManager.aiGameMode == AIGameMode.AllVsPlayer)
        {
            text = "You're the target! Everybody is against you!";
        }
        else if (AIManager.aiGameMode == AIGameMode.TeamDeathMatch)
        {
            text = "This is Team Game! Kill the players from the opposite team!";
        }
        else if (AIManager.aiGameMode == AIGameMode.MazeGame)
        {
            text = "Escape from the maze! Everybody is against you!";
        }
        else if (AIManager.aiGameMode == AIGameMode.DefendBeach)
        {
            if (AIManager.playerTeam == AITeam.Blues)
            {
                text = "Defend the beach! Kill all attackers!";
            }
            else
            {
                text = "Attack the bunkers! Capture all 3 flags!";
            }
        }
        else if (AIManager.aiGameMode == AIGameMode.TankAttack)
        {
            text = "Attack enemy bases and capture all flags! Use the tank!";
        }
        else if (AIManager.aiGameMode == AIGameMode.DropOutGame)
        {
            text = "Don't fall down! Stay on the platforms as long as you can!";
        }
        else if (AIManager.aiGameMode == AIGameMode.Zombie1vsAll)
        {
            if (AIManager.playerTeam == AITeam.Zombies)
            {
                text = "You are the only zombie! Try to infect the others!";
            }
            else
            {
                text = "Kill the Zombies!";
            }
        }
        else if (AIManager.aiGameMode == AIGameMode.ZombieTDM)
        {
            if (AIManager.playerTeam == AITeam.Zombies)
            {
                text = "Infect all survivors!";
            }
            else
            {
                text = "Kill all zombies!";
            }
        }
        else if (AIManager.aiGameMode == AIGameMode.Arena)
        {
            text = "Survive as long as you can!";
        }
        else
        {
            text = AIManager.aiGameMode.ToString();
        }

        System_HUD.singleton.TriggerFastNotifcation(text, string.Empty, 10f);
    }

    void Start() {
        // Invoke looks methods up by name, so these strings must match the method names exactly.
        base.Invoke("showStartMessage", 0.1f);
        base.Invoke("RegisterNotificationsInGameDeleayed", 15f);
    }

    /// <summary>
    /// Frees memory, preloads every MeshRenderer in the scene through a temporary AssetGPULoader
    /// object, destroys that object and frees memory again.
    /// </summary>
    private void doPreloadingHack() {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        var tmpGo = new GameObject("Tmp");
        var agl = tmpGo.AddComponent<AssetGPULoader>();
        var ms = FindObjectsOfType<MeshRenderer>();
        if (ms != null) {
            for (int i = 0; i < ms.Length; i++)
            {
                preloadMeshRenderer(agl, ms[i]);
            }
        }
        Destroy(agl.gameObject);

        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private void preloadMeshRenderer(AssetGPULoader agl, MeshRenderer mr) {
        agl.PreLoadObject(mr.gameObject);
    }

    void Update() {
        // Nothing in this component runs in online games.
        if (NetGame.state == NetGameState.Offline) {
            this.updateOfflineGameLogic();
        }
    }
}
