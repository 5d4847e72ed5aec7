/*
 * Multiplayer menu controller. Each frame it pumps the NetGame singleton and polls any pending
 * room-list request, then shows the returned rooms as text and keeps them for joining. Buttons
 * start a refresh, join the first listed room or load the offline scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MultiiTest : MonoBehaviour
{
    TCPRequestGetRoomsList req_getServers;

    public Text txtList;

    ServerInfo[] lastServers;

    public GameObject connectScreen;
    public GameObject multiplayerMenu;

    public Text connectText;
    public static MultiiTest Singleton;
    
    // Use this for initialization
    void Start()
    {
        Singleton = this;
        connectScreen.active = false;
    }

    void Update()
    {
        if (NetGame.Singleton != null)
        {
            NetGame.Singleton.updateNetGame();
        }
        if (req_getServers != null)
        {
            req_getServers.updateTCP();
            // Whether the request failed or succeeded, it is closed and dropped, which lets
            // onButtonRefreshList start a new one.
            if (req_getServers.state == RoomRequestState.Error)
            {
                req_getServers.closeTCPClient();
                req_getServers = null;
            }
            else if (req_getServers.state == RoomRequestState.Ready)
            {
                string s = string.Empty;
                lastServers = req_getServers.rooms;
                // Builds one line per room as name, map and players/maxPlayers, for example "Room1
                // Arena 3/8".
                for (int i = 0; i < req_getServers.rooms.Length; i++)
                {
                    ServerInfo si = req_getServers.rooms[i];
                    s += si.name + " " + si.map + " " + si.players + "/" + si.maxPlayers;
                    s += System.Environment.NewLine;
                }
                txtList.text = s;
                req_getServers.closeTCPClient();
                req_getServers = null;
            }

        }
    }

    public void showConnectText( string s ) {
        connectScreen.active = true;
        connectText.text = s;
    }

    public void beginConnect( ServerInfo si ) {
        showConnectText( "Connecting to " + si.name + " (map " + si.map + ")" );
        NetGame.Singleton.BeginConnect( si );
    }

    public void onButtonJoin()
    {
        Core.DebugLog("Button join!");
        // Does nothing until a refresh has returned at least one room; after that it always joins
        // the first.
        if (lastServers == null) return;
        if (lastServers.Length == 0) return;
        beginConnect( lastServers[0] );
    }

    public void onButtonRefreshList()
    {
        // Only one request runs at a time; clicks while one is pending are ignored.
        if (req_getServers != null) return;
        req_getServers = new TCPRequestGetRoomsList();
    }

    public void onButtonOfflineGame()
    {
        SceneManager.LoadScene("CharactersTest");
    }
}
