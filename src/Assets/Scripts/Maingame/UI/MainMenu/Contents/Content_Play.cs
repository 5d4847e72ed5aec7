/*
 * Drives the offline match setup panel: it fills the mode, map, team, bazooka and difficulty
 * dropdowns, sizes the two team-count sliders, and on Play copies every choice into static fields
 * on Scene_Play before loading the Play scene. The mode dropdown's option index is cast straight
 * to AIGameMode in RefreshMap, RefreshTeams and Play, so options must be added in enum order.
 * OnShow resets the controls and then refreshes teams and maps. The two slider handlers share
 * curMinPlayersInTeam and curMaxPlayersInTeam, which only UpdateTotalPlayers sets, to keep both
 * counts in range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Content_Play : IContent {
    public Dropdown dropdownGamemode;
    public Dropdown dropdownMap;
    public Dropdown dropdownTeam;
    public Dropdown dropdownBazookas;
    public Dropdown dropdownDiffLvl;

    public Slider sliderTeamACount;
    public Slider sliderTeamBCount;
    public Text txtTeamACount;
    public Text txtTeamBCount;

    public Text txtTeamAName;
    public Text txtTeamBName;

    /// <summary>
    /// Bounds read by the slider handlers; UpdateTotalPlayers keeps them in step with the slider
    /// ranges.
    /// </summary>
    int curMinPlayersInTeam = 1;
    int curMaxPlayersInTeam = 64;

    /// <summary>
    /// Sets both sliders to run from min to max - min and records the bounds; with (1, 64) each
    /// slider spans 1..63, so the other team can always keep at least one player.
    /// </summary>
    void UpdateTotalPlayers(int min, int max)
    {
        sliderTeamACount.minValue = min;
        sliderTeamACount.maxValue = (max - min);
        sliderTeamBCount.minValue = min;
        sliderTeamBCount.maxValue = (max - min);

        curMinPlayersInTeam = min;
        curMaxPlayersInTeam = max;
    }

    void Awake()
    {
        List<string> modeLabels = new List<string>();

        // Options follow enum order and skip MaxGameModes, so an option's index equals its
        // AIGameMode value as long as the enum values run 0, 1, 2 and so on.
        foreach(AIGameMode val in Enum.GetValues(typeof(AIGameMode)))
        {
            if (val == AIGameMode.MaxGameModes)
                continue;
            modeLabels.Add(System_Maps.getGameModeLabel(val).ToUpper());
        }

        dropdownGamemode.AddOptions(modeLabels);

        UpdateTotalPlayers(1, 64);

        // Three labels; Play sends the chosen index plus one, so EASY is 1, NORMAL 2 and SURVIVAL
        // 3.
        List<string> difficultyLabels = new List<string>();
        difficultyLabels.Add("EASY");
        difficultyLabels.Add("NORMAL");
        difficultyLabels.Add("SURVIVAL");
        dropdownDiffLvl.AddOptions(difficultyLabels);
    }

    public override void OnShow()
    {
        gameObject.SetActive(true);

        // Runs both clamp handlers first so the count labels match the current slider values
        // before the panel is reset.
        OnSliderTeamAChanged();
        OnSliderTeamBChanged();

        dropdownGamemode.value = 0;
        dropdownMap.value = 0;
        dropdownTeam.value = 0;
        // Index 1 makes NORMAL the default difficulty.
        dropdownDiffLvl.value = 1;
        dropdownBazookas.value = 0;

        // Sliders start hidden; RefreshTeams turns them on again only for modes that report one or
        // two team counts.
        sliderTeamACount.gameObject.SetActive(false);
        sliderTeamBCount.gameObject.SetActive(false);

        // RefreshTeams reads dropdownMap.value, which was just reset to 0, so the map-specific
        // caps apply to the first map.
        RefreshTeams();
        RefreshMap();
    }

    public override void OnHide()
    {
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called when team B moves. It lowers A so that A + B never exceeds curMaxPlayersInTeam, then
    /// raises A to at least curMinPlayersInTeam. Example with a max of 64: B = 40 and A = 30 give a
    /// cap of 24, so A becomes 24.
    /// </summary>
    public void OnSliderTeamBChanged()
    {
        int sliderTeamAValue = (int)this.sliderTeamACount.value;
        int sliderTeamBValue = (int)this.sliderTeamBCount.value;

        int maxTeamAValue = curMaxPlayersInTeam - sliderTeamBValue;
        if (sliderTeamAValue > maxTeamAValue) {
            sliderTeamAValue = maxTeamAValue;
        }

        if (sliderTeamAValue < curMinPlayersInTeam) {
            sliderTeamAValue = curMinPlayersInTeam;
        }

        sliderTeamACount.value = sliderTeamAValue;
        txtTeamACount.text = sliderTeamAValue.ToString(); ;
        txtTeamBCount.text = sliderTeamBValue.ToString();
    }
    /// <summary>
    /// Mirror of OnSliderTeamBChanged: team A's value caps team B at curMaxPlayersInTeam - A, B is
    /// then raised to the minimum, and both labels are rewritten.
    /// </summary>
    public void OnSliderTeamAChanged()
    {
        int sliderTeamAValue = (int)this.sliderTeamACount.value;
        int sliderTeamBValue = (int)this.sliderTeamBCount.value;

        int maxTeamBValue = curMaxPlayersInTeam - sliderTeamAValue;
        if (sliderTeamBValue > maxTeamBValue) {
            sliderTeamBValue = maxTeamBValue;
        }

        if (sliderTeamBValue < curMinPlayersInTeam) {
            sliderTeamBValue = curMinPlayersInTeam;
        }

        sliderTeamBCount.value = sliderTeamBValue;
        txtTeamACount.text = sliderTeamAValue.ToString(); ;
        txtTeamBCount.text = sliderTeamBValue.ToString();
    }

    /// <summary>
    /// Rebuilds the map list for the selected mode in upper case; if the mode has no maps, the old
    /// options stay in place.
    /// </summary>
    public void RefreshMap()
    {
        var val = dropdownGamemode.value;
        var mapsArrForSelectedGameMode = System_Maps.getMapLabelNamesForGameMode((AIGameMode)val);
        if (mapsArrForSelectedGameMode.Count > 0) {
            List<string> mapLabels = new List<string>();

            foreach (string s in mapsArrForSelectedGameMode) {
                mapLabels.Add(s.ToUpper());
            }

            // The index is reset before the options are replaced, so the selection points at the
            // first new map.
            dropdownMap.value = 0;
            dropdownMap.ClearOptions();
            dropdownMap.AddOptions(mapLabels);
        }
    }
    /// <summary>
    /// Decides which team controls show for the selected mode and map. The team dropdown and names
    /// come from getPlayerTeamsForGameMode, then the slider labels and default counts come from
    /// getCountTeamsForGameMode, whose labels overwrite the team names when sliders appear.
    /// </summary>
    public void RefreshTeams()
    {
        var val = dropdownGamemode.value;
        var selectedGameMode = (AIGameMode)val;
        var teamsArr = System_Maps.getPlayerTeamsForGameMode(selectedGameMode);

        this.dropdownTeam.gameObject.SetActive(false);

        // TankAttack on its first map allows 32 players (sliders 1..31); every other case allows
        // 64 (sliders 1..63).
        if (dropdownGamemode.value == (int)AIGameMode.TankAttack && dropdownMap.value == 0)
            UpdateTotalPlayers(1, 32);
        else
            UpdateTotalPlayers(1, 64);

        // The team dropdown stays hidden for modes with no teams and for TankAttack on map index
        // 1.
        if (teamsArr.Count > 0 && (dropdownGamemode.value != (int)AIGameMode.TankAttack || dropdownMap.value != 1)) 
        {
            this.dropdownTeam.gameObject.SetActive(true);

            {
                List<string> teamLabels = new List<string>();

                foreach (string s in teamsArr) {
                    teamLabels.Add(s.ToUpper());
                }

                dropdownTeam.value = 0;
                dropdownTeam.ClearOptions();
                dropdownTeam.AddOptions(teamLabels);
            }

            // One or two team names go to the labels; longer lists only fill the dropdown.
            if (teamsArr.Count == 1)
            {
                txtTeamAName.text = teamsArr[0];
            }

            if (teamsArr.Count == 2)
            {
                txtTeamAName.text = teamsArr[0];
                txtTeamBName.text = teamsArr[1];
            }
        }

        {
            var countArrAvailiable = System_Maps.getCountTeamsForGameMode(selectedGameMode);
            this.sliderTeamACount.gameObject.SetActive(false);
            this.sliderTeamBCount.gameObject.SetActive(false);

            // The fallback value is a quarter of the cap: 64 / 2 / 2 = 16, or 8 when the cap is
            // 32. It is replaced below whenever a slider is shown.
            this.sliderTeamACount.value = this.curMaxPlayersInTeam / 2 / 2;
            this.sliderTeamBCount.value = this.curMaxPlayersInTeam / 2 / 2; ;

            if (countArrAvailiable.Count > 0 && (dropdownGamemode.value != (int)AIGameMode.TankAttack || dropdownMap.value != 1))
            {
                // A single count shows only slider A, set to 24; two counts show both sliders at
                // 12 each. Any other list size leaves both hidden.
                if (countArrAvailiable.Count == 1)
                {
                    this.sliderTeamACount.gameObject.SetActive(true);
                    txtTeamAName.text = countArrAvailiable[0].ToUpper();

                    this.sliderTeamACount.value = 24;
                }

                if (countArrAvailiable.Count == 2)
                {
                    this.sliderTeamACount.gameObject.SetActive(true);
                    this.sliderTeamBCount.gameObject.SetActive(true);
                    txtTeamAName.text = countArrAvailiable[0].ToUpper();
                    txtTeamBName.text = countArrAvailiable[1].ToUpper();

                    this.sliderTeamACount.value = 12;
                    this.sliderTeamBCount.value = 12;
                }

            }
        }
    }

    /// <summary>
    /// Copies the setup into Scene_Play's static prefs and loads the Play scene; hidden controls
    /// contribute 0 for the counts and the team id.
    /// </summary>
    public void Play()
    {
        Scene_Play.prefs_singleplayer_gamemode_id = (AIGameMode)this.dropdownGamemode.value;
        Scene_Play.requestedMapName = System_Maps.getMapSceneNameForGameModeByIndex((AIGameMode)this.dropdownGamemode.value, this.dropdownMap.value);

        Scene_Play.prefs_singleplayer_opponents_team_a = 0;
        Scene_Play.prefs_singleplayer_opponents_team_b = 0;
        if (this.sliderTeamACount.gameObject.activeInHierarchy) {
            Scene_Play.prefs_singleplayer_opponents_team_a = (int)this.sliderTeamACount.value;
        } else {
            Scene_Play.prefs_singleplayer_opponents_team_a = 0;
        }

        if (this.sliderTeamBCount.gameObject.activeInHierarchy) {
            Scene_Play.prefs_singleplayer_opponents_team_b = (int)this.sliderTeamBCount.value;
        } else {
            Scene_Play.prefs_singleplayer_opponents_team_b = 0;
        }

        // One slot is taken from the team the player picked. Example in TeamDeathMatch with both
        // sliders at 12 and team option 0: team A becomes 11 and team B stays 12.
        if (this.dropdownTeam.gameObject.activeInHierarchy) {
            // In ZombieTDM the mapping is reversed: option 1 takes the slot from team A and option
            // 0 from team B. Zombie1vsAll takes none.
            if (Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.ZombieTDM) {
                if (dropdownTeam.value == 1) {
                    Scene_Play.prefs_singleplayer_opponents_team_a--;
                } else if (dropdownTeam.value == 0) {
                    Scene_Play.prefs_singleplayer_opponents_team_b--;
                }
            } else if (Scene_Play.prefs_singleplayer_gamemode_id != AIGameMode.Zombie1vsAll) {
                if (dropdownTeam.value == 0) {
                    Scene_Play.prefs_singleplayer_opponents_team_a--;
                } else if (dropdownTeam.value == 1) {
                    Scene_Play.prefs_singleplayer_opponents_team_b--;
                }
            }
        } else if (this.sliderTeamACount.gameObject.activeInHierarchy && this.sliderTeamBCount.gameObject.activeInHierarchy) {
            // With no team dropdown but both sliders visible, the slot is taken from team A.
            Scene_Play.prefs_singleplayer_opponents_team_a--;
        }

        if (dropdownTeam.gameObject.activeInHierarchy) {
            Scene_Play.prefs_singleplayer_gamemode_team_id = dropdownTeam.value;
        }
        else {
            Scene_Play.prefs_singleplayer_gamemode_team_id = 0;
        }

        Scene_Play.prefs_singleplayer_gamemode_allow_bazookas = dropdownBazookas.value;
        // Dropdown index 0..2 is stored as difficulty 1..3.
        Scene_Play.prefs_singleplayer_difficulity = dropdownDiffLvl.value + 1;
        Scene_Play.prefs_singleplayer_bRandomGame = false;

        // The load screen is shown before LoadScene replaces the menu scene.
        System_LoadScreen.singleton.ShowLoadScreen();
        SceneManager.LoadScene("Play");
    }
}
