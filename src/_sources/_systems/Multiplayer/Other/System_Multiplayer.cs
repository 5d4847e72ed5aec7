/*
 * Runs the client side of the master-server exchange. Two short-lived TCP request objects do the
 * work: one fetches the room list and one waits for a quick-play assignment. OnUpdate polls each
 * of them every frame until its state becomes Ready or Error, then closes and clears it. A fetched
 * room list goes to every registered multiplayer listener, while a quick-play assignment becomes a
 * ServerInfo handed to NetGame.Singleton.BeginConnect. The static request fields double as guards,
 * so at most one request of each kind exists at a time. Load must run before any listener is
 * triggered, because it creates eventHandlers.
 */
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

public class System_Multiplayer : ISystem
{
    public static SystemGroup __group = SystemGroup.Engine;
    public static bool __isSupportingSceneChanging = true;
    public static EventHandlers<IListener_Multiplayer> eventHandlers;

    /// <summary>
    /// Null means no room-list request is in flight. RequestServerList refuses to start a second
    /// one while this is set, and OnUpdate nulls it once the request is closed.
    /// </summary>
    private static TCPRequestGetRoomsList req_getServers;
    private static TCPRequestWaitingForServer req_waitingForServer;
    /// <summary>
    /// Seconds spent in the current quick-play search. It is reset when a search starts and grows
    /// by Time.deltaTime only while req_waitingForServer exists.
    /// </summary>
    private static float gameSearchTime;

    /// <summary>
    /// Calls each listener in registration order. This depends on Load having created
    /// eventHandlers; before Load or after Unload the collection is null.
    /// </summary>
    public static void Trigger_OnServerListFetched(ServerInfo[] list)
    {
        for (int i = 0; i < eventHandlers.Count; i++)
        {
            eventHandlers[i].OnMultiplayerServerListFetched(list);
        }
    }

    public static void Trigger_OnMultiplayerServerConnectionRequestResult(MultiplayerConnectionRequestResult result, ServerInfo server)
    {
        for (int i = 0; i < eventHandlers.Count; i++)
        {
            eventHandlers[i].OnMultiplayerServerConnectionRequestResult(result, server);
        }
    }

    // start waiting for server assign (QUICK PLAY)
    public static void StartWaitingForServerAssign()
    {
        // A second call during a pending search is ignored, so the timer is not reset and no
        // second connection is opened.
        if (req_waitingForServer != null)
        {
            return;
        }

        req_waitingForServer = new TCPRequestWaitingForServer();
        gameSearchTime = 0f;

        // Expects the main menu system and its UI to exist, since there is no null check here.
        System_MainMenu.singleton.ui_mainMenu.SetLookingGameVisible(true);
    }

    public static void RequestServerList()
    {
        if (req_getServers != null)
        {
            return;
        }
        req_getServers = new TCPRequestGetRoomsList();
    }

