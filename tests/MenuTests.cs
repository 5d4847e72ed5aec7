/*
 * Runs the game's menus and play-scene windows end to end under xUnit. Each test loads a scene
 * through SceneManager, builds the objects its additive scenes would hold with Make, advances time
 * with Engine.RunFrame, then checks statics, PlayerPrefs, gold, files and the inherited log.
 * StartMainMenu and StartPlay both call BuildSharedWindows, so notice, loadScreen, settingsUi and
 * goldWindow always point at the windows of the scene started last. xUnit disposes each test's
 * instance, which puts the static match settings and ad time back. RestartHost lets a test check
 * what survives a restart on the same data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game's shell: main menu, match setup, name, customisation, settings, rewards, gold,
// purchases, pause, summaries, saves and debug, each started through its scene.
public class MenuTests : GameTest, IDisposable
{
    /// <summary>
    /// Store product id of the full-version unlock: the tests look for it in the store's failure
    /// log line and pass it to MarkPaid to mark it as paid.
    /// </summary>
    const string FullVersionProduct = "com.example.game.unlock_full_version";

    // The match settings are statics: the next test class starts from the program's own.
    void IDisposable.Dispose()
    {
        // Map and mode match what StartPlay writes, so a later test that reaches Play without the
        // menu sees the same Deathmatch on Ugandan.
        Scene_Play.requestedMapName = "Ugandan";
        Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.Deathmatch;
        Scene_Play.prefs_singleplayer_gamemode_team_id = 0;
        Scene_Play.prefs_singleplayer_opponents_team_a = 0;
        Scene_Play.prefs_singleplayer_opponents_team_b = 0;
        Scene_Play.prefs_singleplayer_gamemode_allow_bazookas = 0;
        // The difficulty static holds an int, hence the cast from the enum.
        Scene_Play.prefs_singleplayer_difficulity = (int)Difficulty.Medium;
        Scene_Play.prefs_singleplayer_bRandomGame = false;
        // The summary tests read a change of this clock from zero as an interstitial having been
        // shown, so it has to start at zero.
        System_Main.LastAdTime = 0f;
        // The inherited cleanup runs last, after every static above is back to its starting value.
        Dispose();
    }

    // An object of the editor's additive scenes: made inactive, its engine-typed fields wired to
    // child objects of their own (as the editor links them), the rest set by the test, then woken.
    static T Make<T>(string name, Action<T> set = null, bool active = true) where T : Component
    {
        // AddComponent on an inactive object defers Awake and OnEnable, so the component sees its
        // wired fields and the values set gave it when the last step wakes it.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        // A RectTransform goes on first, so UI components added afterwards sit on a UI transform.
        go.AddComponent<RectTransform>();
        T c = go.AddComponent<T>();
        // Only public instance fields are visited. Non-public fields keep whatever the component
        // gives them.
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields that already hold something, such as lists from field initialisers, are left
            // as they are.
            if (f.GetValue(c) != null) continue;
            // An array of engine types gets an empty array, so code that loops over it sees zero
            // elements instead of null. The checks below then skip the field, because an array
            // type is neither GameObject nor a Component.
            if (f.FieldType.IsArray && f.FieldType.GetElementType().Assembly == typeof(GameObject).Assembly) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            // Fields of the game's own types, strings and numbers are left for set. This is why
            // game components such as dropdown menus or prefabs are made separately by the
            // callers.
            if (f.FieldType.Assembly != typeof(GameObject).Assembly) continue;
            // Of the engine's types, only GameObject and concrete Component types get a child.
            // Abstract component types are skipped because AddComponent cannot create them.
            if (f.FieldType != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract)) continue;
            // Each wired field gets its own child, named after the field and parented under the
            // new object.
            GameObject child = new GameObject(f.Name);
            child.AddComponent<RectTransform>();
            child.transform.SetParent(go.transform);
            // A GameObject field receives the child itself. A component field receives the
            // component the child already has, or else a newly added one. For example, a Transform
            // field gets the child's RectTransform, while a Button field makes the child add a
            // Button.
            f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)child : child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
        }
        // set runs while the object is still inactive, so everything it assigns is in place before
        // the component's Awake.
        if (set != null) set(c);
        // With active false the object stays asleep until the code under test turns it on, as
        // ChangeActiveContent does with the pages.
        go.SetActive(active);
        return c;
    }

    /// <summary>
    /// Adds count placeholder entries. Dropdown clamps its value to the option range, so with 3
    /// options a value of 2 holds but 5 would become 2. Callers size each dropdown to the largest
    /// index its test sets or stores.
    /// </summary>
    static void Options(Dropdown d, int count)
    {
        List<string> l = new List<string>();
        for (int i = 0; i < count; i++) l.Add("option " + i);
        d.AddOptions(l);
    }

    // The host stops and starts again on the same data folder.
    static void RestartHost()
    {
        // The folder is read before the reset, so the restarted host finds the PlayerPrefs and
        // files the first run wrote there.
        string data = Application.persistentDataPath;
        // Systems are unloaded on both sides of Engine.Reset, and Core.Stop comes last. The next
        // StartMainMenu then loads the systems afresh, although the gold test reads GetGold
        // straight after the restart.
        Core.UnloadAllSystems();
        Engine.Reset(data);
        Core.UnloadAllSystems();
        Core.Stop();
    }

    /// <summary>
    /// Reassigned on every scene start. After a second StartMainMenu or StartPlay they name that
    /// scene's windows, and the earlier ones go with their scene.
    /// </summary>
    UI_Notification notice;
    UI_LoadScreen loadScreen;
    UI_Settings settingsUi;
    UI_GoldWindow goldWindow;

    /// <summary>
    /// Text of the most recent notification. Tests read it straight after the call expected to
    /// raise one, since a later notice overwrites it.
    /// </summary>
    string Notice { get { return notice.txt_text.text; } }

    // The windows both scenes hold: notifications, load screen, settings, gold.
    void BuildSharedWindows()
    {
        // A Button is added to the object of the wired background image. Make wires only the
        // field's own type.
        notice = Make<UI_Notification>("UI_Notification", n => n.img_bg.gameObject.AddComponent<Button>());
        loadScreen = Make<UI_LoadScreen>("UI_LoadScreen");
        settingsUi = Make<UI_Settings>("UI_Settings", s =>
        {
            // Two water qualities, six graphics qualities and four steering modes, so stored
            // values such as graphics quality 4 fit without clamping.
            Options(s.dropdown_waterQuality, 2); Options(s.dropdown_graphicsQuality, 6); Options(s.dropdown_steeringMode, 4);
        });
        // The gold window's inner window starts hidden. IsVisibile is then expected true only
        // after get_gold.
        goldWindow = Make<UI_GoldWindow>("UI_GoldWindow", g => g.window.SetActive(false));
    }

    UI_MainMenu menu;
    Content_Home home;
    Content_Play play;
    Content_Character character;
    Content_JoinGame joinGame;
    Content_Settings settingsPage;
    Dialog_SetPlayername nameDialog;
    Dialog_PlayPrefs playDialog;
    DailyRewardSystem rewards;
    /// <summary>
    /// The customised character. Tests read its meshes, materials and active states to see what a
    /// choice changed.
    /// </summary>
    GameObject presentation;

    // The main menu with its pages, dialogs, the daily rewards (5 days, 10 gold a day more) and
    // the presentation character that GarageController spawns.
    void StartMainMenu()
    {
        // LoadScene completes on the next frame, so a frame is run first. Objects made after it
        // belong to the new scene and are destroyed when it unloads, which tests check with ==
        // null.
        SceneManager.LoadScene("MainMenu"); Engine.RunFrame();
        BuildSharedWindows();
        // The manager's base cloth material is created from a null shader and only given a name.
        Make<CharactersManager>("CharactersManager", m => m.baseClothMat = new Material((Shader)null) { name = "baseClothMat" });
        presentation = PresentationCharacter();
        // Pages start inactive. defaultContent is what the menu shows first, and
        // ChangeActiveContent turns the chosen page on and the previous one off.
        home = Make<Content_Home>("Content_Home", null, false);
        play = Make<Content_Play>("Content_Play", p => Options(p.dropdownBazookas, 3), false);
        character = Make<Content_Character>("Content_Character", c =>
        {
            // The cloth item prefab stays inactive, with an Image added on the bg object Make
            // wired. ClothItem later looks for items of this type under clothViewContentTransf by
            // their title text.
            c.prefab_clothItem = Make<ClothViewItem>("ClothItem", i => i.bg.gameObject.AddComponent<Image>(), false).gameObject;
            // The picker is built active with a RawImage and a link back to the page. The page
            // keeps only its transform, through which PickColour reaches the component.
            c.clothColorPicker = Make<ClothColorPicker>("ClothColorPicker", p => { p.gameObject.AddComponent<RawImage>(); p.content_characters = c; }).transform;
        }, false);
        joinGame = Make<Content_JoinGame>("Content_JoinGame", null, false);
        settingsPage = Make<Content_Settings>("Content_Settings", null, false);
        nameDialog = Make<Dialog_SetPlayername>("Dialog_SetPlayername", null, false);
        // Ten game modes and three bazooka choices. The offline test picks mode 4 and bazooka
        // choice 1.
        playDialog = Make<Dialog_PlayPrefs>("Dialog_PlayPrefs", d => { Options(d.dropdownGamemode, 10); Options(d.dropdownBazookas, 3); }, false);
        List<DailyRewardItem> days = new List<DailyRewardItem>();
        // Days 1 to 5 pay 10, 20, 30, 40 and 50 gold. i is copied into day because a for loop
        // shares one variable among all closures, which would otherwise all see 6.
        for (int i = 1; i <= 5; i++)
        {
            int day = i;
            days.Add(Make<DailyRewardItem>("Day" + i, d => { d.day = day; d.amount = 10 * day; d.gameObject.AddComponent<CanvasGroup>(); }));
        }
        // The reward window starts hidden, and the show_daily_rewards action opens it.
        rewards = Make<DailyRewardSystem>("Dialog_DailyRewards", r => { r.DailyRewards = days.ToArray(); r.window.SetActive(false); });
        // Made last, so every page, dialog and reward it is handed exists, already configured,
        // before it wakes.
        menu = Make<UI_MainMenu>("UI_MainMenu", m =>
        {
            m.defaultContent = home;
            m.dialog_setPlayername = nameDialog.gameObject;
            m.dialog_playerPrefs = playDialog;
            m.dialog_dailyRewards = rewards.gameObject;
        });
        // This frame lets Start run on the woken objects, so the default page and the starting
        // message are in place before a test looks.
        Engine.RunFrame();
    }

    // Two shirts, legs and shoes, all taking colours, a hat category and the full-body skins.
    static GameObject PresentationCharacter()
    {
        // Kept inactive while its parts are attached, then woken once complete.
        GameObject chr = new GameObject("PresentationCharacter");
        chr.SetActive(false);
        CharacterClothes clothes = chr.AddComponent<CharacterClothes>();
        // Four submeshes: shirts A and B, legs A and shoes A. Each has one colourable variation
        // named from type and letter, such as "Shirt B", which the tests find as the item titled
        // "SHIRT B".
        clothes.submeshes = new[] { Submesh(chr, ClothType.Shirt, "A"), Submesh(chr, ClothType.Shirt, "B"), Submesh(chr, ClothType.Legs, "A"), Submesh(chr, ClothType.Shoes, "A") };
        // An empty array, not null, so code looping over bodies finds none.
        clothes.bodies = new CharacterBodyMesh[0];
        clothes.head = new CharacterHeadMesh { highPoly = Mesh(chr, "head"), lowPoly = Mesh(chr, "head_lowPoly") };
        GameObject body = Mesh(chr, "ugandanv2body");
        // The body's first material is the one the skin test reads mainTexture from after a skin
        // is chosen.
        body.GetComponent<SkinnedMeshRenderer>().material = new Material((Shader)null) { name = "KnucklesMat" };
        // Five 1×1 textures. Choosing BLUE is checked to put skins[1] on the body.
        chr.AddComponent<CharacterFullBodySkins>().skins = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
        CharacterAddons addons = chr.AddComponent<CharacterAddons>();
        // One category, Hats. Its first entry is an Addon with no fields set; its second is a
        // colourable Cap on a mesh child named "cap", which the hat test finds under the
        // character.
        addons.cats = new[] { new CharacterAddonCategory { name = "Hats", list = new[] { new Addon(), new Addon { name = "Cap", obj = Mesh(chr, "cap"), supportColors = true } } } };
        chr.SetActive(true);
        return chr;
    }

    static CharacterSubmesh Submesh(GameObject chr, ClothType type, string name)
    {
        // Mesh names join type, letter and quality, such as ShirtB_high and ShirtB_low. The shirt
        // test checks which lowPoly object is active.
        CharacterSubmesh sm = new CharacterSubmesh { clothType = type, highPoly = Mesh(chr, type + name + "_high"), lowPoly = Mesh(chr, type + name + "_low") };
        sm.variations = new[] { new CharacterClothVariation { name = type + " " + name, supportColors = true } };
        return sm;
    }

    static GameObject Mesh(GameObject chr, string name)
    {
        // Each part is a child of the character with its own SkinnedMeshRenderer, whose material
        // colour or texture the tests read.
        GameObject go = new GameObject(name, typeof(SkinnedMeshRenderer));
        go.transform.SetParent(chr.transform);
        return go;
    }

    /// <summary>
    /// Windows of the play scene, reassigned on each StartPlay and destroyed with that scene.
    /// </summary>
    UI_PauseMenu pauseMenu;
    Dialog_DialogFreeGun freeGun;
    UI_GameSummary gameSummary;
    UI_PlayerSummary playerSummary;

    // The play scene with the windows its additive scenes hold (those that block the game's input among them).
    void StartPlay(Action scene = null)
    {
        System_Inventory.eventHandlers.Clear(); // a static list: inventory windows an earlier test left open are in it
        Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.Deathmatch; // as the menu sets it
        Scene_Play.requestedMapName = "Ugandan";
        // Map and mode are set before the load, so the scene starts with them. The frame completes
        // the load before anything is added to it.
        SceneManager.LoadScene("Play"); Engine.RunFrame();
        // scene runs before the windows, so what it creates, such as a camera, canvas or player
        // world, exists when they and the HUD wake.
        if (scene != null) scene();
        BuildSharedWindows();
        // the free-gun dialog's cooldown is a static: an earlier test's run is not this one's
        typeof(Dialog_DialogFreeGun).GetField("lastBoughTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        // Built inactive. The HUD is given it, and the full-version test finds it shown ten frames
        // later.
        freeGun = Make<Dialog_DialogFreeGun>("Dialog_DialogFreeGun", null, false);
        // img_blood is a GameObject field, so Make gave it a bare child, and the Image is added
        // here.
        Make<UI_HUD>("UI_HUD", h => { h.img_blood.AddComponent<Image>(); h.dialog_freeGun = freeGun; });
        // equipmentItems starts as an empty list. The dropdown menu is a game type, which Make
        // does not wire, so it is made separately and left active.
        Make<UI_Inventory>("UI_Inventory", u => { u.equipmentItems = new List<UI_ItemBox>(); u.dropdownMenu = Make<UI_ItemBoxDropdownMenu>("Dropdown"); });
        Make<UI_ItemIcons>("UI_ItemIcons");
        // The crafting box prefab gets a CanvasGroup and stays inactive.
        Make<UI_Crafting>("UI_Crafting", c => c.prefab_ItemBox = Make<UI_ItemBox>("UI_ItemBox", b => b.gameObject.AddComponent<CanvasGroup>(), false).gameObject);
        Make<UI_Trade>("UI_Trade");
        // The extras window starts hidden, and its item prefab stays inactive.
        Make<UI_Extras>("UI_Extras", e => { e.window.SetActive(false); e.prefab_extraItem = Make<UI_ExtrasItem>("UI_ExtrasItem", null, false).gameObject; });
        // The pause window starts hidden. Escape or the pause menu's own actions change it.
        pauseMenu = Make<UI_PauseMenu>("UI_PauseMenu", p => p.window.SetActive(false));
        // Row prefab for the round summary list, with an Image, left inactive.
        GameObject row = Make<UI_GameSummaryListItem>("ListItem", i => i.gameObject.AddComponent<Image>(), false).gameObject;
        gameSummary = Make<UI_GameSummary>("UI_GameSummary", g => g.prefab_playerListItem = row);
        playerSummary = Make<UI_PlayerSummary>("UI_PlayerSummary");
        Make<UI_Interaction>("UI_Interaction");
        // Start runs on everything made above before the test acts.
        Engine.RunFrame();
    }

    // ---- 1. main menu ----

    [Fact]
    public void MainMenuShowsItsDefaultPageThenTheChosenOnesAndTheLastScenesMessageOnce()
    {
        // Set before the scene starts. The menu shows it as a notification and empties it, so a
        // second start would show nothing.
        Scene_MainMenu.startingMessage = "Disconnected from server.";
        StartMainMenu();
        Assert.True(home.gameObject.activeSelf);
        Assert.Equal("Disconnected from server.", Notice);
        Assert.Equal(string.Empty, Scene_MainMenu.startingMessage);

        // Each switch turns the previous page off and the chosen one on. Opening the settings page
        // also shows settingsUi, and leaving it hides it again.
        menu.ChangeActiveContent(play);
        Assert.False(home.gameObject.activeSelf);
        Assert.True(play.gameObject.activeSelf);
        menu.ChangeActiveContent(settingsPage);
        Assert.True(settingsUi.isVisible);
        menu.ChangeActiveContent(character);
        Assert.False(settingsUi.isVisible);
        Assert.Equal("APPAREL", character.txt_clothViewTitle.text);
        menu.ChangeActiveContent(joinGame);
        Assert.False(character.gameObject.activeSelf);
        Assert.True(joinGame.gameObject.activeSelf);
        Engine.RunFrames(2); // its server-list request ends: no master server here

        // Made outside the menu set-up, with its rating window hidden.
        Dialog_Rate rate = Make<Dialog_Rate>("Dialog_Rate", r => r.Window_GameRating.SetActive(false));
        PlayerPrefs.SetString("rated_ver", Application.version); // this version was rated
        // With the stored rated version equal to Application.version, deciding leaves the window
        // hidden.
        rate.DecideToShowRaitingWindow();
        Assert.False(rate.Window_GameRating.activeSelf);
    }

    // ---- 2. single-player setup ----

    [Fact]
    public void PlayPageWritesTheMatchSettingsAndLoadsPlay()
    {
        StartMainMenu();
        menu.ChangeActiveContent(play);
        // The mode is chosen by its enum number. Teams and maps are refreshed for that mode before
        // a team is picked.
        play.dropdownGamemode.value = (int)AIGameMode.TeamDeathMatch;
        play.RefreshTeams(); play.RefreshMap();
        // Team 1 is the blue side.
        play.dropdownTeam.value = 1;
        // Each slider value is followed by its handler call, which passes it on to the page.
        play.sliderTeamACount.value = 5; play.OnSliderTeamAChanged();
        play.sliderTeamBCount.value = 7; play.OnSliderTeamBChanged();
        // Difficulty entry 2 is stored as Difficulty.Hard.
        play.dropdownDiffLvl.value = 2;
        play.dropdownBazookas.value = 2;
        // Play writes every match static, shows the load screen and starts loading Play.
        play.Play();

        Assert.Equal(AIGameMode.TeamDeathMatch, Scene_Play.prefs_singleplayer_gamemode_id);
        Assert.Equal("Ugandan", Scene_Play.requestedMapName);
        Assert.Equal(1, Scene_Play.prefs_singleplayer_gamemode_team_id);
        Assert.Equal(5, Scene_Play.prefs_singleplayer_opponents_team_a);
        Assert.Equal(6, Scene_Play.prefs_singleplayer_opponents_team_b); // the player takes a place among the blues
        Assert.Equal((int)Difficulty.Hard, Scene_Play.prefs_singleplayer_difficulity);
        Assert.Equal(2, Scene_Play.prefs_singleplayer_gamemode_allow_bazookas);
        Assert.False(Scene_Play.prefs_singleplayer_bRandomGame);
        Assert.True(loadScreen.gameObject.activeSelf);
        // Two frames later System_MainPlay is loaded, and the map's additive scene, named
        // "Additive_" plus requestedMapName, has been logged.
        Engine.RunFrames(2);
        Assert.True(Core.IsSystemLoaded(typeof(System_MainPlay)));
        Assert.Contains(log, l => l.StartsWith("Scene Additive_Ugandan loaded"));
    }

    [Fact]
    public void SkyRoadHasNoOpponentsNorALeftoverTeamThePlayDialogAndTheRandomGameSetTheirOwn()
    {
        StartMainMenu();
        menu.ChangeActiveContent(play);
        play.dropdownGamemode.value = (int)AIGameMode.TeamDeathMatch;
        play.RefreshTeams(); play.RefreshMap();
        // The blue team is chosen first. Switching to TankAttack and refreshing teams after the
        // map must not carry it over.
        play.dropdownTeam.value = 1; // blue, then a mode without a choice of team
        play.dropdownGamemode.value = (int)AIGameMode.TankAttack;
        // Maps are refreshed before map 1 is picked; teams are refreshed after, for the new mode.
        play.RefreshMap(); play.dropdownMap.value = 1; play.RefreshTeams();
        play.Play();
        Assert.Equal("TankLand2", Scene_Play.requestedMapName);
        Assert.Equal(0, Scene_Play.prefs_singleplayer_gamemode_team_id); // "Red (You)"
        Assert.Equal(0, Scene_Play.prefs_singleplayer_opponents_team_a + Scene_Play.prefs_singleplayer_opponents_team_b);

        // play_offline opens the play dialog.
        menu.DoAction("play_offline");
        // Dialog entry 4 is stored as ZombieTDM. The handler is called by hand after the value is
        // set.
        playDialog.dropdownGamemode.value = 4; playDialog.OnDropdownGameModeChanged(4);
        playDialog.dropdownTeam.value = 1;
        playDialog.dropdownBazookas.value = 1;
        // A quarter of the opponents slider. The total shown in txt_opponents is split evenly
        // between both teams.
        playDialog.sliderOpponents.value = 0.25f; playDialog.UpdateOpponents(0.25f);
        playDialog.Play();
        Assert.Equal(AIGameMode.ZombieTDM, Scene_Play.prefs_singleplayer_gamemode_id);
        Assert.Equal(1, Scene_Play.prefs_singleplayer_gamemode_team_id);
        Assert.Equal("Ugandan", Scene_Play.requestedMapName);
        Assert.Equal(1, Scene_Play.prefs_singleplayer_gamemode_allow_bazookas);
        Assert.Equal(playDialog.txt_opponents.text, (Scene_Play.prefs_singleplayer_opponents_team_a + Scene_Play.prefs_singleplayer_opponents_team_b).ToString());
        Assert.Equal(Scene_Play.prefs_singleplayer_opponents_team_a, Scene_Play.prefs_singleplayer_opponents_team_b);

        // The random game stores its own mode, a map among that mode's maps and a difficulty from
        // Easy to Hard, then loads Play within a frame.
        menu.DoAction("random_game");
        Assert.True(Scene_Play.prefs_singleplayer_bRandomGame);
        Assert.Contains(Scene_Play.requestedMapName, System_Maps.getMapSceneNamesForGameMode(Scene_Play.prefs_singleplayer_gamemode_id));
        Assert.InRange(Scene_Play.prefs_singleplayer_difficulity, (int)Difficulty.Easy, (int)Difficulty.Hard);
        Engine.RunFrame();
        Assert.True(Core.IsSystemLoaded(typeof(System_MainPlay)));
    }

    // ---- 3. player name ----

    [Fact]
    public void NameChangesForFiveGoldOrAnAdAndAWrongLengthIsRefused()
    {
        StartMainMenu();
        // 7 gold covers one 5-gold change and leaves 2, too few for a second change.
        System_Gold.GiveGold(7);
        // The join page opens the name dialog, which shows the default name.
        joinGame.DoAction("set_playername");
        Assert.Equal("Unknown Bruddah", nameDialog.playername.text);
        nameDialog.playername.text = "Bruddah";
        nameDialog.SaveByGold();
        Assert.Equal(2, System_Gold.GetGold());
        Assert.False(nameDialog.gameObject.activeSelf);
        // The menu's shown name updates on the next frame.
        Engine.RunFrame();
        Assert.Equal("Bruddah", menu.visibleName.text);

        joinGame.DoAction("set_playername");
        // One letter is refused as too short and nineteen characters as too long. Each refusal
        // only raises a notice.
        nameDialog.playername.text = "K";
        nameDialog.SaveByRewardAd();
        Assert.Equal("Too short nickname", Notice);
        nameDialog.playername.text = "Knuckles Knuckles Q";
        nameDialog.SaveByRewardAd();
        Assert.Equal("Too long nickname", Notice);
        // With 2 gold the gold route is refused and the stored name stays "Bruddah". The ad route
        // then saves the new name without touching the gold.
        nameDialog.playername.text = "Knuckles";
        nameDialog.SaveByGold();
        Assert.Equal("Not enough gold!", Notice);
        Assert.Equal("Bruddah", PlayerPrefs.GetString("playername"));
        nameDialog.SaveByRewardAd();
        Assert.Equal("Knuckles", PlayerPrefs.GetString("playername"));
        Assert.Equal(2, System_Gold.GetGold());
    }

    // ---- 4. character customisation ----

    ClothViewItem ClothItem(string title)
    {
        // Returns the first item whose title equals title exactly, or null.
        // GetComponentsInChildren without includeInactive skips inactive items.
        foreach (ClothViewItem i in character.clothViewContentTransf.GetComponentsInChildren<ClothViewItem>())
            if (i.txt_title.text == title) return i;
        return null;
    }

    // A tap near the picker's top-left corner: the fourth of its 16 colours.
    void PickColour()
    {
        ClothColorPicker picker = character.clothColorPicker.GetComponent<ClothColorPicker>();
        // The pointer is put 10 units right of and below the picker's pivot. One frame passes
        // between tap and release, and the result is expected as colour id 3.
        Input.mousePosition = picker.transform.position + new Vector3(10f, -10f, 0f);
        picker.OnTap();
        Engine.RunFrame();
        picker.OnUntap();
    }

    [Fact]
    public void PuttingOnAShirtInAPickedColourTakesFifteenGoldAndIsSaved()
    {
        StartMainMenu();
        // 20 gold: the put_on below leaves 5.
        System_Gold.GiveGold(20);
        menu.ChangeActiveContent(character);
        character.DoAction("show_shirts");
        // Choosing SHIRT B shows its low-poly mesh and hides shirt A's before anything is bought.
        character.OnClothItemSelected(ClothItem("SHIRT B"));
        PickColour();
        List<CharacterClothVariation> shirts = presentation.GetComponent<CharacterClothes>().shirts;
        Assert.False(shirts[0].owner.lowPoly.activeSelf);
        Assert.True(shirts[1].owner.lowPoly.activeSelf); // the low-poly meshes below the top quality
        CharacterClothVariation shirt = shirts[1];
        Assert.Equal(System_Main.ClothColorIdToColor(3), shirt.color);

        // put_on takes the gold and saves the shirt's index and colour id.
        character.DoAction("put_on");
        Assert.Equal(5, System_Gold.GetGold());
        Assert.Equal(1, PlayerPrefs.GetInt("cloth_shirt"));
        Assert.Equal(3, PlayerPrefs.GetInt("cloth_shirt_colorId"));

        RestartHost(); // a later visit: the worn shirt again keeps its colour, then none is worn
        StartMainMenu();
        // 25 on top of the 5 kept makes 30. The two paid put_on calls below bring it to 0.
        System_Gold.GiveGold(25);
        menu.ChangeActiveContent(character);
        character.DoAction("show_shirts");
        character.DoAction("put_on"); // nothing chosen yet: no gold is taken
        Assert.Equal(30, System_Gold.GetGold());
        // Choosing the saved shirt again brings its stored colour with it, since colour id 3 is
        // still saved after this put_on without PickColour.
        character.OnClothItemSelected(ClothItem("SHIRT B"));
        character.DoAction("put_on");
        Assert.Equal(3, PlayerPrefs.GetInt("cloth_shirt_colorId"));
        character.DoAction("show_shirts");
        // NONE hides the shown shirt. Once put on, it is saved as -1.
        character.OnClothItemSelected(ClothItem("NONE"));
        Assert.False(presentation.GetComponent<CharacterClothes>().shirts[1].owner.lowPoly.activeSelf);
        character.DoAction("put_on");
        Assert.Equal(-1, PlayerPrefs.GetInt("cloth_shirt"));
        Assert.Equal(0, System_Gold.GetGold());
    }

    [Fact]
    public void SkinAndHatGoOnOnlyWithEnoughGold()
    {
        StartMainMenu();
        menu.ChangeActiveContent(character);
        // SKINS opens the skin list, and BLUE previews skins[1] on the body's first material.
        character.OnClothItemSelected(ClothItem("SKINS"));
        character.OnClothItemSelected(ClothItem("BLUE"));
        CharacterFullBodySkins skins = presentation.GetComponent<CharacterFullBodySkins>();
        Assert.Same(skins.skins[1], presentation.transform.Find("ugandanv2body").GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture);
        // With no gold, put_on raises the notice and skin_id stays 0.
        character.DoAction("put_on");
        Assert.Equal("Not enough gold!", Notice);
        Assert.Equal(0, PlayerPrefs.GetInt("skin_id"));

        // 30 gold pays for the skin and the coloured cap together, ending at 0.
        System_Gold.GiveGold(30);
        character.DoAction("put_on");
        Assert.Equal(1, PlayerPrefs.GetInt("skin_id"));
        character.OnClothItemSelected(ClothItem("HATS"));
        character.OnClothItemSelected(ClothItem("CAP"));
        PickColour();
        GameObject cap = presentation.transform.Find("cap").gameObject;
        Assert.True(cap.activeSelf);
        Assert.Equal(System_Main.ClothColorIdToColor(3), cap.GetComponent<SkinnedMeshRenderer>().material.color);
        character.DoAction("put_on");
        // addon_0 holds the chosen entry of category 0, and addon_color_0 holds its colour id.
        Assert.Equal(1, PlayerPrefs.GetInt("addon_0"));
        Assert.Equal(3, PlayerPrefs.GetInt("addon_color_0"));
        Assert.Equal(0, System_Gold.GetGold());
    }

    // ---- 5. settings ----

    [Fact]
    public void SettingsReachTheirListenersAndAreKeptAFirstRunGetsTheDefaults()
    {
        // Filled in by the scene callback, which StartPlay runs after the load and before the
        // windows.
        Camera cam = null; CanvasScaler canvas = null; AutoQualityChooserGuard guard = null; Water_Manager water = null; CloudsGen clouds = null;
        StartPlay(() =>
        {
            // Tagged MainCamera so that Camera.main finds it.
            GameObject camObj = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camObj.AddComponent<AutoCameraUpdater>();
            cam = camObj.GetComponent<Camera>();
            canvas = new GameObject("Canvas", typeof(CanvasScaler)).GetComponent<CanvasScaler>();
            canvas.gameObject.AddComponent<AutoCanvasUpdater>();
            guard = Make<AutoQualityChooserGuard>("AutoQualityChooserGuard");
            water = Make<Water_Manager>("Water_Manager");
            clouds = Make<CloudsGen>("CloudsGen");
        });
        // A first run stores the defaults: draw distance 0.3, graphics quality 4 and clouds on.
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("draw_dist"));
        Assert.Equal(4, PlayerPrefs.GetInt("graphics_quality"));
        Assert.Equal(1, PlayerPrefs.GetInt("clouds"));
        // The far clip is 16 + 1008 × draw distance: 16 + 302.4 = 318.4 at 0.3, and 1024 at 1.
        Assert.Equal(16f + 1008f * 0.3f, cam.farClipPlane, 3);
        // The reference resolution is 800×600 at the default GUI scale and 900×700 at 0.5.
        Assert.Equal(new Vector2(800f, 600f), canvas.referenceResolution);
        Assert.False(guard.autoQualityChsr.activeSelf);
        Assert.True(water.water_pro.activeSelf);
        // Clouds on gives 15 objects under the container; off gives none.
        Assert.Equal(15, clouds.container.childCount);
        // The default steering mode binds look X to the full-screen touch axis. Mode 0 moves it to
        // the right half of the screen, with a multiplier of 1 at sensitivity 0.5.
        Assert.Equal("Touch_fullScreen_X", System_InputController.lookX.GetBind("axis2").GetInputName());

        // The pause menu's options action shows settingsUi with the stored values.
        pauseMenu.DoAction("options");
        Assert.True(settingsUi.isVisible);
        Assert.Equal(0.3f, settingsUi.slider_drawDistance.value);
        // Turned on here, so the graphics change below can be seen turning it off.
        guard.autoQualityChsr.SetActive(true);
        settingsUi.OnSliderDrawDistanceChanged(1f);
        settingsUi.OnSliderGUIScaleChanged(0.5f);
        settingsUi.OnDropdownWaterQualityChanged(1);
        settingsUi.OnToggleCloudsValueChanged(false);
        settingsUi.OnDropdownGraphicsQualityChanged(0);
        settingsUi.OnDropdownControllingModeChanged(0);
        settingsUi.OnSliderSensivityChanged(0.5f);
        // The listeners have applied every change by the next frame.
        Engine.RunFrame();
        Assert.Equal(1024f, cam.farClipPlane);
        // Fog ends at 99% of the far clip: 1013.76 at 1024.
        Assert.Equal(1024f * 0.99f, RenderSettings.fogEndDistance, 3);
        Assert.Equal(new Vector2(900f, 700f), canvas.referenceResolution);
        Assert.False(guard.autoQualityChsr.activeSelf);
        Assert.True(water.water_simply.activeSelf);
        Assert.False(water.water_pro.activeSelf);
        Assert.Equal(0, clouds.container.childCount);
        InputBind look = System_InputController.lookX.GetBind("axis2");
        Assert.Equal("Touch_rightScreen_X", look.GetInputName());
        Assert.Equal(1f, look.multipler);

        // After a restart, the settings system reads the stored values back.
        RestartHost();
        StartMainMenu();
        Assert.Equal(1f, System_Settings.singleton.GetDrawDistance());
        Assert.Equal(1, System_Settings.singleton.GetWaterQuality());
        Assert.Equal(0, System_Settings.singleton.GetCloudsState());
        Assert.Equal(0.5f, System_Settings.singleton.GetSenivity());
    }

    // ---- 6. daily reward ----

    [Fact]
    public void DailyRewardGivesTheDaysGoldOnceADay()
    {
        StartMainMenu();
        menu.DoAction("show_daily_rewards");
        Assert.True(rewards.window.activeSelf);
        // Day 1 pays 10. The claim button then turns off and the day gets its checkmark, so a
        // second claim the same day pays nothing.
        rewards.ClaimReward();
        Assert.Equal(10, System_Gold.GetGold());
        Assert.False(rewards.ClaimRwrd.interactable);
        Assert.True(rewards.DailyRewards[0].Checkmark.activeSelf);
        rewards.ClaimReward();
        Assert.Equal(10, System_Gold.GetGold());

        // The day is stored as whole days since DateTime.MinValue: ticks divided by ticks per day.
        PlayerPrefs.SetInt("last_reward_day_month", (int)(DateTime.Today.AddDays(-1).Ticks / TimeSpan.TicksPerDay)); // claimed the day before
        rewards.Show();
        // The next claim is day 2's 20, making 30.
        rewards.ClaimReward();
        Assert.Equal(30, System_Gold.GetGold());
    }

    // ---- 7. gold ----

    [Fact]
    public void GoldIsKeptTheWindowGivesTenForAnAdThenWaitsAPackReachesTheStoreUnpaid()
    {
        StartMainMenu();
        System_Gold.GiveGold(30);
        // 30 − 20 leaves 10. A second 20 is refused with a notice, and nothing is taken.
        Assert.True(System_Gold.TryTakeGold(20));
        Assert.False(System_Gold.TryTakeGold(20));
        Assert.Equal("Not enough gold!", Notice);
        Assert.Equal(10, System_Gold.GetGold());

        menu.DoAction("get_gold");
        Assert.True(goldWindow.IsVisibile());
        // the time of the window's last ad is a static: an earlier test's is not this one's
        typeof(UI_GoldWindow).GetField("lastRewardedAdTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        // The first ad pays 10.
        goldWindow.RequestGoldRewardAd();
        Assert.Equal(20, System_Gold.GetGold());
        // Sixty frames later a second request is refused. The notice gives the wait left, and no
        // gold is added.
        Engine.RunFrames(60);
        goldWindow.RequestGoldRewardAd();
        Assert.StartsWith("The next reward video for FREE GOLD can be displayed in 9", Notice);
        Assert.Equal(20, System_Gold.GetGold());

        // The store declines payment, so the pack is logged as failed and gives no gold.
        UIItemGold pack = new GameObject("GoldPack3").AddComponent<UIItemGold>();
        pack.goldPack = GoldPack.GOLD_PACK_3;
        goldWindow.RequestBuyGoldPack(pack);
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'GOLD_PACK_3', PurchaseFailureReason: PaymentDeclined", log);
        Assert.Equal(20, System_Gold.GetGold());

        // Gold survives the restart.
        RestartHost();
        Assert.Equal(20, System_Gold.GetGold());
    }

    // ---- 8. full version ----

    [Fact]
    public void UnlockAndRestoreReachTheStoreWhichAnswersUnpaidSoAdsAndTheFreeGunRulesStay()
    {
        StartMainMenu();
        // Both the unlock and the restore reach the store. With nothing paid or restored, the full
        // version stays locked.
        menu.UnlockFullVer();
        settingsUi.RestoreIAPs();
        Assert.False(System_Main.IsFullVer());
        Assert.Contains("OnPurchaseFailed: FAIL. Product: '" + FullVersionProduct + "', PurchaseFailureReason: PaymentDeclined", log);
        Assert.Contains("RestorePurchases: no purchases to restore.", log);

        StartPlay();
        // Ten frames let the HUD show the free-gun dialog.
        Engine.RunFrames(10);
        Assert.True(freeGun.IsVisible()); // the HUD offers the free gun
        System_Gold.GiveGold(10);
        // Taking the gun for gold spends the 10 and closes the dialog.
        freeGun.Response_Yes_forGold();
        Assert.False(freeGun.IsVisible());
        Assert.Equal(0, System_Gold.GetGold());
        freeGun.Show(); // within its 6 minutes the gun comes without the dialog
        Assert.False(freeGun.IsVisible());

        // Cleared so that a non-zero value 31 frames after the summary can only come from its
        // interstitial.
        System_Main.LastAdTime = 0f;
        playerSummary.Show(1, 1, 0, "You were killed!", string.Empty);
        Engine.RunFrames(31);
        Assert.NotEqual(0f, System_Main.LastAdTime); // the summary's interstitial was shown
    }

    [Fact]
    public void APaidUnlockFromThePauseMenuStopsInterstitialsAndTheFreeGunDialog()
    {
        StartMainMenu();
        StartPlay();
        // The pack's goldPack keeps its default value, and the product of that name is marked
        // paid.
        UIItemGold pack = new GameObject("GoldPack1").AddComponent<UIItemGold>();
        iaps.singleton.MarkPaid(pack.goldPack.ToString());
        goldWindow.RequestBuyGoldPack(pack); // paid, yet the store wrapper knows no gold pack
        Assert.False(System_Main.IsFullVer());
        Assert.Equal(0, System_Gold.GetGold());
        // With the full-version product marked paid, the pause menu's remove_ads unlocks it.
        iaps.singleton.MarkPaid(FullVersionProduct);
        pauseMenu.DoAction("remove_ads");
        Assert.True(System_Main.IsFullVer());

        // Once unlocked, ten frames bring no free-gun dialog, and LastAdTime stays 0 after the
        // summary.
        Engine.RunFrames(10);
        Assert.False(freeGun.IsVisible());
        System_Main.LastAdTime = 0f;
        playerSummary.Show(1, 1, 0, "You were killed!", string.Empty);
        Engine.RunFrames(31);
        Assert.Equal(0f, System_Main.LastAdTime);
    }

    // ---- 9. pause ----

    [Fact]
    public void PauseStopsTheGameResumeRestartsItMenuAndRestartLoadTheirScenes()
    {
        StartPlay();
        Engine.RunFrames(10);
        // The free-gun dialog opened by the HUD is declined first, so the speed checks start from
        // a running game.
        freeGun.Response_No();
        Engine.RunFrame();
        Assert.Equal(1f, System_Main.gameSpeed);
        // Escape held for one frame opens the pause menu and sets game speed 0. Resume restores 1
        // after a frame.
        Input.PressKey(KeyCode.Escape);
        Engine.RunFrame();
        Input.ReleaseKey(KeyCode.Escape);
        Assert.True(pauseMenu.isVisible);
        Assert.Equal(0f, System_Main.gameSpeed);
        pauseMenu.DoAction("resume");
        Engine.RunFrame();
        Assert.Equal(1f, System_Main.gameSpeed);

        // restart_play shows the load screen. A frame later the old scene's objects are destroyed,
        // so Unity's == null holds, and Play is loaded again.
        pauseMenu.DoAction("restart_play");
        Assert.True(loadScreen.gameObject.activeSelf);
        Engine.RunFrame();
        Assert.True(pauseMenu == null);
        Assert.True(Core.IsSystemLoaded(typeof(System_MainPlay)));

        StartPlay();
        // menu loads the main menu and unloads the play system.
        pauseMenu.DoAction("menu");
        Assert.True(loadScreen.gameObject.activeSelf);
        Engine.RunFrame();
        Assert.True(Core.IsSystemLoaded(typeof(System_MainMenu)));
        Assert.False(Core.IsSystemLoaded(typeof(System_MainPlay)));
    }

    // ---- 10. summaries ----

    [Fact]
    public void RoundEndListsThePlayersAndCountsDownToTheNextRound()
    {
        StartPlay();
        // The players come unsorted. The list shows a header row, then the players by rank, rank 0
        // first.
        gameSummary.OnGameSummaryPlayerListReceived(new[]
        {
            new PlayerSummary { nickname = "Bot", kills = 2, rank = 1 },
            new PlayerSummary { nickname = "Unknown Bruddah", kills = 5, rank = 0, bLocalPlayer = true },
        });
        gameSummary.Show("Round finished");
        // A 15-second timer. After 90 frames the text reads 13. After a further 14 × 60 frames it
        // has run out and Play reloads, destroying the summary.
        gameSummary.StartRoundEndTimer(15f);
        // The title is shown in upper case.
        Assert.Equal("ROUND FINISHED", gameSummary.txt_title.text);
        UI_GameSummaryListItem[] rows = gameSummary.playerListContent.GetComponentsInChildren<UI_GameSummaryListItem>();
        Assert.Equal(new[] { "NICKNAME", "Unknown Bruddah", "Bot" }, Array.ConvertAll(rows, r => r.nickname.text));
        Assert.Equal("5", rows[1].kills.text);
        Engine.RunFrames(90);
        Assert.Equal("NEXT ROUND STARTS IN 13", gameSummary.txt_nextRound.text);
        Engine.RunFrames(14 * 60);
        Assert.True(gameSummary == null);
        Assert.True(Core.IsSystemLoaded(typeof(System_MainPlay)));
    }

    [Fact]
    public void DeathSummaryOffersSpectatingARestartOrTheMenu()
    {
        // PlayerWorld runs as the scene callback and supplies the player's world.
        StartPlay(PlayerWorld);
        // Show takes rank, player count, kills, title and subtitle; here these show as "2/5" and
        // "3".
        playerSummary.Show(2, 5, 3, "You were killed!", "by Bot");
        Assert.True(playerSummary.isVisible);
        Assert.Equal("by Bot", playerSummary.txt_subtitle.text);
        Assert.Equal("2/5", playerSummary.txt_rank.text);
        Assert.Equal("3", playerSummary.txt_kills.text);
        Engine.RunFrame();
        Assert.Equal(1f, System_Main.gameSpeed); // the game goes on behind the player's summary
        // The spectate action hides the summary and enables the main camera's SpectatorCamera.
        playerSummary.DoAction("spectacor");
        Assert.False(playerSummary.isVisible);
        Assert.True(Camera.main.GetComponent<SpectatorCamera>().enabled);

        playerSummary.Show(2, 5, 3, "You were killed!", string.Empty);
        Assert.Equal(string.Empty, playerSummary.txt_subtitle.text);
        // restart reloads Play, and the old summary is destroyed with its scene.
        playerSummary.DoAction("restart");
        Engine.RunFrame();
        Assert.True(playerSummary == null);
        Assert.True(Core.IsSystemLoaded(typeof(System_MainPlay)));

        StartPlay();
        playerSummary.Show(1, 1, 0, "You were killed!", string.Empty);
        // menu from the death summary loads the main menu within a frame.
        playerSummary.DoAction("menu");
        Engine.RunFrame();
        Assert.True(Core.IsSystemLoaded(typeof(System_MainMenu)));
    }

    // ---- 11. saves ----

    BuildSystem buildings;

    // What the play scene's additive scenes hold for a local player: the characters' prefab, a
    // weapon, audio, item pickups, the building system and the save system.
    void PlayerWorld()
    {
        // The character audio prefab is a bare object with an AudioSource.
        Make<AudioManager>("AudioManager", a => a.prefab_chrAudioSrc = new GameObject("ChrAudioSrc", typeof(AudioSource)));
        // One inactive Knuckles prefab with a Skeleton child fills both character slots.
        GameObject knuckles = new GameObject("Knuckles", typeof(Animator));
        knuckles.SetActive(false);
        new GameObject("Skeleton").transform.SetParent(knuckles.transform);
        Make<CharactersManager>("CharactersManager", m => m.characters = new[] { knuckles, knuckles });
        // One inactive AK47 weapon prefab.
        GameObject gun = new GameObject("AK47");
        gun.SetActive(false);
        Weapon ak = gun.AddComponent<Weapon>();
        ak.itemType = ItemType.WP_Ak47;
        Make<WeaponManager>("WeaponManager", w => w.weapons = new[] { ak });
        // An inactive 9mm ammo pickup prefab with a Rigidbody, which ItemManager is given as its
        // only pickup.
        GameObject ammo = new GameObject("Pickup_Ammo9mm", typeof(Rigidbody));
        ammo.SetActive(false);
        ItemPickup ammoPickup = ammo.AddComponent<ItemPickup>();
        ammoPickup.itemType = ItemType.Ammo_9mm;
        Make<ItemManager>("ItemManager", m => m.pickups = new[] { ammoPickup });
        buildings = Make<BuildSystem>("BuildSystem", b =>
        {
            // Every public field whose name starts with prefab_ gets an inactive prefab with a
            // collider, renderer and Buildable: prefab_wall as a Wall, all others as Floor.
            foreach (FieldInfo f in typeof(BuildSystem).GetFields())
                if (f.Name.StartsWith("prefab_"))
                {
                    GameObject pfb = new GameObject(f.Name, typeof(BoxCollider), typeof(MeshRenderer));
                    pfb.SetActive(false);
                    pfb.AddComponent<Buildable>().type = f.Name == "prefab_wall" ? BuildableType.Wall : BuildableType.Floor;
                    f.SetValue(b, pfb);
                }
        });
        // Added with its defaults on an active object, so it wakes at once.
        new GameObject("DataSystem").AddComponent<DataSystem>();
    }

    [Fact]
    public void F9SavesThePlayerInventoryBuildingsAndPickupsF8ReadsThemBack()
    {
        StartPlay(PlayerWorld);
        // Ten frames pass before PlayerCharacter.Singleton is read.
        Engine.RunFrames(10);
        PlayerCharacter player = PlayerCharacter.Singleton;
        player.transform.position = new Vector3(5f, 1f, 7f);
        System_Inventory.singleton.addItem(ItemType.Ammo_9mm, 30, false, false);
        // A wall whose later check is gridX 3, gridZ 4 and rotIndex 1.
        buildings.spawnOnGrid(BuildableType.Wall, 3, 0, 4, 1, true);
        // A pickup of 12 at (2, 0, 2).
        ItemManager.Singleton.instantiateItemPickupAndSetupPhysics(ItemType.Ammo_9mm, new Vector3(2f, 0f, 2f), 12, 1);
        // The count is taken after spawning, whatever it includes, so the check after loading
        // compares like with like.
        int buildCount = buildings.build.Count;
        // F9 held for one frame writes testsave.h in the data folder.
        Input.PressKey(KeyCode.F9); Engine.RunFrame(); Input.ReleaseKey(KeyCode.F9);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "testsave.h")));

        // Everything is undone before loading, so what comes back can only come from the file.
        // Destroy takes effect at the end of the frame, hence the frame before F8.
        player.transform.position = Vector3.zero;
        System_Inventory.singleton.slots.Clear();
        buildings.deleteAllBuildings();
        foreach (ItemPickup p in UnityEngine.Object.FindObjectsOfType<ItemPickup>()) UnityEngine.Object.Destroy(p.gameObject);
        Engine.RunFrame();
        Input.PressKey(KeyCode.F8); Engine.RunFrame(); Input.ReleaseKey(KeyCode.F8);
        // Only x and z are compared.
        Assert.Equal(5f, player.transform.position.x);
        Assert.Equal(7f, player.transform.position.z);
        Assert.Equal(30, System_Inventory.singleton.getItemCount(ItemType.Ammo_9mm));
        Assert.Equal(buildCount, buildings.build.Count);
        Assert.Contains(buildings.build, b => b.type == BuildableType.Wall && b.gridX == 3 && b.gridZ == 4 && b.rotIndex == 1);
        ItemPickup[] pickups = UnityEngine.Object.FindObjectsOfType<ItemPickup>();
        // Exactly one pickup is back, with its count and position.
        Assert.Single(pickups);
        Assert.Equal(12, pickups[0].count);
        Assert.Equal(new Vector3(2f, 0f, 2f), pickups[0].transform.position);
    }

    // ---- 12. debug ----

    // A caller of System_DbgTxt: it gives its line every frame, as the HUD's frame counter does.
    class DbgLine : MonoBehaviour
    {
        /// <summary>
        /// Called every frame. After five frames the test still expects the text to hold this line
        /// just once.
        /// </summary>
        void Update() { System_DbgTxt.AddDbgTxt("FPS: 60"); }
    }

    [Fact]
    public void DebugConsoleShowsTheLogAndDbgTxtShowsItsLines()
    {
        // Set by the scene callback, before the shared windows are built.
        UI_DbgTxt dbg = null;
        VirtualDebugConsole console = null;
        StartPlay(() =>
        {
            dbg = Make<UI_DbgTxt>("UI_DbgTxt");
            GameObject item = Make<VirtualDebugConsoleItem>("VirtualDebugConsoleItem", null, false).gameObject;
            // Both item prefabs are the same inactive object.
            console = Make<VirtualDebugConsole>("VirtualDebugConsole", c => { c.prefab_virtualDebug = item; c.prefab_virtualDebug2 = item; });
        });
        // A plain log goes into content2 and leaves the window closed. An error opens it, lists
        // "Error: boom" in content and is written to log.txt in the data folder.
        Debug.Log("hello console");
        Assert.Contains(console.content2.GetComponentsInChildren<VirtualDebugConsoleItem>(), i => i.txt.text == "hello console");
        Assert.False(console.window.activeSelf);
        Debug.LogError("boom");
        Assert.True(console.window.activeSelf);
        Assert.Contains(console.content.GetComponentsInChildren<VirtualDebugConsoleItem>(), i => i.txt.text.StartsWith("Error: boom"));
        Assert.Contains("logString=boom", File.ReadAllText(Path.Combine(Application.persistentDataPath, "log.txt")));
        // togleshow closes the window again.
        console.togleshow();
        Assert.False(console.window.activeSelf);

        // After five frames the text holds the line once, so lines added each frame do not pile
        // up.
        new GameObject("FpsCounter").AddComponent<DbgLine>();
        Engine.RunFrames(5);
        Assert.Equal("FPS: 60\n", dbg.txt_dbg.text);
        // The menu action and one frame unload Play, destroying its objects before the next log
        // call.
        pauseMenu.DoAction("menu");
        Engine.RunFrame();
        Debug.Log("in the menu"); // the console went with its scene
    }
}
