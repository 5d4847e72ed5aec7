/*
 * Server list row: it shows the server's id, name, player count and max players. On click it opens
 * the menu's connecting window and requests a connection to that server.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ServerItem : MonoBehaviour {
    [HideInInspector]
    public ServerInfo serverInfo;

    public Text title;

    public void UpdateInfo(ServerInfo info)
    {
        this.serverInfo = info;
        this.title.text = (string.Concat(new object[]
        {
            info.id,
            " ",
            info.name,
            " ",
            info.players,
            " ",
            info.maxPlayers
        }));
    }

    public void OnClick()
    {
        System_MainMenu.singleton.ui_mainMenu.ShowMultiplayerConnectingWindow();
        System_Multiplayer.RequestConnectToServer(this.serverInfo);
    }
}