    public override void OnUpdate()
    {
        // The network game is pumped every frame before either request is polled.
        if (NetGame.Singleton != null)
        {
            NetGame.Singleton.updateNetGame();
        }

        // waiting for list of servers
        if (req_getServers != null)
        {
            // updateTCP advances the connection; state is changed by the request's onDataReady and
            // onError overrides below.
            req_getServers.updateTCP();
            // On Error the request is dropped without notifying listeners, so a later
            // RequestServerList call can start a fresh one.
            if (req_getServers.state == RoomRequestState.Error)
            {
                req_getServers.closeTCPClient();
                req_getServers = null;
            }
            else if (req_getServers.state == RoomRequestState.Ready)
            {
                // Listeners receive the rooms array before the client is closed and the request
                // reference is released.
                Trigger_OnServerListFetched(req_getServers.rooms);

                req_getServers.closeTCPClient();
                req_getServers = null;
            }
        }

        // waiting for server assign (QUICK PLAY)
        if (req_waitingForServer != null)
        {
            // The search time accumulates on every frame while the request exists, whatever its
            // state.
            gameSearchTime += Time.deltaTime;

            req_waitingForServer.updateTCP();
            if (req_waitingForServer.state == RoomRequestState.Error)
            {
                System_MainMenu.singleton.ui_mainMenu.SetLookingGameText("Cannot connect to server. Please try again later.");
                req_waitingForServer.closeTCPClient();
                req_waitingForServer = null;
            }
            else if (req_waitingForServer.state == RoomRequestState.Pending)
            {
                // The cast truncates the time, so 12.7 seconds shows as "[12] Searching for
                // game...".
                int tsec = (int)gameSearchTime;
                System_MainMenu.singleton.ui_mainMenu.SetLookingGameText("[" + tsec + "] Searching for game...");
            }
            else if (req_waitingForServer.state == RoomRequestState.Ready && NetGame.state == NetGameState.Offline)
            {
                // This branch needs both Ready and an Offline NetGame. If NetGame is not offline,
                // the request stays open and this check repeats every frame until it is.
                if (System_MainMenu.singleton != null && System_MainMenu.singleton.ui_mainMenu != null)
                {
                    System_MainMenu.singleton.ui_mainMenu.SetLookingGameText("Game found!");
                }

                // Only the port and map come from the master's reply; every other ServerInfo field
                // keeps its default.
                ServerInfo targetServer = new ServerInfo();
                targetServer.port = req_waitingForServer.targetServerPort;
                targetServer.map = req_waitingForServer.targetServerMap;
                NetGame.Singleton.BeginConnect(targetServer);

                req_waitingForServer.closeTCPClient();
                req_waitingForServer = null;
            }
        }
    }

    public static void RequestQuickPlay()
    {
        StartWaitingForServerAssign();
    }

    /// <summary>
    /// Hides the searching panel even when no search is running, then closes any pending request so
    /// OnUpdate stops polling it.
    /// </summary>
    public static void RequestLookingForGameStop()
    {
        System_MainMenu.singleton.ui_mainMenu.SetLookingGameVisible(false);
        if (req_waitingForServer == null)
        {
            return;
        }

        req_waitingForServer.closeTCPClient();
        req_waitingForServer = null;
    }

    public static int GetPing()
    {
        int ping = -1;

        return ping;
    }

    /// <summary>
    /// Skips the master server and connects directly to the given server.
    /// </summary>
    public static void RequestConnectToServer(ServerInfo server)
    {
        NetGame.Singleton.BeginConnect(server);
    }

    public override void Load()
    {
        base.Load();

        // A new collection replaces any old one, so listeners must register after Load.
        eventHandlers = new EventHandlers<IListener_Multiplayer>();
    }

    public override void Unload()
    {
        // Open requests are closed before base unloading, so no socket outlives the system.
        if (req_getServers != null)
        {
            req_getServers.closeTCPClient();
            req_getServers = null;
        }
        if (req_waitingForServer != null)
        {
            req_waitingForServer.closeTCPClient();
            req_waitingForServer = null;
        }

        base.Unload();

        // Once this is cleared, the Trigger methods fail until Load runs again.
        eventHandlers = null;
    }
}

/// <summary>
/// A one-shot master-server client that sends a server-list request when connected and parses the
/// reply into rooms.
/// </summary>
class TCPRequestGetRoomsList : ClientTCP
{
    public RoomRequestState state;
    public ServerInfo[] rooms;
    public String filter = "test";


    public TCPRequestGetRoomsList()
    {
        setupTCPClient(NetworkSettings.MASTER_IP, NetworkSettings.MASTER_PORT);
    }

