/*
 * Runs single-player matches and checks their setup, AI tasks, mode rules, round end, game zone
 * and map lists. StartMatch writes the menu choices into Scene_Play's statics, loads "Play", and
 * runs a frame. It then builds the managers and UI with Make (inactive, set, then activated) and
 * Fill (reflection wiring), calls the map builder, and runs one more frame. Map builders (Ground,
 * Field, Cells, Beach) place colliders and game markers through Marker. Each test then advances
 * time with Engine.RunFrames or the time-scaled Wait, and reads the match through the AIs, Player,
 * Hud, Notice and Summary shortcuts, which only work after StartMatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The single-player match: setup per mode, AI behaviour, mode rules, round end, game zone, maps.
public class AITests : GameTest
{
    // Starts the play scene with the menu's settings and builds what the editor's additive scenes
    // hold (audio, characters with their prefab, a pistol, loot, the HUD and windows, the summary,
    // the zone, the AI manager, the main play object); `map` builds the map's markers.
    static void StartMatch(AIGameMode mode, int teamA, int teamB, Action map, int team = 0, int bazookas = 0, string mapName = null, Difficulty difficulty = Difficulty.Medium)
    {
        // The match settings go into Scene_Play's static fields before the scene is loaded; with
        // no mapName the mode's first map (index 0) is chosen.
        Scene_Play.prefs_singleplayer_gamemode_id = mode;
        Scene_Play.requestedMapName = mapName ?? System_Maps.getMapSceneNameForGameModeByIndex(mode, 0);
        Scene_Play.prefs_singleplayer_opponents_team_a = teamA;
        Scene_Play.prefs_singleplayer_opponents_team_b = teamB;
        Scene_Play.prefs_singleplayer_gamemode_team_id = team;
        Scene_Play.prefs_singleplayer_gamemode_allow_bazookas = bazookas;
        // The difficulty enum is stored as its integer value.
        Scene_Play.prefs_singleplayer_difficulity = (int)difficulty;
        System_Main.gameSpeed = 1f;
        PlayerPrefs.SetInt("full_ver", 1); // no free-gun dialog pausing the start, no ads
        // One frame is run after LoadScene so the load has taken effect before the objects below
        // are added to it.
        SceneManager.LoadScene("Play");
        Engine.RunFrame();

        // The audio manager gets a plain AudioSource object as its per-character audio prefab.
        Make<AudioManager>("AudioManager", a => a.prefab_chrAudioSrc = new GameObject("ChrAudioSrc", typeof(AudioSource)));
        // One prefab fills both character slots, so every spawned body has the same hips box and
        // posed hand.
        GameObject body = CharacterPrefab();
        Make<CharactersManager>("CharactersManager", c => c.characters = new[] { body, body });
        // The blood particle prefab is referenced by the blood stream made inside the weapon
        // manager's setter, so that nested Make wakes before the weapon manager does.
        GameObject blood = new GameObject("Blood", typeof(ParticleSystem));
        Make<WeaponManager>("WeaponManager", w =>
        {
            // Weapon slot order: the Makarov (pistol, 9mm) comes first and the bazooka (rockets)
            // second; both are inactive prefabs with damage 20.
            w.weapons = new[] { Gun("Makarov", WeaponClass.Pistol, ItemType.WP_Makarov, ItemType.Ammo_9mm), Gun("Bazooka", WeaponClass.Rifle, ItemType.WP_Bazooka, ItemType.Ammo_Rocket) };
            w.stream_blood = Make<ParticleStream>("BloodStream", p => p.particlePrefab = blood);
        });
        // Each pickup prefab is an inactive object named after its item type, carrying an
        // ItemPickup of that type.
        Make<ItemManager>("ItemManager", i => i.pickups = new[] { ItemType.Ammo_9mm, ItemType.Bandage, ItemType.FirstAidKit, ItemType.Pills, ItemType.WP_Makarov, ItemType.GoldBar }
            .Select(t => { GameObject p = new GameObject(t.ToString()); p.SetActive(false); ItemPickup ip = p.AddComponent<ItemPickup>(); ip.itemType = t; return ip; }).ToArray());
        // img_blood is set before Fill, so Fill sees a live object and leaves that field alone.
        Make<UI_HUD>("HUD", h => { h.img_blood = new GameObject("Blood", typeof(Image)); Fill(h); });
        // Fill runs first and gives prefab_playerListItem a plain object; the line after it
        // replaces that with the real list-item prefab.
        Make<UI_GameSummary>("GameSummary", s => { Fill(s); s.prefab_playerListItem = ListItemPrefab(); });
        // The notification background is set before Fill so it keeps its Button and Image.
        Make<UI_Notification>("Notification", n => { n.img_bg = new GameObject("Bg", typeof(Button)).AddComponent<Image>(); Fill(n); });
        // The windows Fill created are switched off after wiring, so the pause and gold windows
        // start hidden.
        Make<UI_PauseMenu>("PauseMenu", p => { Fill(p); p.window.SetActive(false); });
        Make<UI_GoldWindow>("Gold", g => { Fill(g); g.window.SetActive(false); });
        Make<UI_Inventory>("Inventory", Fill); Make<UI_Crafting>("Crafting", Fill); Make<UI_Trade>("Trade", Fill); Make<UI_Extras>("Extras", Fill);
        Make<UI_Settings>("Settings", Fill); Make<UI_PlayerSummary>("PlayerSummary", Fill); Make<UI_Interaction>("Interaction", Fill);
        // These three wake at once on AddComponent, after every manager and UI object above
        // already exists.
        new GameObject("GameZone").AddComponent<GameZone>();
        new GameObject("AIManager").AddComponent<AIManager>();
        new GameObject("MainPlay").AddComponent<MainPlay>();
        // The map's markers are built last, followed by the frame in which the tests begin
        // asserting.
        map();
        Engine.RunFrame();
    }

    static void Ground()
    {
        // A 2000 × 1 × 2000 box centred at y = -0.5 has its top face at y = 0 and spans x and z
        // from -500 to 1500.
        Make<BoxCollider>("Ground", b => { b.size = new Vector3(2000, 1, 2000); b.transform.position = new Vector3(500, -0.5f, 500); });
    }

    // A flat map: the ground, and the respawn zones in a row from (600, 0, 480), 20 m apart.
    static void Field(int zones)
    {
        Ground();
        // For example, Field(6) puts zones at x = 600, 620, 640, 660, 680 and 700.
        for (int i = 0; i < zones; i++) Marker<RespawnZone>(new Vector3(600 + 20 * i, 0, 480));
    }

    // The Knuckles prefab: an Animator; the ragdoll (child 0) with its hitbox; the right hand posed
    // (there is no animation here) so that a Makarov held by Character.attachWeapon points its
    // muzzle forward at eye height.
    static GameObject CharacterPrefab()
    {
        GameObject body = new GameObject("Knubles", typeof(Animator));
        // The body is kept inactive, as a prefab asset is not live in the scene.
        body.SetActive(false);
        GameObject hips = new GameObject("Hips", typeof(Rigidbody));
        hips.transform.SetParent(body.transform);
        hips.transform.localPosition = new Vector3(0, 0.9f, 0);
        // The hips sit 0.9 up, so the 1.6 m box spans heights 0.1 to 1.7.
        hips.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.6f, 0.6f); // wider than the player's capsule
        Quaternion dummy = Quaternion.Euler(87.33701f, 217.902f, 136.632f), gun = Quaternion.Euler(-109.767f, -205.584f, 28.20699f);
        // Hand rotation is chosen so that hand * dummy * gun equals a yaw of -90°, which makes the
        // held gun's final orientation fixed regardless of the two angles above.
        Quaternion hand = Quaternion.Euler(0, -90, 0) * Quaternion.Inverse(dummy * gun);
        GameObject handR = new GameObject("Hand_R");
        handR.transform.SetParent(body.transform);
        handR.transform.localRotation = hand;
        // The position is solved so that the hand-space offset (0.164, 0.007, 0.011) plus the
        // rotated dummy offset lands at local (0, 1.1, 0.5).
        handR.transform.localPosition = new Vector3(0, 1.1f, 0.5f) - hand * (new Vector3(0.164f, 0.007f, 0.011f) + dummy * (0.04f * new Vector3(-2.73f, -17.67f, -1.76f)));
        return body;
    }

    static Weapon Gun(string name, WeaponClass wc, ItemType t, ItemType ammo)
    {
        GameObject go = new GameObject(name);
        // Inactive as a prefab; its only child is the object named "Muzzle".
        go.SetActive(false);
        new GameObject("Muzzle").transform.SetParent(go.transform);
        Weapon w = go.AddComponent<Weapon>();
        // Damage 20 lets one hit take the player from 100 into the 1–90 range that the chase test
        // expects.
        w.uiName = name; w.weaponClass = wc; w.itemType = t; w.ammoType = ammo; w.damage = 20;
        return w;
    }

    static GameObject ListItemPrefab()
    {
        // The row's root carries an Image, and its three Text fields are children of that root, so
        // GetComponentsInChildren on the summary list finds them.
        GameObject p = new GameObject("ListItem", typeof(Image));
        p.SetActive(false);
        UI_GameSummaryListItem li = p.AddComponent<UI_GameSummaryListItem>();
        li.nickname = new GameObject("Nick").AddComponent<Text>();
        li.kills = new GameObject("Kills").AddComponent<Text>();
        li.rank = new GameObject("Rank").AddComponent<Text>();
        foreach (Text t in new[] { li.nickname, li.kills, li.rank }) t.transform.SetParent(p.transform);
        return p;
    }

    // An object of the editor's scene: made inactive, set, then woken (Awake sees the set fields).
    static T Make<T>(string name, Action<T> set) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        // set runs while the object is inactive and may itself call Make; such nested objects wake
        // first.
        T c = go.AddComponent<T>();
        set(c);
        go.SetActive(true);
        return c;
    }

    static T Marker<T>(Vector3 pos, Action<T> set = null) where T : Component
    {
        // The marker object is named after its type, and its position is set before the optional
        // setter runs, so the setter may read or change it.
        return Make<T>(typeof(T).Name, c => { c.transform.position = pos; if (set != null) set(c); });
    }

    // What the editor wires into a UI script: each unset engine object field (or array of them) gets
    // an object of its own; the game's own parts are made inactive, so their Awake waits.
    static void Fill(Component c)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object cur = f.GetValue(c);
            // Fields that already hold a live engine object or a non-empty array are kept, so
            // values set before Fill survive.
            if ((cur is UnityEngine.Object o && o != null) || (cur is Array a0 && a0.Length > 0)) continue;
            Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            // Only GameObject fields and Component-typed fields are filled; strings, numbers and
            // other fields are skipped.
            if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
            // Each new object has a RectTransform and is a child of the filled component, so
            // Graphic.rectTransform works on it.
            GameObject go = new GameObject(f.Name, typeof(RectTransform));
            go.transform.SetParent(c.transform);
            // Only types outside the engine's assembly (the game's scripts) are made inactive;
            // engine components such as Text or Image stay active.
            if (t.Assembly != typeof(GameObject).Assembly) go.SetActive(false);
            // A GameObject field gets the object itself, a Transform or RectTransform field gets
            // its existing transform, and any other type is added as a component.
            object v = t == typeof(GameObject) ? go : t == typeof(Transform) || t == typeof(RectTransform) ? go.transform : (object)go.AddComponent(t);
            // An array field gets a one-element array that holds the new value.
            if (f.FieldType.IsArray) { Array a = Array.CreateInstance(t, 1); a.SetValue(v, 0); v = a; }
            f.SetValue(c, v);
        }
    }

    // Respawn zones 100 m apart, a wall between each two: nobody sees anybody.
    static void Cells(int zones)
    {
        Ground();
        for (int i = 0; i < zones; i++)
        {
            Marker<RespawnZone>(new Vector3(600 + 100 * i, 0, 480));
            // Each wall is 1 m thick, 20 m high and 2000 m long, centred 50 m east of its zone;
            // Cells(3) gives zones at 600, 700 and 800 with walls at 650, 750 and 850.
            Make<BoxCollider>("Wall", b => { b.size = new Vector3(1, 20, 2000); b.transform.position = new Vector3(650 + 100 * i, 0, 500); });
        }
    }

    // DefendBeach's beach: attackers (Reds) spawn west of a wall, defenders (Blues) camp east of it;
    // three bunkers (triggers on layer 13) behind the defenders.
    static void Beach()
    {
        Ground();
        // A single wall at x = 650 stands between the red spawns at x = 600 and the blue spawns at
        // x = 700.
        Make<BoxCollider>("Wall", b => { b.size = new Vector3(1, 20, 2000); b.transform.position = new Vector3(650, 0, 500); });
        for (int i = 0; i < 3; i++)
        {
            // For i = 0..2, the spawns and camp spots sit at z = 400, 420 and 440.
            Marker<SpawnPoint>(new Vector3(600, 0, 400 + 20 * i), p => p.team = AITeam.Reds);
            Marker<SpawnPoint>(new Vector3(700, 0, 400 + 20 * i), p => p.team = AITeam.Blues);
            Marker<AI_CampSpot>(new Vector3(680, 0, 400 + 20 * i), c => { c.bTeamSpecific = true; c.team = AITeam.Blues; });
            // The bunkers sit at x = 750 and z = 400, 440 and 480, each a 6 × 4 × 6 trigger box.
            Marker<TriggerTargetZone>(new Vector3(750, 0, 400 + 40 * i), t => { t.gameObject.layer = 13; BoxCollider b = t.gameObject.AddComponent<BoxCollider>(); b.isTrigger = true; b.size = new Vector3(6, 4, 6); });
        }
    }

    // Runs the given seconds of game time in frames `scale` times as long (Time.timeScale).
    static void Wait(float seconds, float scale = 10f)
    {
        Time.timeScale = scale;
        // The frame count is ceil(seconds × 60 / scale): Wait(11) runs 66 frames, Wait(1.5f) runs
        // 9, and Wait(240, 100) runs 144. The time scale returns to 1, so later RunFrames calls
        // run at normal speed.
        Engine.RunFrames((int)Math.Ceiling(seconds * 60f / scale));
        Time.timeScale = 1f;
    }

    /// <summary>
    /// The list is rebuilt on each call in Character.chars order, so indexes such as [0] refer to
    /// that order.
    /// </summary>
    static List<CharacterAI> AIs() { return Character.chars.Where(c => c.myAI != null).Select(c => c.myAI).ToList(); }
    /// <summary>
    /// These shortcuts read through the game's singletons and are valid only once StartMatch has
    /// run.
    /// </summary>
    static Character Player { get { return PlayerCharacter.Singleton.ch; } }
    static string Hud { get { return System_HUD.singleton.uiHud.txt_playerCountTitle.text; } }
    static string Notice { get { return System_UINotification.singleton.ui_notifications.txt_text.text; } }
    static UI_GameSummary Summary { get { return System_GameSummary.singleton.ui_gameSummary; } }
    /// <summary>
    /// Height is dropped so that character positions compare with ground-level marker positions.
    /// </summary>
    static Vector3 XZ(Vector3 v) { return new Vector3(v.x, 0, v.z); }

    // ---- 1. match setup ----

    [Fact]
    public void TeamMatchSpawnsEachSideArmedAtTheZonesAndSpreadsLoot()
    {
        // Team 1 puts the player on the Blues; 2 red and 3 blue AIs plus the player make six
        // characters for six zones.
        StartMatch(AIGameMode.TeamDeathMatch, 2, 3, () => Field(6), team: 1, difficulty: Difficulty.Hard);

        Assert.Equal(Difficulty.Hard, DifficultyManager.difficulty);
        Assert.Equal(AITeam.Blues, Player.team);
        List<CharacterAI> ais = AIs();
        Assert.Equal(2, ais.Count(a => a.ch.team == AITeam.Reds));
        Assert.Equal(3, ais.Count(a => a.ch.team == AITeam.Blues));
        HashSet<Vector3> zones = new HashSet<Vector3>(RespawnZone.all.Select(z => z.transform.position));
        // Every character stands on a zone, and the count of six distinct positions shows that no
        // zone holds two.
        Assert.All(Character.chars, c => Assert.Contains(XZ(c.transform.position), zones)); // one zone each, none shared
        Assert.Equal(6, Character.chars.Select(c => XZ(c.transform.position)).Distinct().Count());
        Assert.InRange(ItemPickup.netItems.Count, 30, 59);
        // Blue count 4 = 3 blue AIs + the player.
        Assert.StartsWith("2 RED   4 BLUE   0 DEAD", Hud);
        Engine.RunFrames(30);
        // The 30 frames give the AIs time to draw the Makarov.
        Assert.All(ais, a => Assert.Equal(ItemType.WP_Makarov, a.ch.curWeapon.itemType));
    }

    [Fact]
    public void SetupForcesTheCountsOfOneSideModesDropOutAndSkyRoad()
    {
        StartMatch(AIGameMode.Deathmatch, 2, 5, () => Field(8));
        // 5 opponents are requested for team B, but only team A's 2 are spawned.
        Assert.Equal(2, AIs().Count); // one counted side: team B is dropped
        Assert.All(AIs(), a => Assert.Equal(AITeam.None, a.ch.team));

        StartMatch(AIGameMode.DropOutGame, 3, 3, () => Field(8));
        Assert.Empty(AIs());

        StartMatch(AIGameMode.TankAttack, 3, 3, () => Field(8), mapName: "TankLand2");
        Assert.Empty(AIs()); // one against one
        // 1800 s is the 30-minute round, less at most one second already run.
        Assert.InRange(AIManager.timeLeft, 1799f, 1800f);
    }

    [Fact]
    public void ZombieModesSideTheAIsAgainstThePlayerAndBazookaOnlyArmsTheSurvivors()
    {
        // Team 1 in this mode makes the player the zombie; bazookas = 2 arms the survivors with
        // bazookas.
        StartMatch(AIGameMode.Zombie1vsAll, 4, 0, () => Field(6), team: 1, bazookas: 2);
        Engine.RunFrames(60);
        Assert.Equal(AITeam.Zombies, Player.team);
        Assert.Equal(4, AIs().Count);
        Assert.All(AIs(), a => Assert.Equal(AITeam.Survivors, a.ch.team));
        Assert.All(AIs(), a => Assert.Equal(ItemType.WP_Bazooka, a.ch.curWeapon.itemType));

        StartMatch(AIGameMode.ZombieTDM, 1, 2, () => Field(6), bazookas: 1);
        Engine.RunFrames(60);
        Assert.Equal(AITeam.Survivors, Player.team);
        // The player is on the survivors with the bazooka mode on and starts with 6 rockets.
        Assert.Equal(6, System_Inventory.singleton.getItemCount(ItemType.Ammo_Rocket)); // the free gun's bazooka: a zombie mode's rockets
        CharacterAI zombie = AIs().Single(a => a.ch.team == AITeam.Zombies);
        Assert.Null(zombie.ch.curWeapon);
        Assert.Equal(2, AIs().Count(a => a.ch.team == AITeam.Survivors && a.ch.curWeapon != null));
        // 3 survivors = 2 AIs + the player; the one zombie is the unarmed AI.
        Assert.StartsWith("3 SURVIVORS   1 ZOMBIES   0 DEAD", Hud);
    }

    // ---- 2. AI behaviour ----

    [Fact]
    public void AIWalksToItsGoalThenChasesAndShootsAnEnemyThatComesInView()
    {
        // One AI and a goal point 80 m south of where it is placed.
        StartMatch(AIGameMode.Deathmatch, 1, 0, () => { Field(2); Marker<GoalPoint>(new Vector3(600, 0, 400)); });
        CharacterAI ai = AIs().Single();
        ai.agent.Warp(new Vector3(600, 0, 480));
        ai.agent.transform.rotation = Quaternion.Euler(0, 180, 0); // facing south, where yaw turns from 180 to -180
        PlayerCharacter.Singleton.transform.position = new Vector3(600, 0, 490); // behind it, out of its view
        Engine.RunFrames(120);
        Assert.Equal(AITask.GoToGoalPoint, ai.currentTask);
        // 120 frames are 2 s, so the AI has walked 3–5 m south from z = 480.
        Assert.InRange(ai.transform.position.z, 475f, 477f); // 2 s at 2 m/s
        Assert.Equal(1f, ai.GetComponent<CharacterInput>().forwardMove, 3); // the body walks as the agent goes
        Assert.Equal(100f, Player.health);

        // 15 m south of the AI, in the direction it walks.
        PlayerCharacter.Singleton.transform.position = ai.transform.position + new Vector3(0, 0, -15); // right ahead
        Engine.RunFrames(120);
        Assert.Equal(AITask.ChaseAndAttackEnemy, ai.currentTask);
        Assert.Equal(Player, ai.enemy);
        Assert.InRange(Player.health, 1f, 90f); // hit, not yet dead
        // log is the run's captured output; no message about an object being parented to itself
        // may appear.
        Assert.DoesNotContain(log, l => l.Contains("child of itself"));
    }

    [Fact]
    public void AIOnACampRouteLeavesItToChaseAnEnemyNearerThanTheSpot()
    {
        // The camp spot is 60 m north of the AI; the player is 10 m south, behind it.
        StartMatch(AIGameMode.Deathmatch, 1, 0, () => { Field(2); Marker<AI_CampSpot>(new Vector3(600, 0, 540)); });
        CharacterAI ai = AIs().Single();
        ai.agent.Warp(new Vector3(600, 0, 480));
        PlayerCharacter.Singleton.transform.position = new Vector3(600, 0, 470);
        Engine.RunFrames(30);
        Assert.Equal(AITask.GoToCampSpot, ai.currentTask);
        Assert.Equal(ai, AI_CampSpot.allCampSpots[0].owner);

        // 8 m ahead is much nearer than the camp spot, so the chase wins over the route.
        PlayerCharacter.Singleton.transform.position = ai.transform.position + new Vector3(0, 0, 8);
        Engine.RunFrames(60);
        Assert.Equal(AITask.ChaseAndAttackEnemy, ai.currentTask);
    }

    [Fact]
    public void AIsFollowTheirLeaderElseTheirTeamsGoalElseARandomTarget()
    {
        StartMatch(AIGameMode.TeamDeathMatch, 1, 1, () =>
        {
            Field(3);
            Marker<GoalPoint>(new Vector3(600, 0, 600), g => g.team = AITeam.Reds);
            Marker<AI_RandomTarget>(new Vector3(800, 0, 480));
        });
        // Buying the "summon_queen" extra adds a queen AI on the player's side, led by the player.
        PlayerCharacter.Singleton.OnExtraBought(new BuyableExtras { id = "summon_queen" });
        Engine.RunFrames(5);

        CharacterAI red = AIs().Single(a => a.ch.team == AITeam.Reds && !a.isQueen());
        CharacterAI blue = AIs().Single(a => a.ch.team == AITeam.Blues);
        CharacterAI queen = AIs().Single(a => a.isQueen());
        // The red AI has its team's goal; no goal is set for the Blues, so the blue AI falls back
        // to the random target.
        Assert.Equal(AITask.GoToGoalPoint, red.currentTask);
        Assert.Equal(AITask.GoToRandomTarget, blue.currentTask);
        Assert.Equal(AITask.FollowTheLeader, queen.currentTask);
        Assert.Equal(Player, queen.myLeader);
    }

    [Fact]
    public void AIGoesToInspectAShotItHears()
    {
        // The random target is 220 m north; the player is 20 m south, out of view.
        StartMatch(AIGameMode.Deathmatch, 1, 0, () => { Field(2); Marker<AI_RandomTarget>(new Vector3(600, 0, 700)); });
        CharacterAI ai = AIs().Single();
        ai.agent.Warp(new Vector3(600, 0, 480));
        PlayerCharacter.Singleton.transform.position = new Vector3(600, 0, 460); // behind it
        Engine.RunFrames(30);
        Assert.Equal(AITask.GoToRandomTarget, ai.currentTask);

        // A shot heard from behind draws the AI back south, off its route to the target.
        System_AI.aiMgr.OnCharacterShoot(Player, new Ray(Player.getEyes(), Vector3.forward), null);
        Engine.RunFrames(60);
        Assert.Equal(AITask.InspectSound, ai.currentTask);
        Assert.True(ai.transform.position.z < 480f); // walking back toward the shot
    }

    // ---- 3. mode rules ----

    [Fact]
    public void DefendBeachRefillsTheTeamsInWavesUntilTheTimeRunsOut()
    {
        StartMatch(AIGameMode.DefendBeach, 2, 2, Beach);
        // Team 0 makes the player a red attacker; HUD "3 RED" = 2 red AIs + the player.
        Assert.Equal(AITeam.Reds, Player.team);
        Assert.InRange(AIManager.timeLeft, 899f, 900f);
        // Defenders start at their camp spots' x = 680, not at their spawns at 700.
        Assert.All(AIs().Where(a => a.ch.team == AITeam.Blues), a => Assert.Equal(680f, a.transform.position.x)); // at their camp spots
        Engine.RunFrames(60);
        Assert.All(AIs().Where(a => a.ch.team == AITeam.Blues), a => Assert.Equal(AITask.HoldPositionForever, a.currentTask));
        // 14:58 is the 900 s timer after the frames run so far.
        Assert.Equal("3 RED   2 BLUE   0 DEAD    0/3 BUNKERS   14:58 TIMELEFT", Hud);

        CharacterAI defender = AIs().First(a => a.ch.team == AITeam.Blues);
        defender.ch.applyDamage_offline(null, 1000, ItemType.Zone);
        // Wait(11) covers the wave interval, so a new defender replaces the one killed.
        Wait(11); // the next wave comes within 10 s
        Assert.Equal(2, AIs().Count(a => a.ch.team == AITeam.Blues && a.ch.health > 0));

        // One second of frames takes the timer past zero, and respawning stops.
        AIManager.timeLeft = 0.5f;
        Engine.RunFrames(60);
        Assert.Equal("Respawn is now disabled!", Notice);
        AIs().First(a => a.ch.team == AITeam.Blues && a.ch.health > 0).ch.applyDamage_offline(null, 1000, ItemType.Zone);
        Wait(11);
        // Once respawning is off, the killed defender stays down: one of the two is left.
        Assert.Equal(1, AIs().Count(a => a.ch.team == AITeam.Blues && a.ch.health > 0));
    }

    [Fact]
    public void DefendBeachAttackersWinWhenThePlayerTakesEveryBunker()
    {
        StartMatch(AIGameMode.DefendBeach, 1, 1, Beach);
        Wait(5);
        for (int i = 0; i < 3; i++)
        {
            // The player is moved into each bunker trigger in TriggerTargetZone.all order, and the
            // count goes up by one each time.
            PlayerCharacter.Singleton.transform.position = TriggerTargetZone.all[i].transform.position;
            Engine.RunFrames(60);
            Assert.Contains((i + 1) + "/3 BUNKERS", Hud);
        }
        Assert.False(Summary.isVisible);
        // The summary appears only after a delay of between 0 and 3 seconds once the last bunker
        // falls.
        Wait(3);
        Assert.True(Summary.isVisible);
        Assert.Equal("ROUND FINISHED - ATTACKERS WON", Summary.txt_title.text);
    }

    [Fact]
    public void TankAttackFlagsMoveThePlayersRespawnForwardAndWinTheRound()
    {
        StartMatch(AIGameMode.TankAttack, 0, 1, () =>
        {
            Ground();
            Marker<SpawnPoint>(new Vector3(600, 0, 400), p => p.team = AITeam.Reds);
            Marker<SpawnPoint>(new Vector3(1400, 0, 1400), p => p.team = AITeam.Blues); // far out of sight
            Marker<SmartPlayerRespawnPoint>(new Vector3(600, 0, 400));
            // The second respawn point is used only once one flag is taken.
            Marker<SmartPlayerRespawnPoint>(new Vector3(700, 0, 450), p => p.requiredCapturedFlags = 1);
            Marker<FlagOneTimeCapture>(new Vector3(650, 0, 500));
            Marker<FlagOneTimeCapture>(new Vector3(750, 0, 550));
        });
        Assert.Equal(new Vector3(600, 0, 400), XZ(Player.transform.position));
        Engine.RunFrames(60);
        // 29:5x: the 30-minute timer has had about a second and a half run off it.
        Assert.StartsWith("    0/2 FLAGS   29:5", Hud);

        // 2 m from the first flag, close enough to capture it.
        PlayerCharacter.Singleton.transform.position = new Vector3(652, 0, 500);
        Engine.RunFrames(60);
        Assert.StartsWith("    1/2 FLAGS", Hud);
        while (Player.health > 0) Player.applyDamage_offline(null, 1000, ItemType.Zone);
        // A respawn 3 s after death at the next wave falls within 14 s and uses the forward point
        // at (700, 450).
        Wait(14); // respawned 3 s after death, at the next wave
        Assert.True(Player.health > 0);
        Assert.Equal(new Vector3(700, 0, 450), XZ(Player.transform.position));

        PlayerCharacter.Singleton.transform.position = new Vector3(750, 0, 552);
        // The second flag is counted within a second, and the summary follows about 3 s later.
        Wait(5); // counted within a second, shown 3 s later
        Assert.Equal("ROUND FINISHED - YOU WON!", Summary.txt_title.text);
    }

    [Fact]
    public void ArenaSendsAWaveThroughADoorWhenOnlyThePlayerIsLeft()
    {
        StartMatch(AIGameMode.Arena, 3, 3, () =>
        {
            Ground();
            Marker<SpawnPoint>(new Vector3(600, 0, 200)); // behind the doors: out of the AIs' view
            // startEnemyCount 1 sets the first wave size; both doors share one spot.
            Marker<PerArenaConfig>(Vector3.zero, c => c.startEnemyCount = 1);
            Marker<ArenaDoor>(new Vector3(600, 0, 300));
            Marker<ArenaDoor>(new Vector3(600, 0, 300));
        });
        Assert.Empty(AIs());
        GameObject zone = System_GameZone.gameZone.gameObject;
        Wait(5);
        Assert.Empty(AIs()); // resting before the first wave
        Wait(15);
        // The engine's equality makes a destroyed object compare equal to null.
        Assert.True(zone == null); // the zone is taken away, its wall too
        // The two AIs are the start count of 1 plus 1 for wave 1.
        Assert.Equal(2, AIs().Count); // start count 1 + wave 1, through one door
        Assert.All(AIs(), a => Assert.Equal(ItemType.WP_Makarov, a.wantedWeapon)); // wave 1 brings pistols (zombies drop theirs)
        Assert.StartsWith("STAGE 1     KILLS 0    ALIVE ENEMIES 2", Hud);

        foreach (CharacterAI a in AIs()) a.ch.applyDamage_offline(Player, 1000, ItemType.WP_Makarov);
        Wait(20);
        // Wave 2 brings 1 + 2 = 3 living AIs.
        Assert.Equal(3, AIs().Count(a => a.ch.health > 0)); // wave 2: 1 + 2
    }

    [Fact]
    public void OneTimeSpawnersSpawnAtRoundStartAndOnceWhenThePlayerWalksIn()
    {
        StartMatch(AIGameMode.Deathmatch, 0, 0, () =>
        {
            Field(1);
            // The round-start spawner puts one red AI at (900, 900) when the match begins.
            Marker<AI_SpawnAIHereOnceAtRoundStart>(new Vector3(900, 0, 900), s => s.team = AITeam.Reds);
            Transform[] points = { new GameObject("P1").transform, new GameObject("P2").transform };
            points[0].position = new Vector3(800, 0, 900); points[1].position = new Vector3(820, 0, 900);
            Marker<TriggerOneTimeSpawn>(new Vector3(700, 0, 480), t =>
            {
                // Layer 14 marks the trigger; its two spawn points sit at x = 800 and 820.
                t.team = AITeam.Blues; t.spawnPoints = points; t.gameObject.layer = 14;
                BoxCollider b = t.gameObject.AddComponent<BoxCollider>(); b.isTrigger = true; b.size = new Vector3(6, 4, 6);
            });
        });
        Assert.Equal(new Vector3(900, 0, 900), XZ(AIs().Single(a => a.ch.team == AITeam.Reds).transform.position));

        // The player walks in and out twice, yet only one blue AI appears per point, showing that
        // the trigger fires once.
        for (int i = 0; i < 2; i++)
        {
            PlayerCharacter.Singleton.transform.position = new Vector3(700, 0, 480);
            Engine.RunFrames(10);
            PlayerCharacter.Singleton.transform.position = new Vector3(600, 0, 480);
            Engine.RunFrames(10);
        }
        Assert.Equal(new[] { 800f, 820f }, AIs().Where(a => a.ch.team == AITeam.Blues).Select(a => a.transform.position.x).OrderBy(x => x));
    }

    [Fact]
    public void DropOutBoardDropsTheTilesStoodOnAndTheLastOneStandingWins()
    {
        StartMatch(AIGameMode.DropOutGame, 3, 3, () =>
        {
            // The template's parent is inactive, so the spawn-point prefab is not counted in
            // RespawnZone.all; only the 17 × 17 copies are.
            GameObject prefabs = new GameObject("Prefabs"); // the editor's assets: not in the scene
            prefabs.SetActive(false);
            GameObject spawn = new GameObject("SpawnPoint");
            spawn.transform.SetParent(prefabs.transform);
            spawn.AddComponent<RespawnZone>();
            Make<DropOutCreator>("DropOutCreator", d => d.pfb_spawnPoint = spawn);
            new GameObject("DeleteGameZone", typeof(DeleteGameZone));
            // The spawner at the origin, 2 m up, provides the single AI for this mode.
            Marker<AI_SpawnAIHereOnceAtRoundStart>(new Vector3(0, 2, 0));
        });
        Engine.RunFrames(10); // the board is built, then everybody is put on it
        List<TileThink> tiles = UnityEngine.Object.FindObjectsOfType<TileThink>().ToList();
        Assert.Equal(17 * 17, tiles.Count);
        Assert.Equal(17 * 17, RespawnZone.all.Count);
        CharacterAI ai = AIs().Single();
        // The AI is put on the Zombies team in this mode.
        Assert.Equal(AITeam.Zombies, ai.ch.team);
        Assert.All(Character.chars, c => Assert.Contains(tiles, t => XZ(t.transform.position) == XZ(c.transform.position)));

        Wait(1.5f); // a second on a tile drops it, and who stands on it falls
        TileThink under = tiles.Single(t => XZ(t.transform.position) == XZ(Player.transform.position));
        Assert.False(under.GetComponent<Rigidbody>().isKinematic);
        // The tile under the player and the AI's tile drop; the start tile may drop too, so 2 or 3
        // tiles are no longer kinematic.
        Assert.InRange(tiles.Count(t => t.GetComponent<Rigidbody>().isKinematic), 17 * 17 - 3, 17 * 17 - 2); // and the start tile
        Assert.True(Player.transform.position.y < -0.5f);

        ai.ch.applyDamage_offline(Player, 1000, ItemType.WP_Makarov);
        // One frame is enough for the win to show with no delay, unlike the other modes.
        Engine.RunFrames(1);
        Assert.Equal("ROUND FINISHED - YOU WON", Summary.txt_title.text);
    }

    [Fact]
    public void MazeSendsEveryAIAfterThePlayerOnly()
    {
        // Seven walled cells give six AIs and the player a cell each.
        StartMatch(AIGameMode.MazeGame, 6, 0, () => Cells(7));
        Assert.Equal(6, AIs().Count);
        Assert.All(AIs(), a => Assert.Contains(a.ch.team, new[] { AITeam.Reds, AITeam.Blues, AITeam.Zombies }));
        Assert.All(AIs(), a => Assert.True(a.shouldAttackOther(Player)));
        // No AI is set to attack another AI.
        Assert.All(AIs(), a => Assert.DoesNotContain(AIs(), o => a.shouldAttackOther(o.ch)));

        Wait(5);
        foreach (CharacterAI a in AIs()) a.ch.applyDamage_offline(Player, 1000, ItemType.WP_Makarov);
        Wait(4);
        // With every AI dead and the player still alive, no summary is shown.
        Assert.False(Summary.isVisible); // no summary while the player lives, even with no enemy left
        while (Player.health > 0) Player.applyDamage_offline(null, 1000, ItemType.Zone);
        Wait(4);
        Assert.Equal("ROUND FINISHED", Summary.txt_title.text);
    }

    // ---- 4. round end ----

    [Fact]
    public void DeathmatchEndsWhenThePlayerIsLastAndTheSummaryListsEveryone()
    {
        StartMatch(AIGameMode.Deathmatch, 2, 0, () => Cells(3));
        // ALIVE and TOTAL both count the player and the two AIs.
        Assert.Equal("ALIVE 3\tTOTAL 3", Hud);
        AIs()[0].ch.applyDamage_offline(Player, 1000, ItemType.WP_Makarov);
        // The HUD updates on the kill itself, with no frame run in between.
        Assert.Equal("ALIVE 2\tTOTAL 3", Hud);
        Wait(5);
        AIs()[1].ch.applyDamage_offline(Player, 1000, ItemType.WP_Makarov);
        // The summary is still hidden 2 s after the last kill and is shown by 3.5 s.
        Wait(2);
        Assert.False(Summary.isVisible);
        Wait(1.5f);
        Assert.True(Summary.isVisible);
        Assert.Equal("ROUND FINISHED", Summary.txt_title.text);
        List<string> rows = Summary.playerListContent.GetComponentsInChildren<UI_GameSummaryListItem>().Select(i => i.nickname.text).ToList();
        // 4 rows = the header row + the player + 2 AIs.
        Assert.Equal(4, rows.Count);
        Assert.Equal("NICKNAME", rows[0]);
        Assert.Equal(Player.getNickName(), rows[1]); // the local player first
        // The AI rows are compared sorted, because their order is not fixed.
        Assert.Equal(AIs().Select(a => a.ch.getNickName()).OrderBy(n => n), rows.Skip(2).OrderBy(n => n));
    }

    [Fact]
    public void ARoundAfterATeamWinDoesNotCarryThatWinner()
    {
        StartMatch(AIGameMode.TeamDeathMatch, 1, 0, () => Cells(2));
        Wait(5);
        AIs()[0].ch.applyDamage_offline(null, 1000, ItemType.Zone);
        Wait(3.5f);
        // The only AI dies to the zone; the player is still on the Reds, so red wins.
        Assert.Equal("ROUND FINISHED - RED WIN", Summary.txt_title.text); // no blue ever, the reds stand

        // A new match on the same class statics must show a plain title, not the last match's
        // winner.
        StartMatch(AIGameMode.Deathmatch, 1, 0, () => Cells(2));
        Wait(5);
        AIs()[0].ch.applyDamage_offline(Player, 1000, ItemType.WP_Makarov);
        Wait(3.5f);
        Assert.Equal("ROUND FINISHED", Summary.txt_title.text);
    }

    // ---- 5. game zone ----

    [Fact]
    public void GameZoneShrinksFrom300To30AndHurtsWhoIsOutside()
    {
        StartMatch(AIGameMode.Deathmatch, 1, 0, () =>
        {
            Field(1);
            // The camp spot at x = 1500 lies outside the zone, so the AI takes the one at x = 700.
            Marker<AI_CampSpot>(new Vector3(1500, 0, 485)); // outside the zone
            Marker<AI_CampSpot>(new Vector3(700, 0, 485));
        });
        Vector3 centre = System_GameZone.gameZone.transform.position;
        // All loot is spread within 300 m of the zone's centre.
        Assert.All(ItemPickup.netItems, i => Assert.InRange(Vector3.Distance(XZ(i.transform.position), centre), 0f, 300f));
        CharacterAI ai = AIs().Single();
        ai.agent.Warp(new Vector3(600, 0, 485));
        PlayerCharacter.Singleton.transform.position = new Vector3(1100, 0, 485);
        Wait(10);
        // 300 − 270 × 10 / 240 = 288.75 m after Wait(10).
        Assert.InRange(System_GameZone.gameZone.radius, 288.5f, 289f); // 270 m over 240 s
        Assert.Equal(700f, ai.target_campSpot.transform.position.x);
        Assert.Equal(100f, ai.ch.health);
        Assert.True(Player.health < 100f);
        Assert.StartsWith("WARNING!!! You are outside game zone", Notice);

        // 240 s at time scale 100 runs 144 frames, by which point the radius has stopped at 30.
        Wait(240, 100f);
        Assert.Equal(30f, System_GameZone.gameZone.radius);
    }

    // ---- 6. maps ----

    [Fact]
    public void EachModeOffersItsMapsAndPlayLoadsTheOneChosen()
    {
        Assert.Equal(new[] { "Small Arena", "Big Arena", "Double Arena" }, System_Maps.getMapLabelNamesForGameMode(AIGameMode.Arena));
        Assert.Equal(new[] { "Tank Land", "Sky Road" }, System_Maps.getMapLabelNamesForGameMode(AIGameMode.TankAttack));
        Assert.Equal(new[] { "Battle Royale" }, System_Maps.getMapLabelNamesForGameMode(AIGameMode.ZombieTDM));
        // Index 2 is past TankAttack's two maps and gives string.Empty.
        Assert.Equal(string.Empty, System_Maps.getMapSceneNameForGameModeByIndex(AIGameMode.TankAttack, 2));

        // Arena index 2 is its third map, and the log shows its additive scene loaded on frame 2.
        Scene_Play.requestedMapName = System_Maps.getMapSceneNameForGameModeByIndex(AIGameMode.Arena, 2);
        SceneManager.LoadScene("Play");
        Engine.RunFrames(2);
        Assert.Contains("Scene Additive_Arena3 loaded frame=2", log);
    }
}
