/*
 * Checks that the play page's game-mode dropdown and the play dialog agree. The page must list ten
 * distinct modes. For each index, the dialog's Play must store a mode whose label, upper-cased, is
 * the label at that index. The page is built inactive so that its Awake runs only after its
 * dropdowns and sliders are assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameModeTests : GameTest
{
    [Fact]
    public void ModeMenuListsTenModesInTheOrderThePlayDialogAssigns()
    {
        Core.Start(new GameObject("Scene_Test"));
        Core.LoadSystem(typeof(System_LoadScreen));
        new GameObject("LoadScreen").AddComponent<UI_LoadScreen>();

        GameObject page = new GameObject("Content_Play");
        page.SetActive(false);
        Content_Play content = page.AddComponent<Content_Play>();
        content.dropdownGamemode = page.AddComponent<Dropdown>();
        content.dropdownDiffLvl = page.AddComponent<Dropdown>();
        content.sliderTeamACount = page.AddComponent<Slider>();
        content.sliderTeamBCount = page.AddComponent<Slider>();
        page.SetActive(true); // Awake builds the mode list from the enum

        List<string> labels = new List<string>();
        foreach (Dropdown.OptionData o in content.dropdownGamemode.options) labels.Add(o.text);
        Assert.Equal(10, labels.Count);
        // The set of labels also has ten entries, so no mode is listed twice.
        Assert.Equal(10, new HashSet<string>(labels).Count);

        Dialog_PlayPrefs dialog = new GameObject("Dialog_PlayPrefs").AddComponent<Dialog_PlayPrefs>();
        dialog.dropdownGamemode = content.dropdownGamemode;
        dialog.dropdownTeam = dialog.gameObject.AddComponent<Dropdown>();
        dialog.dropdownBazookas = dialog.gameObject.AddComponent<Dropdown>();
        for (int i = 0; i < 10; i++)
        {
            dialog.dropdownGamemode.value = i;
            dialog.Play();
            // Play writes the chosen mode into Scene_Play.prefs_singleplayer_gamemode_id. The
            // dropdown shows labels in capitals, hence the ToUpper.
            Assert.Equal(labels[i], System_Maps.getGameModeLabel(Scene_Play.prefs_singleplayer_gamemode_id).ToUpper());
        }
    }
}
