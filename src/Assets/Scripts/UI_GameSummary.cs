/*
 * End-of-round summary window, registered with System_GameSummary in Awake and hidden at start.
 * OnGameSummaryPlayerListReceived sorts the received players and rebuilds the list under a header
 * row. StartRoundEndTimer starts a one-shot FastTimer whose callback loads the Play scene, and
 * Update shows the countdown while the window is visible. Show opens the window once and schedules
 * a video ad half a second later, and DoAction handles the menu and restart buttons.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using UnityEngine.Advertisements;

public struct PlayerSummary
{
    public string nickname;
    public int kills;
    public int rank;
    public bool bLocalPlayer;

    /// <summary>
    /// Used only as a sort key. The local player gets -100000, so it sorts ahead of any rank above
    /// that value, and everyone else follows by ascending rank.
    /// </summary>
    internal int getSortRank()
    {
        if (bLocalPlayer)
            return -100000;
        return rank;
    }
}


public class UI_GameSummary : MonoBehaviour, IFastTimerListener
{
	public GameObject window;
    public Transform playerListContent;
    public GameObject prefab_playerListItem;
    List<UI_GameSummaryListItem> playerListItems = new List<UI_GameSummaryListItem>();
    public Text txt_nextRound;
    public FastTimer roundEndTimer;
    public Text txt_title;

    public bool isVisible
	{
		get
		{
			return window.active;
		}
	}

    /// <summary>
    /// Called once when the round-end timer runs out. Clearing roundEndTimer lets a later
    /// StartRoundEndTimer create a new timer.
    /// </summary>
    public void OnFastTimer(int id)
    {
        NetGame.onGoToMenu();
        Scene_MainMenu.startingMessage = string.Empty;
        System_LoadScreen.singleton.ShowLoadScreen();

        SceneManager.LoadScene("Play");

        roundEndTimer = null;
    }

    public void StartRoundEndTimer(float timeoutSecs)
    {
        // While a timer is pending, further calls are ignored, so the first timeout wins.
        if (roundEndTimer == null)
        {
            roundEndTimer = Module_FastTimer.Singleton.CreateTimer(this, 0, false, timeoutSecs);
        }
    }

    public void OnGameSummaryPlayerListReceived(PlayerSummary[] list)
    {
        // Sorts the caller's array in place.
        Array.Sort(list, delegate (PlayerSummary x, PlayerSummary y)
        {
            return x.getSortRank().CompareTo(y.getSortRank());
        });

        // Every existing row is destroyed before the rebuild, including the previous header.
        for (int i = playerListItems.Count - 1; i >= 0; i--)
        {
            UI_GameSummaryListItem item = playerListItems[i];
            playerListItems.Remove(item);
            GameObject.Destroy(item.gameObject);
            item = null;
        }

        playerListItems.Clear();
        // The header is an ordinary row; AddPlayerListItem recognises it by the "NICKNAME" text
        // and colors it.
        AddPlayerListItem("NICKNAME", "KILLS", "RANK");
        for (int i = 0; i < list.Length; i++)
        {
            AddPlayerListItem(list[i].nickname.ToString(), list[i].kills.ToString(), list[i].rank.ToString());
        }
    }

    void Update()
    {
        if (roundEndTimer != null)
        if (isVisible)
        {
            // Seconds are truncated, so 4.7 seconds left shows as 4.
            txt_nextRound.text = "NEXT ROUND STARTS IN " + ((int) roundEndTimer.left).ToString();
        }   
    }

    public void AddPlayerListItem(string nickname, string kills, string rank)
    {
        var item = GameObject.Instantiate(prefab_playerListItem);
        item.transform.SetParent(playerListContent, false);
        item.transform.localScale = Vector3.one;
        item.active = true;

        UI_GameSummaryListItem itemUi = item.GetComponent<UI_GameSummaryListItem>();
        itemUi.kills.text = kills;
        // Rank gets a "#" prefix, so the header row reads "#RANK".
        itemUi.rank.text = ("#" + rank);
        itemUi.nickname.text = nickname;

        if (nickname == "NICKNAME")
        {
            item.GetComponent<Image>().color = new Color(255.0f/255.0f,47.0f/255.0f,0.0f);
            itemUi.kills.gameObject.GetComponent<Text>().color = new Color(1,1,1);
            itemUi.rank.gameObject.GetComponent<Text>().color = new Color(1,1,1);
            itemUi.nickname.gameObject.GetComponent<Text>().color = new Color(1,1,1);
        }

        // The row whose name matches the saved player name gets white text.
        if (nickname == System_SimplyData.GetString("playername"))
        {
            itemUi.kills.gameObject.GetComponent<Text>().color = new Color(1,1,1);
            itemUi.rank.gameObject.GetComponent<Text>().color = new Color(1,1,1);
            itemUi.nickname.gameObject.GetComponent<Text>().color = new Color(1,1,1);
        }

        playerListItems.Add(itemUi);
    }

    public void DoAction(string name)
    {
        if (name == "menu")
        {
            NetGame.onGoToMenu();

            Scene_MainMenu.startingMessage = string.Empty;

            System_LoadScreen.singleton.ShowLoadScreen();

            SceneManager.LoadScene("MainMenu");
        }
        else if (name == "restart")
        {
            NetGame.onGoToMenu();

            Scene_MainMenu.startingMessage = string.Empty;
    
            // For a random game, the setup runs before the Play scene is loaded.
            if (Scene_Play.prefs_singleplayer_bRandomGame)
                Scene_Play.SetupRandomPlay();    

            System_LoadScreen.singleton.ShowLoadScreen();

            SceneManager.LoadScene("Play");
        }
    }

    
	/// <summary>
	/// System_GameSummary.singleton must already exist when this scene awakes.
	/// </summary>
	private void Awake()
	{
		System_GameSummary.singleton.ui_gameSummary = this;
		Hide();
	}

	public void Hide()
    {
        window.SetActive(false);


    }

    void ShowLateVideoAdd()
    {
        System_Main.ShowAd("video");
    }

	public bool Show(string title)
	{
        if (isVisible)
            return false;

        txt_title.text = title.ToUpper();

        Scene_Play.CloseAllImportantGUIs();
        // Invoke finds the method by name, so renaming ShowLateVideoAdd stops the ad without any
        // compile-time error.
        Invoke("ShowLateVideoAdd", 0.5f);
		
        if (System_HUD.singleton != null)
            System_HUD.singleton.uiHud.SetSpecMode(false);

		window.SetActive(true);

        return true;
	}
}
