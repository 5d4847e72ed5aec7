/*
 * Per-player result window, registered with System_GameSummary in Awake and hidden at start. Show
 * fills in kills and rank, closes other GUIs, turns off HUD spectator mode and schedules a video
 * ad. DoAction handles the spectate, menu and restart buttons.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class UI_PlayerSummary : MonoBehaviour
{
	public GameObject window;
    public Text txt_kills;
    public Text txt_rank;
    public Text txt_title;
    public Text txt_subtitle;

    public bool isVisible
	{
		get
		{
			return window.active;
		}
	}

	private void Awake()
	{
		System_GameSummary.singleton.ui_playerSummary = this;
		Hide();
	}

	public void Show(int rank, int maxRank, int kills, string title, string subtitle)
    {
        // Does nothing while the game summary window is open, so the round summary takes
        // precedence.
        if (System_GameSummary.singleton.ui_gameSummary != null)
        if (System_GameSummary.singleton.ui_gameSummary.isVisible)
            return;

        Scene_Play.CloseAllImportantGUIs();

        if (System_HUD.singleton != null)
            System_HUD.singleton.uiHud.SetSpecMode(false);

        txt_kills.text = kills.ToString();
        // Rank 3 of 20 reads "3/20".
        txt_rank.text = rank.ToString() + "/" + maxRank.ToString();

        txt_title.text = title;
        txt_subtitle.text = subtitle;

        window.SetActive(true);

        Invoke("ShowLateVideoAdd", 0.5f);
    }


    void ShowLateVideoAdd()
    {
        System_Main.ShowAd("video");
    }
    

    public void DoAction(string name)
    {
        // The action name is matched exactly as written. Spectating shows an ad, starts spectator
        // mode on the player and closes the window.
        if (name == "spectacor")
        {
            System_Main.ShowAd("video");

            PlayerCharacter.Singleton.startSpectator();

            Hide();
        }
        else if (name == "menu")
        {
            NetGame.onGoToMenu();
            Scene_MainMenu.startingMessage = string.Empty;
            System_LoadScreen.singleton.ShowLoadScreen();

            SceneManager.LoadScene("MainMenu");
        }
        else if (name == "restart")
        {
            // Unlike the restart in UI_GameSummary, this loads Play without the random-game setup.
            NetGame.onGoToMenu();

            Scene_MainMenu.startingMessage = string.Empty;
            System_LoadScreen.singleton.ShowLoadScreen();

            SceneManager.LoadScene("Play");
        }
    }

    public void Hide()
    {
        window.SetActive(false);
    }
}
