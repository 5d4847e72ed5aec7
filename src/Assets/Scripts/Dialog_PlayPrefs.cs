/*
 * Single-player setup dialog that writes its choices into static Scene_Play fields before loading
 * the Play scene. The slider sets the total opponent count, and the mode dropdown decides which
 * team choices are offered. Play maps the mode index to an AIGameMode, splits the opponents
 * between two teams when the mode has more than one team, and picks the map name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Dialog_PlayPrefs : MonoBehaviour {
	public Slider sliderOpponents;
	public Dropdown dropdownGamemode;
	public Text txt_opponents;
	public Dropdown dropdownTeam;
	public Text txt_titleTeam;
    public Dropdown dropdownBazookas;

	/// <summary>
	/// The slider fraction, from 0 to 1, maps linearly onto this range.
	/// </summary>
	int minOpponents =  1;
	int maxOpponents = 64;

	public void Show() {
		gameObject.SetActive(true);
		sliderOpponents.value = 0.5f;
		// Called directly so the label and the stored count are set even if assigning the slider
		// value raises no change event.
		UpdateOpponents(sliderOpponents.value);
		dropdownGamemode.value = 0;
		txt_titleTeam.gameObject.SetActive(false);
		dropdownTeam.gameObject.SetActive(false);
		OnDropdownGameModeChanged(0);
	}
	public void Hide() {
		gameObject.SetActive(false);
	}

	public void UpdateOpponents(float frac) {
		// The result is truncated: frac 0.5 gives 1 + 0.5 * 63 = 32.5, shown and stored as 32, and
		// frac 1 gives 64.
		txt_opponents.text = ((int)(minOpponents+(frac*(maxOpponents-minOpponents)))).ToString();
		Scene_Play.prefs_singleplayer_opponents_team_a = (int)(minOpponents+(frac*(maxOpponents-minOpponents)));
	}
	public void OnDropdownGameModeChanged(int val) {
		txt_titleTeam.gameObject.SetActive(false);
		dropdownTeam.gameObject.SetActive(false);
		
		bool show = false;
		List<string> options = new List<string>();
		dropdownTeam.ClearOptions();

        // Modes 6 to 8 offer no team choice, so the team controls stay hidden.
        if (val == 6 || val == 7 || val == 8)
            return;

		if (val == 2) { //teamdeathmatch
			dropdownTeam.ClearOptions();
			options.Clear();
			options.Add("RED");
			options.Add("BLUE");
			show = true;
		}
		// This catches every index above 2, so 3, 4 and 9 get SURVIVOR and ZOMBIE; for 5 the next
		// block clears these and offers ATTACKERS and DEFENDERS instead.
		if (val > 2) { //zombie vs all
			dropdownTeam.ClearOptions();
			options.Clear();
			options.Add("SURVIVOR");
			options.Add("ZOMBIE");
			show = true;
		}
		if (val == 5) { //defence game
			dropdownTeam.ClearOptions();
			options.Clear();
			options.Add("ATTACKERS");
			options.Add("DEFENDERS");
			show = true;
		}
		if (show) {
			txt_titleTeam.gameObject.SetActive(true);
			dropdownTeam.gameObject.SetActive(true);
			dropdownTeam.AddOptions(options);
		}
		if (!show) {
			txt_titleTeam.gameObject.SetActive(false);
			dropdownTeam.gameObject.SetActive(false);
		}
	}

    public void Play()
    {
		// The dropdown order must match these indices and the ones OnDropdownGameModeChanged
		// tests.
		int chosenMode = dropdownGamemode.value;
		if (chosenMode == 0) {
			Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.Deathmatch;
		}
		if (chosenMode == 1) {
			Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.AllVsPlayer;
		}
		if (chosenMode == 2) {
			Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.TeamDeathMatch;
		}
		if (chosenMode == 3) {
            Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.Zombie1vsAll;
        }
        if (chosenMode == 4)
        {
            Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.ZombieTDM;
        }
        if (chosenMode == 5)
        {
            Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.DefendBeach;
        }
        if (chosenMode == 6)
        {
            Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.MazeGame;
        }
        if (chosenMode == 7)
        {
            Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.DropOutGame;
        }
        if (chosenMode == 8)
        {
            Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.TankAttack;
        }
        if (chosenMode == 9)
        {
            Scene_Play.prefs_singleplayer_gamemode_id = AIGameMode.Arena;
        }
        //init vars on play
        Scene_Play.prefs_singleplayer_gamemode_team_id = dropdownTeam.value;
		System_LoadScreen.singleton.ShowLoadScreen();
		// Default map; the mode checks below replace it for modes that have their own map.
		Scene_Play.requestedMapName = "Ugandan";

        Scene_Play.prefs_singleplayer_gamemode_allow_bazookas = dropdownBazookas.value;
        // With more than one team, half goes to team B: 33 opponents give B = 16 and A = 17. With
        // a single team, B is 0 and A keeps all of them.
        Scene_Play.prefs_singleplayer_opponents_team_b = System_Maps.getCountTeamsForGameMode(Scene_Play.prefs_singleplayer_gamemode_id).Count > 1 ? Scene_Play.prefs_singleplayer_opponents_team_a / 2 : 0;
        Scene_Play.prefs_singleplayer_opponents_team_a -= Scene_Play.prefs_singleplayer_opponents_team_b;
        if (Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.DefendBeach) {
			Scene_Play.requestedMapName = "UgandaBeach";
		}
        if (Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.MazeGame)
        {
            Scene_Play.requestedMapName = "Maze";
        }
        if (Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.DropOutGame)
        {
            Scene_Play.requestedMapName = "Dropout";
        }
        if (Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.TankAttack)
        {
            Scene_Play.requestedMapName = "TankLand";
        }
        if (Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.Arena)
        {
            Scene_Play.requestedMapName = "Arena";
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene("Play");
    }
}
