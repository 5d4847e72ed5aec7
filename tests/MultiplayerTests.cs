/*
 * Drives the game client's online flow against game servers run in-process on loopback. Each test
 * starts servers with named rooms and points the client's master port at them by reflection. It
 * then builds the objects the editor's scenes would supply for the menu or play scene, and runs
 * engine frames until the client reaches the awaited state. Bot speaks the wire protocol itself as
 * a second player: it sends position states carrying queued events, and reads back
 * acknowledgements and the ids of the other players. NetGame's singleton and state are static and
 * shared by all tests, so the constructor and Dispose both reset them to offline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using LoopbackGameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Online play against the server stand-in (stubs/GameServer), started in-process on free
// loopback ports: room list, quick play, joining a room, playing with a second player, leaving.
public class MultiplayerTests : GameTest, IDisposable
{
    /// <summary>
    /// Null until StartServers runs. Dispose stops the servers only when they were started, so a
    /// test may start them late (after checking a missing server) or never.
    /// </summary>
    Servers servers;

    // The client's connection is static: each test starts, and leaves, it offline.
    public MultiplayerTests() { Offline(); }

    /// <summary>
    /// Replaces the singleton before setting the state, so no player list or local player from an
    /// earlier test's connection carries over.
    /// </summary>
    static void Offline()
    {
        NetGame.Singleton = new NetGame();
        NetGame.state = NetGameState.Offline;
    }

    /// <summary>
    /// Stops the servers, restores the master port to 12345, and resets the connection to offline.
    /// Because this is an explicit interface implementation, the plain Dispose() call at the end
    /// cannot resolve to this method, so it does not recurse.
    /// </summary>
    void IDisposable.Dispose()
    {
        if (servers != null) servers.Stop();
        SetMasterPort(12345);
        Offline();
        Dispose();
    }

    // The servers on free ports; the client's master port setting points at them. Players fall
    // silent only when a test says so (a slow machine may pause the test's second player).
    void StartServers(params string[] rooms)
    {
        // The first argument is 0, so the servers take free ports. Each room string gives the
        // name, then the map (quick play into "Alpha,Dropout,8,0" requests map "Dropout"), then
        // the most players (shown as 0/8).
        servers = new Servers(0, rooms);
        // The long timeout keeps a player from being dropped when frames run slowly. Tests that
        // need a drop lower it on the room afterwards.
        servers.rooms.ForEach(r => r.PlayerTimeout = 60);
        SetMasterPort(servers.master.Port);
    }

    static void SetMasterPort(int port)
    {
        // NetworkSettings is found by name in the client's assembly, and its static MASTER_PORT
        // field is overwritten; the null target is what a static field needs. If the type were
        // missing, GetType would return null and this line would throw.
        typeof(NetGame).Assembly.GetType("NetworkSettings").GetField("MASTER_PORT").SetValue(null, port);
    }

    // Runs frames (the servers answer on their own threads) until the condition holds.
    static void RunUntil(Func<bool> done, string what)
    {
        // The deadline is wall-clock time, not frames, so a slow machine gets fewer frames but the
        // same ten seconds.
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            // Fails inside the loop, so the message names the state that never came.
            Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
            Engine.RunFrame();
            // Yields a millisecond each frame so the server threads can answer between frames.
            Thread.Sleep(1);
        }
    }

    // An object of the editor's scenes: made inactive, each reference (arrays get one) wired to a
    // child object of its own (the game's own parts hidden, as windows wait hidden), the test's
    // settings applied, then woken.
    static T Make<T>(string name, Action<T> set = null, bool active = true) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // Unity delays Awake and OnEnable of components added to an inactive object until it is
        // activated, so the fields are wired before the component's own code sees them.
        go.SetActive(false);
        T c = go.AddComponent<T>();
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object v = f.GetValue(c);
            // Skips a field that already holds a live engine object or a non-empty array from the
            // component's initializer. Unity's overloaded != also counts a destroyed object as
            // null, so that field is refilled.
            if ((v is UnityEngine.Object o && o != null) || (v is Array a0 && a0.Length > 0)) continue;
            Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            // Only GameObject fields and concrete Component types are wired; strings, numbers and
            // abstract component types keep their defaults.
            if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)) continue;
            GameObject child = new GameObject(f.Name, typeof(RectTransform));
            child.transform.SetParent(go.transform);
            // A child for a type from outside GameObject's own assembly is left inactive, so that
            // script's Awake never runs. GameObject fields and core engine components stay active.
            if (t.Assembly != typeof(GameObject).Assembly) child.SetActive(false);
            // The child already has a RectTransform, so GetComponent is tried first: a Transform
            // or RectTransform field gets that one instead of a second AddComponent.
            v = t == typeof(GameObject) ? (object)child : child.GetComponent(t) ?? child.AddComponent(t);
            // An array field gets a one-element array of that child, e.g. a Text[] field becomes {
            // child's Text }.
            if (f.FieldType.IsArray) { Array a = Array.CreateInstance(t, 1); a.SetValue(v, 0); v = a; }
            f.SetValue(c, v);
        }
        // Runs before activation, so the test's settings are in place when Awake runs.
        if (set != null) set(c);
        // Passing active false keeps the object as an inactive template or page, as done for
        // Bandage, SummaryItem and Content_JoinGame.
        go.SetActive(active);
        return c;
    }

    // What the editor's additive scenes of the play scene hold, built once "Play" has loaded:
    // the characters' prefab, weapons, items, the HUD with its kill feed, notices, summaries.
    void BuildPlayScene()
    {
        Make<AudioManager>("AudioManager", a => a.prefab_chrAudioSrc = new GameObject("ChrAudio", typeof(AudioSource)));
        GameObject gun = new GameObject("AK47");
        gun.SetActive(false);
        Weapon ak = gun.AddComponent<Weapon>();
        ak.itemType = ItemType.WP_Ak47;
        // The weapon list holds a single inactive AK47 with its item type set.
        Make<WeaponManager>("WeaponManager", w => w.weapons = new[] { ak });
        GameObject body = new GameObject("Knubles", typeof(Animator));
        body.SetActive(false);
        new GameObject("Skeleton").transform.SetParent(body.transform);
        // Both entries of the characters array refer to the same inactive template, which has an
        // Animator and a "Skeleton" child.
        Make<CharactersManager>("CharactersManager", m => m.characters = new[] { body, body });
        // The pickup stays inactive and serves only as ItemManager's template.
        ItemPickup bandage = Make<ItemPickup>("Bandage", p => p.itemType = ItemType.Bandage, false);
        Make<ItemManager>("ItemManager", i => i.pickups = new[] { bandage });
        // Kept in a field so tests can read the notice text. The Button goes on the child that
        // Make created for img_bg.
        notice = Make<UI_Notification>("UI_Notification", n => n.img_bg.gameObject.AddComponent<Button>());
        Make<UI_LoadScreen>("UI_LoadScreen");
        Make<UI_HUD>("UI_HUD", h => h.img_blood.AddComponent<Image>());
        Make<UI_DbgTxt>("UI_DbgTxt");
        Make<UI_FastNotifcations>("FastNotifications", n => n.Prefab_NewItem = NotifPrefab());
        Make<UI_FastKillNotifications>("FastKillNotifications", n => n.Prefab_NewItem = NotifPrefab());
        Make<UI_Inventory>("UI_Inventory"); Make<UI_Crafting>("UI_Crafting"); Make<UI_Trade>("UI_Trade"); Make<UI_Extras>("UI_Extras");
        Make<UI_PauseMenu>("UI_PauseMenu", m => m.window.SetActive(false)); Make<UI_Settings>("UI_Settings"); Make<UI_GoldWindow>("UI_GoldWindow", g => g.window.SetActive(false));
        // An inactive row template for the game summary, with an Image added after wiring.
        GameObject summaryItem = Make<UI_GameSummaryListItem>("SummaryItem", null, false).gameObject;
        summaryItem.AddComponent<Image>();
        Make<UI_GameSummary>("UI_GameSummary", g => g.prefab_playerListItem = summaryItem);
        Make<UI_PlayerSummary>("UI_PlayerSummary"); Make<UI_Interaction>("UI_Interaction");
        Make<AirDropManager>("AirDropManager");
        // The collider is 2000×1×2000 and centred at (500, -0.5, 500), so its top is at height 0
        // over x and z from -500 to 1500. The bots' positions near (520, 30, 530) lie above it.
        Make<BoxCollider>("Ground", g => { g.size = new Vector3(2000, 1, 2000); g.transform.position = new Vector3(500, -0.5f, 500); });
        // One frame lets Start run on everything built above.
        Engine.RunFrame();
    }

    static GameObject NotifPrefab()
    {
        // An inactive template: leftText sits on the object itself and rightText on its child
        // "Right". KillFeed reads only leftText.
        GameObject p = new GameObject("Notif", typeof(RectTransform), typeof(CanvasGroup));
        p.SetActive(false);
        UI_FastNotif n = p.AddComponent<UI_FastNotif>();
        n.leftText = p.AddComponent<Text>();
        n.rightText = new GameObject("Right").AddComponent<Text>();
        n.rightText.transform.SetParent(p.transform);
        return p;
    }

    // From the menu's quick play into the match: the play scene built, the player spawned and playing.
    Character PlayOnline()
    {
        StartMenu();
        menu.DoAction("quick_game");
        // Building waits for the scene switch. Objects made while MainMenu is still active would
        // belong to that scene and be destroyed with it.
        RunUntil(() => SceneManager.GetActiveScene().name == "Play", "the play scene");
        BuildPlayScene();
        // The client reaches Playing only after the play scene's objects exist; before that it
        // stays in Spawning.
        RunUntil(() => NetGame.state == NetGameState.Playing, "playing");
        Engine.RunFrames(10);
        System_HUD.singleton.uiHud.dialog_freeGun.Response_No(); // the player declines the free gun the HUD offers
        // The character the client spawned for this player.
        return NetGame.Singleton.localPlayer;
    }

    // What our shot that hits another character calls (Character.cs:925).
    static void ShotHits(Character me, Character other, int damage)
    {
        // Calls the private instance handler by reflection with (attacker, target, damage).
        typeof(NetGame).GetMethod("onCharacterHitCharacter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(NetGame.Singleton, new object[] { me, other, damage });
    }

    static string KillFeed()
    {
        string s = "";
        // GetComponentsInChildren skips inactive objects by default, so hidden templates add
        // nothing. The result is "" until a kill notice is shown.
        foreach (UI_FastNotif n in System_HUD.singleton.ui_fastKillNotifications.GetComponentsInChildren<UI_FastNotif>()) s += n.leftText.text;
        return s;
    }

    UI_MainMenu menu;
    Content_JoinGame joinPage;
    UI_Notification notice;

    void StartMenu()
    {
        SceneManager.LoadScene("MainMenu"); Engine.RunFrame();
        BuildMenu();
    }

    // What the menu's additive scene holds, its join page shown (as the "join game" button shows it).
    void BuildMenu()
    {
        // Reassigned on every menu build, so after returning from play, notice refers to the new
        // scene's object.
        notice = Make<UI_Notification>("UI_Notification", n => n.img_bg.gameObject.AddComponent<Button>());
        Make<UI_LoadScreen>("UI_LoadScreen");
        GameObject item = new GameObject("ServerListItem");
        item.SetActive(false);
        // The inactive list-item template, whose title is a Text on the same object.
        item.AddComponent<UI_ServerItem>().title = item.AddComponent<Text>();
        // Built inactive; the menu shows it as its default content.
        joinPage = Make<Content_JoinGame>("Content_JoinGame", j => j.prefab_ServerListItem = item, false);
        menu = Make<UI_MainMenu>("UI_MainMenu", m => m.defaultContent = joinPage);
        Engine.RunFrame();
    }

    List<UI_ServerItem> ListedRooms()
    {
        // Only active items count, so the inactive template is not taken for a room.
        return new List<UI_ServerItem>(joinPage.serverListContent.GetComponentsInChildren<UI_ServerItem>());
    }

    [Fact]
    public void JoinPageListsTheServersRooms()
    {
        StartServers("Alpha,Ugandan,8,0", "Beta,Maze,4,0");
        StartMenu();

        RunUntil(() => ListedRooms().Count == 2, "the room list");
        List<UI_ServerItem> items = ListedRooms();
        // Each title holds the room name and ends with the room's most players: Alpha has 8 and
        // Beta 4.
        Assert.Equal("0 Alpha 0 8", items[0].title.text);
        Assert.Equal("0 Beta 0 4", items[1].title.text);
        // The listed entry carries the port the client will join, here Beta's.
        Assert.Equal(servers.rooms[1].Port, items[1].serverInfo.port);
    }

    [Fact]
    public void TheTestMenusRefreshShowsTheRoomsAsTheyAreNow()
    {
        StartServers("Alpha,Ugandan,8,0");
        MultiiTest m = Make<MultiiTest>("MultiiTest");
        Engine.RunFrame();

        m.onButtonRefreshList();
        // One line per room, in the form "name map players/most", each ending with a newline.
        RunUntil(() => m.txtList.text == "Alpha Ugandan 0/8" + Environment.NewLine, "the room list");
        // The Bot's constructor joins the room, so the next refresh shows 1/8.
        new Bot(servers.rooms[0].Port, "Bot");
        m.onButtonRefreshList();
        RunUntil(() => m.txtList.text == "Alpha Ugandan 1/8" + Environment.NewLine, "the refreshed list");
    }

    [Fact]
    public void QuickPlaySendsThePlayerToARoomAndLoadsItsMap()
    {
        StartServers("Alpha,Dropout,8,0");
        StartMenu();

        menu.DoAction("quick_game");
        // The looking-for-game panel appears during the DoAction call itself, before any frame
        // runs.
        Assert.True(menu.lookingGame.activeSelf);
        RunUntil(() => SceneManager.GetActiveScene().name == "Play", "the play scene");
        Assert.Equal("Dropout", Scene_Play.requestedMapName);
        // With the play scene not yet built, the client waits in Spawning while the server already
        // counts the player.
        Assert.Equal(NetGameState.Spawning, NetGame.state);
        Assert.Equal(1, servers.rooms[0].PlayerCount);
    }

    [Fact]
    public void JoiningAListedRoomConnectsToThatRoom()
    {
        StartServers("Alpha,Ugandan,8,0", "Beta,Maze,4,0");
        StartMenu();
        RunUntil(() => ListedRooms().Count == 2, "the room list");

        // Clicking the second item joins Beta, not the first room listed.
        ListedRooms()[1].OnClick();
        Assert.True(menu.screen_multiplayerConnectingWindow.activeSelf);
        RunUntil(() => SceneManager.GetActiveScene().name == "Play", "the play scene");
        Assert.Equal("Maze", Scene_Play.requestedMapName);
        Assert.Equal(0, servers.rooms[0].PlayerCount);
        Assert.Equal(1, servers.rooms[1].PlayerCount);
    }

    [Fact]
    public void PlayingOnlineShowsASecondPlayerThatMovesIsHitAndLeaves()
    {
        StartServers("Alpha,Ugandan,8,0");
        Character me = PlayOnline();
        Bot bot = new Bot(servers.rooms[0].Port, "Bot");
        // A first state gives the client the bot's position.
        bot.State(new Vector3(520, 30, 530));

        RunUntil(() => NetGame.Singleton.netPlayers.Count == 1, "the second player");
        NetPlayer other = NetGame.Singleton.netPlayers[0];
        // The local character keeps the PlayerCharacter; the remote one has none.
        Assert.Same(me.GetComponent<PlayerCharacter>(), PlayerCharacter.Singleton);
        Assert.Null(other.GetComponent<PlayerCharacter>());
        Assert.Equal(new Vector3(520, 30, 530), other.transform.position);

        bot.State(new Vector3(522, 30, 530));
        RunUntil(() => other.transform.position == new Vector3(522, 30, 530), "the second player moving");

        ShotHits(me, other.ch, 60);
        // The hit goes through the server and comes back: 100 health minus 60 leaves 40.
        RunUntil(() => other.ch.health == 40, "the hit coming back");
        // A second hit of 60 against 40 health kills; the asserted health afterwards is 0, not
        // -20.
        ShotHits(me, other.ch, 60);
        RunUntil(() => KillFeed() != "", "the kill feed");
        Assert.Equal("UNKNOWN BRUDDAH killed BOT with FISTS", KillFeed());
        Assert.Equal(0, other.ch.health);

        // Event type 1 carries the target's id as the bot saw it (the only other player) and 30
        // damage, so our 100 health becomes 70.
        bot.State(new Vector3(522, 30, 530), Bot.Event(1, w => { w.Write((short)bot.Seen[0]); w.Write((byte)30); }));
        RunUntil(() => me.health == 70, "its hit on us");

        // The bot sends nothing more, so with a two-unit timeout the server drops it. The check
        // other == null relies on Unity's equality for the destroyed object.
        servers.rooms[0].PlayerTimeout = 2; // the second player falls silent: it has left
        RunUntil(() => NetGame.Singleton.netPlayers.Count == 0 && other == null, "the second player gone");
    }

    [Fact]
    public void KilledOnlineThePlayerAsksForARespawnAndComesBackAtTheServersTeleport()
    {
        StartServers("Alpha,Ugandan,8,0");
        Character me = PlayOnline();
        Bot bot = new Bot(servers.rooms[0].Port, "Bot");
        Vector3 at = new Vector3(520, 30, 530);
        // States are sent until the server's reply lists one other player, so Seen[0] exists
        // before the event below uses it.
        RunUntil(() => { bot.State(at); return bot.Seen.Count == 1; }, "the bot seeing us");

        // 100 damage is enough to kill, and the character is disabled while dead.
        bot.State(at, Bot.Event(1, w => { w.Write((short)bot.Seen[0]); w.Write((byte)100); }));
        RunUntil(() => !me.enabled, "our death");
        Assert.Equal(0, me.health);
        RunUntil(() => me.enabled, "the respawn");
        Assert.Equal(100, me.health);
        Assert.InRange(me.transform.position.x, 500, 550); // where the server's teleport puts us
        Assert.InRange(me.transform.position.z, 500, 550);
    }

    [Fact]
    public void QuickPlayReportsAMissingServerAndStopsWhenCancelled()
    {
        StartMenu(); // no server: nothing listens on the master port
        menu.DoAction("quick_game");
        RunUntil(() => menu.txt_lookingGameTxt.text == "Cannot connect to server. Please try again later.", "the report");
        menu.DoAction("cancel_looking_game");
        Assert.False(menu.lookingGame.activeSelf);

        StartServers("Alpha,Ugandan,8,0");
        // Cancelling right after starting the search must stop the join: thirty frames later the
        // client is still offline and the room still empty.
        menu.DoAction("quick_game");
        menu.DoAction("cancel_looking_game");
        Assert.False(menu.lookingGame.activeSelf);
        Engine.RunFrames(30);
        Assert.Equal(NetGameState.Offline, NetGame.state);
        Assert.Equal(0, servers.rooms[0].PlayerCount);
    }

    [Fact]
    public void LeavingThroughThePauseMenuReturnsToTheMenuAndTheServerDropsThePlayer()
    {
        StartServers("Alpha,Ugandan,8,0");
        PlayOnline();
        // The short timeout lets the server drop the player soon after the client stops sending.
        servers.rooms[0].PlayerTimeout = 1;

        System_PauseMenu.singleton.ui_pauseMenu.DoAction("menu");
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", "the main menu");
        Assert.Equal(NetGameState.Offline, NetGame.state);
        RunUntil(() => servers.rooms[0].PlayerCount == 0, "the server dropping the player");
    }

    [Fact]
    public void AKickFromTheServerReturnsToTheMenuWithItsMessage()
    {
        StartServers("Alpha,Ugandan,8,0");
        PlayOnline();

        servers.rooms[0].CommandKick(1, "Round over.");
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", "the main menu");
        Assert.Equal(NetGameState.Offline, NetGame.state);
        // Back in the menu, a new notice is built and one frame lets it show the message. The text
        // is a fixed message, not the reason passed with the kick.
        BuildMenu();
        Engine.RunFrame();
        Assert.Equal("Disconnected from server.", notice.txt_text.text);
    }

    [Fact]
    public void TheServersTeleportMessageSupplyDropAndRoundEndActInTheGame()
    {
        StartServers("Alpha,Ugandan,8,0");
        Character me = PlayOnline();
        GameRoom room = servers.rooms[0];

        room.CommandTeleport(1, 560, 40, 570);
        room.CommandMessage("The zone is closing");
        room.CommandSupplyDrop(12, 100, 520, 0, 530);
        RunUntil(() => notice.txt_text.text == "The zone is closing", "the message");
        // Only x and z are compared, since after the teleport the character may fall.
        Assert.Equal(new Vector2(560, 570), new Vector2(me.transform.position.x, me.transform.position.z));
        RunUntil(() => (room.players[0].flags & 32) != 0, "the respawn flag the others see");
        // FindObjectsOfTypeAll also finds inactive objects.
        Assert.Contains(Resources.FindObjectsOfTypeAll<AirDropPlane>(), a => a.boxID == 12 && a.startTime == 100);

        room.CommandEndRound();
        UI_GameSummary summary = System_GameSummary.singleton.ui_gameSummary;
        RunUntil(() => summary.isVisible, "the round summary");
        Assert.Equal("ROUND FINISHED", summary.txt_title.text);
        UI_GameSummaryListItem[] rows = summary.playerListContent.GetComponentsInChildren<UI_GameSummaryListItem>();
        // The first row is the header row, so the only player is the second row and ranks #1.
        Assert.Equal(new[] { "NICKNAME", "Unknown Bruddah" }, Array.ConvertAll(rows, r => r.nickname.text));
        Assert.Equal("#1", rows[1].rank.text);
    }

    [Fact]
    public void ItemsDoorsAndChestsActThroughTheServer()
    {
        StartServers("Alpha,Ugandan,8,0");
        PlayOnline();
        Door door = Make<Door>("Door", d => { d.netDoorID = 4; d.gameObject.AddComponent<MeshRenderer>(); });
        BoxOfItems chest = Make<BoxOfItems>("Chest", b => b.netBoxID = 9);
        Bot bot = new Bot(servers.rooms[0].Port, "Bot");
        Vector3 at = new Vector3(520, 30, 530);

        // One state carries three events. Type 8 makes a pickup (its count of 3, the bandage type,
        // then the position 521, 30, 531); type 6 names door 4; type 11 gives chest 9 a stack of 2
        // bandages.
        bot.State(at, Bot.Event(8, w => { w.Write((ushort)3); w.Write((byte)ItemType.Bandage); w.Write(521f); w.Write(30f); w.Write(531f); }),
            Bot.Event(6, w => w.Write((ushort)4)),
            Bot.Event(11, w => { w.Write((ushort)9); w.Write((byte)ItemType.Bandage); w.Write((ushort)2); }));
        RunUntil(() => ItemPickup.netItems.Exists(p => p != null && p.count == 3) && !door.isClosed(), "the item and the door");
        ItemPickup item = ItemPickup.netItems.Find(p => p != null && p.count == 3);
        Assert.Equal(new Vector2(521, 531), new Vector2(item.transform.position.x, item.transform.position.z)); // then it falls

        // Event 3 with the pickup's id hides the item.
        bot.State(at, Bot.Event(3, w => w.Write((ushort)item.netPickupID)));
        RunUntil(() => !item.gameObject.activeSelf, "the item taken");
        // Event 4 with the same id brings the item back at a new position.
        bot.State(at, Bot.Event(4, w => { w.Write((ushort)item.netPickupID); w.Write(510f); w.Write(30f); w.Write(512f); }));
        RunUntil(() => item.gameObject.activeSelf, "the item dropped");
        Assert.Equal(new Vector2(510, 512), new Vector2(item.transform.position.x, item.transform.position.z));

        // The chest's contents arrive from the server only after the local player interacts with
        // it.
        chest.OnLocalPlayerInteraction();
        RunUntil(() => chest.items.Count == 1, "the chest's contents");
        Assert.Equal(2, chest.items[0].count);
        // Taking both bandages empties the chest and moves them into the inventory.
        chest.tryTakeItem(chest.items[0], ItemType.Bandage, 2);
        RunUntil(() => System_Inventory.singleton.getItemCount(ItemType.Bandage) == 2 && chest.items.Count == 0, "the bandages taken");
    }
}

// A second player of the test's own: its packets on loopback, as the game's client sends them.
class Bot
{
    /// <summary>
    /// Binds loopback port 0, so the system picks a free local port.
    /// </summary>
    readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
    readonly IPEndPoint server;
    readonly List<byte[]> events = new List<byte[]>();
    /// <summary>
    /// firstEvent is the sequence number of events[0] and starts at 1. serverEventsAcked is the
    /// number of the last server event seen, sent back with each state.
    /// </summary>
    int firstEvent = 1, serverEventsAcked;
    /// <summary>
    /// Set from the join reply and sent as a short in every state.
    /// </summary>
    public int id;
    public List<int> Seen = new List<int>(); // the ids of the other players in the last game state

    public Bot(int port, string name)
    {
        server = new IPEndPoint(IPAddress.Loopback, port);
        // A missing reply throws after two seconds instead of hanging the test.
        udp.Client.ReceiveTimeout = 2000;
        // The join packet (type 1): the name, four "bot" strings, and fixed zero fields around
        // them.
        BinaryWriter w = Wire.Begin(1);
        w.Write(7); Wire.WriteStr(w, name); w.Write(new byte[4]);
        for (int i = 0; i < 4; i++) Wire.WriteStr(w, "bot");
        w.Write((byte)0); w.Write(0); w.Write(0);
        Send(w);
        // Blocks for the reply: a string is skipped, then the id the server gives this player is
        // read.
        BinaryReader r = Receive();
        Wire.ReadStr(r);
        id = r.ReadUInt16();
    }

    public static byte[] Event(byte type, Action<BinaryWriter> payload)
    {
        BinaryWriter w = new BinaryWriter(new MemoryStream());
        // An event is its type byte followed by its payload, exactly as the payload writes it.
        w.Write(type);
        payload(w);
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    // Sends a state with the events not yet acknowledged (and the new ones), after reading what came.
    public void State(Vector3 p, params byte[][] newEvents)
    {
        while (udp.Available > 0) Read(Receive());
        // New events are queued behind the ones not yet acknowledged, and all of them are sent
        // again each state until the server acknowledges them.
        events.AddRange(newEvents);
        BinaryWriter w = Wire.Begin(2);
        w.Write(7); w.Write((short)id);
        w.Write((byte)events.Count);
        // The sequence number of the first event is written only when there are events.
        if (events.Count > 0) w.Write((short)firstEvent);
        foreach (byte[] e in events) w.Write(e);
        w.Write(p.x); w.Write(p.y); w.Write(p.z);
        w.Write(new byte[4]);
        w.Write((ushort)serverEventsAcked);
        Send(w);
        // The pause gives the server time to reply, so Seen reflects this state once the replies
        // are read.
        Thread.Sleep(20);
        while (udp.Available > 0) Read(Receive());
    }

    void Read(BinaryReader r)
    {
        r.ReadUInt16();
        // Events up to this number have been received by the server. For example, with firstEvent
        // 1, two queued events and acked 2, both are removed and firstEvent becomes 3.
        int acked = r.ReadUInt16();
        for (; firstEvent <= acked && events.Count > 0; firstEvent++) events.RemoveAt(0);
        r.ReadByte();
        Seen.Clear();
        // Each listed player is a ushort id followed by 11 bytes that are skipped.
        for (int n = r.ReadByte(), i = 0; i < n; i++) { Seen.Add(r.ReadUInt16()); r.ReadBytes(11); }
        int count = r.ReadByte();
        // The number of the last server event in this packet is the first number plus the count
        // minus 1, e.g. first 5 with count 3 gives 7. The event bodies are not read.
        if (count > 0) serverEventsAcked = r.ReadInt16() + count - 1;
    }

    void Send(BinaryWriter w)
    {
        // Wire.End turns the writer into the packet bytes to send.
        byte[] b = Wire.End(w);
        udp.Send(b, b.Length, server);
    }

    BinaryReader Receive()
    {
        IPEndPoint from = null;
        // Blocks until a datagram arrives or ReceiveTimeout throws.
        byte[] b = udp.Receive(ref from);
        return Wire.Open(b, b.Length);
    }
}
