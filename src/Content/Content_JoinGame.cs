/*
 * Lists multiplayer servers: showing the screen requests a fresh server list, and the result
 * replaces the rows in the view. The component receives multiplayer events only while enabled,
 * registering in OnEnable and unregistering in OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Content_JoinGame : IContent, IListener_Multiplayer {
    public GameObject prefab_ServerListItem;
    public GameObject serverListContent;
    /// <summary>
    /// Rows currently spawned; rebuilt wholesale on each fetched list.
    /// </summary>
    List<UI_ServerItem> serverListItems = new List<UI_ServerItem>();

    void Awake () {
        
    }

    void OnEnable()
    {
        if (System_Multiplayer.eventHandlers != null)
        {
            System_Multiplayer.eventHandlers.AddHandler(this);
        }
    }

    void OnDisable()
    {
        if (System_Multiplayer.eventHandlers != null)
        {
            System_Multiplayer.eventHandlers.RemoveHandler(this);
        }
    }

    public override void OnShow()
    {        
        DoAction("refresh");
    }

    public void OnMultiplayerServerListFetched(ServerInfo[] servers)
    {
        // Old rows are removed back to front so removal by reference never skips one, then one row
        // per server is spawned; an empty array leaves the list empty.
        for (int i = serverListItems.Count - 1; i>=0; i--) {
            UI_ServerItem item = serverListItems[i];
            serverListItems.Remove(item);
            Destroy(item.gameObject);
        }

        for (int i = 0; i < servers.Length; i++)
        {
            GameObject obj = Instantiate(prefab_ServerListItem);
            // Assigning parent keeps the world transform, so the local scale is reset to one
            // afterwards.
            obj.transform.parent = serverListContent.transform;
            obj.transform.localScale = Vector3.one;
            obj.active = true;
            UI_ServerItem item = obj.GetComponent<UI_ServerItem>();
            item.UpdateInfo(servers[i]);
            serverListItems.Add(item);
        }
    }

    public void OnMultiplayerServerConnectionRequestResult(MultiplayerConnectionRequestResult result, ServerInfo server)
    {

    }

    public void DoAction(string name)
    {        
        if (name == "refresh")
        {
            System_Multiplayer.RequestServerList();
            return;
        }
        
		// Opens the player name dialog through the main menu singleton.
		if (name == "set_playername") {
			System_MainMenu.singleton.ui_mainMenu.ShowDialog("set_playername");
			return ;
		}
    }

    public override void OnHide()
    {

    }
}
