/*
 * Controls the main menu screen: it switches between IContent pages, dispatches button actions by
 * string, and reacts to multiplayer connection results by loading the Play scene. Awake links
 * itself into System_MainMenu.singleton and shows defaultContent, so the system must already be
 * loaded when this object wakes. OnEnable and OnDisable add and remove it as a multiplayer
 * listener. Every page change goes through ChangeActiveContent, which hides the old page, shows
 * the new one and notifies main-menu listeners.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_MainMenu : MonoBehaviour, IListener_Multiplayer {
    IContent activeContent;

    /// <summary>
    /// Static flag set by FETCH_INFO_ABOUT_APP_VER; it stays true until the store lookup says
    /// otherwise.
    /// </summary>
    public static bool bIsReleased = true;

    public Button button_quit;
    public Text topBarText;
    public GameObject screen_multiplayerConnectingWindow;
    public IContent defaultContent;
    public Text visibleName;

    public GameObject dialog_setPlayername;
    public GameObject lookingGame;
    public Text txt_lookingGameTxt;

    public Dialog_PlayPrefs dialog_playerPrefs;
    public Transform btn_unlockFullVer;

    public Transform btn_rate;
    public Transform btn_likeFb;

    public GameObject dialog_dailyRewards;

    private int nTaps;

    void Update() {
        // Read again every frame, so a name saved elsewhere shows up without an explicit refresh.
        visibleName.text = PlayerPrefs.GetString("playername");
        // A full_ver value of 1 hides the unlock button; any other value, including a missing key
        // (GetInt returns 0), shows it.
        if (PlayerPrefs.GetInt("full_ver") == 1) {
            if (btn_unlockFullVer.gameObject.activeInHierarchy) {
                btn_unlockFullVer.gameObject.SetActive(false);
            }
        }
        else {
            if (!btn_unlockFullVer.gameObject.activeInHierarchy) {
                btn_unlockFullVer.gameObject.SetActive(true);
            }
        }
        if (btn_unlockFullVer.gameObject.activeInHierarchy) {
             btn_unlockFullVer.gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        // System_MainMenu.singleton is null unless the system is loaded, so this line needs that
        // order.
        System_MainMenu.singleton.ui_mainMenu = this;
        button_quit.gameObject.active = false;
        Scene_Play.prefs_singleplayer_bRandomGame = false;
        // The first call has no previous page, so only the show half of ChangeActiveContent runs.
        ChangeActiveContent(defaultContent);
        SetLookingGameVisible(false);

        ShowRateButton();
        ShowRateButton();
    }

    public void ShowRateButton()
    {
        btn_rate.gameObject.SetActive(true);
        btn_likeFb.gameObject.SetActive(true);
    }

    public void Rate()
    {
        System_Main.OpenRate();
    }

    public void LikeUS()
    {
        Application.OpenURL("fb://profile/0000000000000000");
    }

    /// <summary>
    /// Coroutine that asks the App Store lookup service for this game's entry and sets bIsReleased.
    /// It sets false when no results come back or when the build's version is higher than the
    /// store's, and true otherwise. An empty response, missing or non-array results, or a null
    /// entry end it with the flag unchanged.
    /// </summary>
    public IEnumerator FETCH_INFO_ABOUT_APP_VER() {
        WWW www = new WWW("https://itunes.apple.com/lookup?id=" + System_Main.gameIdAppstore);
        yield return www;
        if (www.bytes.Length == 0)
            yield break;
        if (!www.isDone)
            yield break;

        JSONObject mainObj = new JSONObject(www.text);
        if (ReferenceEquals(mainObj, null))
            yield break;
        if (mainObj.IsNull)
            yield break;

        JSONObject o = mainObj["results"];
        if (ReferenceEquals(o, null))
            yield break;
        if (o.IsNull)
            yield break;

        if (!o.IsArray)
            yield break;
        if (o.list.Count == 0) {
            UI_MainMenu.bIsReleased = false;
            yield break;
        }
        o = o.list[0];
        if (ReferenceEquals(o, null))
            yield break;
        if (o.IsNull)
            yield break;

        // A clone of the current culture with '.' as the currency decimal separator is passed to
        // both float.Parse calls.
        System.Globalization.CultureInfo ci = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
        ci.NumberFormat.CurrencyDecimalSeparator = ".";

        // keys and list run in parallel; the loop stops at the first "version" key.
        for (int i = 0; i < o.list.Count; i++) {
            string str = o.keys[i];
            if (str.CompareTo("version") == 0) {
                // Versions are compared as floats, so "1.10" parses to 1.1 and ranks below "1.9".
                float versionInBuild = float.Parse(System_Main.curGameVersion, System.Globalization.NumberStyles.Any, ci);
                float versionInAppStore = float.Parse(o.list[i].str, System.Globalization.NumberStyles.Any, ci);
                if (versionInBuild > versionInAppStore) {
                    UI_MainMenu.bIsReleased = false;
                }
                else {
                    UI_MainMenu.bIsReleased = true;
                    ShowRateButton();
                }
                break;
            }
        }
    }

    public void SetLookingGameText(string txt) {
        txt_lookingGameTxt.text = txt;
    }

    public void SetLookingGameVisible(bool state) {
        lookingGame.active = state;
    }

    public void UnlockFullVer() {
        iaps.singleton.BuyProductID("com.example.game.unlock_full_version");
    }

    void Start()
    {
        // A one-shot message left in Scene_MainMenu is shown once and then cleared, so it does not
        // appear again when the menu is entered again.
        if (Scene_MainMenu.startingMessage != string.Empty) {
            System_UINotification.SafeShow(Scene_MainMenu.startingMessage);
            Scene_MainMenu.startingMessage = string.Empty;
        }
        iaps.singleton.InitializePurchasing();
    }

    void OnDisable()
    {
        // Registration follows enable state; if System_Multiplayer.eventHandlers is null at that
        // moment, the menu is not registered.
        if (System_Multiplayer.eventHandlers != null) {
            System_Multiplayer.eventHandlers.RemoveHandler(this);
        }
    }

    void OnEnable()
    {
        if (System_Multiplayer.eventHandlers != null) {
            System_Multiplayer.eventHandlers.AddHandler(this);
        }
    }

    void OnDestroy()
    {
        // Clears the back-reference Awake set, so callers such as UI_ServerItem do not reach a
        // destroyed menu.
        System_MainMenu.singleton.ui_mainMenu = null;
    }

    /// <summary>
    /// Hides the current page (OnHide, then deactivate) if there is one, activates and shows the
    /// new page, then tells main-menu listeners. content must not be null, since its gameObject is
    /// used right away. Unity's boolean check also skips a previous page whose object was
    /// destroyed.
    /// </summary>
    public void ChangeActiveContent(IContent content)
    {
        if (this.activeContent && this.activeContent.gameObject)
        {
            this.activeContent.OnHide();
            this.activeContent.gameObject.SetActive(false);
        }

        this.activeContent = content;
        this.activeContent.gameObject.SetActive(true);
        content.OnShow();

        System_MainMenu.singleton.Trigger_OnMainMenuContentChanged(activeContent);
    }

    /// <summary>
    /// Cycles the current page through OnHide, deactivation, activation and OnShow; Content_Play,
    /// for example, resets its controls in OnShow.
    /// </summary>
    public void RefreshActiveContent()
    {
        activeContent.OnHide();
        activeContent.gameObject.SetActive(false);
        activeContent.gameObject.SetActive(true);
        activeContent.OnShow();
    }

    public void ShowDialog(string name)
    {
        if (name == "set_playername")
        {
            dialog_setPlayername.active = true;
            return;
        }
    }

    /// <summary>
    /// Dispatches a menu button's action name; names that match no branch do nothing.
    /// </summary>
    public void DoAction(string action)
    {

        if (action == "show_settings")
        {
            System_Settings.singleton.ShowSettingsWindow();
            return;
        }

        if (action == "get_gold")
        {
            System_Gold.singleton.ui_goldWindow.Show();
            return;
        }

        if (action == "random_game")
        {
            // Here the prefs come from Scene_Play.SetupRandomPlay instead of Content_Play.Play.
            Scene_Play.SetupRandomPlay();
            System_LoadScreen.singleton.ShowLoadScreen();
            SceneManager.LoadScene("Play");
        }

        if (action == "quit")
        {
            Time.timeScale = 0;
            System_Main.ShowAd("rewardedVideo", null, true);
            Time.timeScale = 1;
            Core.QuitGame();
            return;
        }

        if (action == "quick_game")
        {
            System_Multiplayer.RequestQuickPlay();
            System_Main.ShowAd("video", null, true);
            return;
        }

        if (action == "show_daily_rewards")
        {
            dialog_dailyRewards.GetComponent<DailyRewardSystem>().Show();
            return;
        }

        if (action == "cancel_looking_game")
        {
            System_Multiplayer.RequestLookingForGameStop();
        }

        if (action == "play_offline")
        {
            dialog_playerPrefs.Show();
            return;
        }
    }

    public void ShowMultiplayerConnectingWindow()
    {
        screen_multiplayerConnectingWindow.active = true;
    }

    /// <summary>
    /// Required by IListener_Multiplayer; this menu takes no action on server lists.
    /// </summary>
    public void OnMultiplayerServerListFetched(ServerInfo[] servers)
    {
    }

    /// <summary>
    /// Closes the connecting window for any result. Only Success loads Play, with the server's map
    /// as the requested map; other results leave the menu open.
    /// </summary>
    public void OnMultiplayerServerConnectionRequestResult(MultiplayerConnectionRequestResult result, ServerInfo server)
    {
        screen_multiplayerConnectingWindow.active = false;
        if (result == MultiplayerConnectionRequestResult.Success)
        {
            System_LoadScreen.singleton.ShowLoadScreen();
            Scene_Play.requestedMapName = server.map;
            SceneManager.LoadScene("Play");
            return;
        }
    }
}