    /// <summary>
    /// Reads the buffered reply from its start. The layout is a byte id, then a ushort length and
    /// an int key that are skipped, then a ushort room count. Each room is two strings, two bytes
    /// and a ushort port. A reply with any other id is ignored and leaves state unchanged. For
    /// example, a count of 2 builds a two-element array filled in order.
    /// </summary>
    public override void onDataReady()
    {
        ms.Position = 0;
        BinaryReader br = new BinaryReader(ms);

        int packet_id = br.ReadByte();
        if (packet_id == (int)M2C.M2C_ServersList)
        {
            // packet length
            br.ReadUInt16();
            // security key
            br.ReadInt32();

            Core.DebugLog("onDataReady: ROOMS LIST");

            int roomCount = br.ReadUInt16();

            rooms = new ServerInfo[roomCount];
            for (int i = 0; i < roomCount; i++)
            {
                String name = BinaryUtils.readStr(br);
                String map = BinaryUtils.readStr(br);
                int players = br.ReadByte();
                int maxPlayers = br.ReadByte();
                int port = br.ReadUInt16();
                // Time on map and password are not read from the packet, so every room gets time 0
                // and isPassword false.
                int timeOnMap = 0;
                int password = 0;

                rooms[i].name = name;
                rooms[i].map = map;
                rooms[i].maxPlayers = maxPlayers;
                rooms[i].players = players;
                rooms[i].time = timeOnMap;
                rooms[i].port = port;
                rooms[i].isPassword = (password != 0);

                Core.DebugLog("ROOM - " + name + " playes " + players + " max " + maxPlayers + " time " + timeOnMap + " port " + port);
            }

            // Ready is set only after every room has been read, so the poller never sees a
            // half-filled array.
            state = RoomRequestState.Ready;
        }
    }

    public override void onError()
    {
        state = RoomRequestState.Error;
    }

    public override void onConnected()
    {
        // Writes a header with zero placeholders for length and security id, appends the login
        // string, passes the writer to NetSecurity.Encode, then sends the buffer up to its current
        // position.
        String login = "test";

        MemoryStream streamCtoS = new MemoryStream();
        BinaryWriter bwCtoS = new BinaryWriter(streamCtoS);
        bwCtoS.Write((byte)C2M.C2M_GetServersList);
        bwCtoS.Write((ushort)0); // len of packet
        bwCtoS.Write((int)0); // security id
        BinaryUtils.writeStr(bwCtoS, login);

        // encode
        NetSecurity.Encode(bwCtoS);

        Core.DebugLog("onConnected: Sent request servers list - length " + bwCtoS.BaseStream.Position);
        s.Send(streamCtoS.ToArray(), (int)streamCtoS.Position, SocketFlags.None);
    }
}

// ClientTCP request for Quick Play
class TCPRequestWaitingForServer : ClientTCP
{
    /// <summary>
    /// Becomes Ready after an M2C_WaiterGoToServer reply, or Error through onError.
    /// System_Multiplayer polls it every frame.
    /// </summary>
    public RoomRequestState state;

    public int targetServerPort;
    public String targetServerMap;

    public TCPRequestWaitingForServer()
    {
        setupTCPClient(NetworkSettings.MASTER_IP, NetworkSettings.MASTER_PORT);
    }

    /// <summary>
    /// Same header handling as the room list. After the header one ushort is skipped, then the map
    /// string and the port are read. Any other packet id is ignored, so waiting continues.
    /// </summary>
    public override void onDataReady()
    {
        ms.Position = 0;
        BinaryReader br = new BinaryReader(ms);

        int packet_id = br.ReadByte();
        if (packet_id == (int)M2C.M2C_WaiterGoToServer)
        {
            // packet length
            br.ReadUInt16();
            // security key
            br.ReadInt32();

            br.ReadUInt16();
            String map = BinaryUtils.readStr(br);
            int port = br.ReadUInt16();

            Core.DebugLog("onDataReady: M2C_WaiterGoToServer. TG port: " + port + ", map " + map + "!");

            // Port and map are stored before state turns Ready, so the poller reads both together.
            targetServerPort = port;
            targetServerMap = map;

            state = RoomRequestState.Ready;
        }
    }

    public override void onError()
    {
        state = RoomRequestState.Error;
    }

    /// <summary>
    /// The register-waiter packet is only the header: id, zero length and zero security id, with no
    /// body.
    /// </summary>
    public override void onConnected()
    {
        MemoryStream streamCtoS = new MemoryStream();
        BinaryWriter bwCtoS = new BinaryWriter(streamCtoS);
        bwCtoS.Write((byte)C2M.C2M_RegisterWaiter);
        bwCtoS.Write((ushort)0); // len of packet
        bwCtoS.Write((int)0); // security id

        // encode
        NetSecurity.Encode(bwCtoS);

        Core.DebugLog("onConnected: Sent request waiter - length " + bwCtoS.BaseStream.Position);
        s.Send(streamCtoS.ToArray(), (int)streamCtoS.Position, SocketFlags.None);
    }
}
