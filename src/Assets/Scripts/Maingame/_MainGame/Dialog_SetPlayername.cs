/*
 * Nickname dialog: it loads the saved name when enabled, checks the entry, and saves it either
 * after a finished rewarded ad or after paying 5 gold. Verify runs before either payment path, so
 * a rejected name costs nothing.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class Dialog_SetPlayername : MonoBehaviour {
    public InputField playername;

    private void OnEnable() {
        this.playername.text = System_SimplyData.GetString("playername");
    }

    private void OnDisable() {
    }

    public void SaveByRewardAd() {
        if (!this.Verify()) {
            return;
        }
        System_Main.ShowAd("rewardedVideo", RewardAd_Callback_ChangeName, true);
    }

    public void SaveByGold() {
        if (!this.Verify()) {
            return;
        }
        // If TryTakeGold returns false, the dialog stays open and nothing is saved.
        if (System_Gold.TryTakeGold(5))
        {
            this.gameObject.SetActive(false);
            this.Save();
        }
    }

    /// <summary>
    /// Only Finished saves; Failed shows a notice, and Skipped does nothing.
    /// </summary>
    public void RewardAd_Callback_ChangeName(ShowResult result) {
        if (result == ShowResult.Finished)
        {
            this.Save();
        }
        else if (result == ShowResult.Failed)
        {
            System_UINotification.SafeShow("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
        }
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Accepts 2 to 18 characters: "A" is too short and 19 characters are too long. The empty check
    /// comes first, so an empty name gets its own message.
    /// </summary>
    private bool Verify() {
        if (this.playername.text == string.Empty) {
            System_UINotification.SafeShow("Incorrect nickname");
            return false;
        }
        if (this.playername.text.Length > 18) {
            System_UINotification.SafeShow("Too long nickname");
            return false;
        }
        if (this.playername.text.Length < 2) {
            System_UINotification.SafeShow("Too short nickname");
            return false;
        }
        return true;
    }

    public void Save() {
        System_SimplyData.SetString("playername", this.playername.text);
        System_UINotification.SafeShow("Nickname was changed!");
        this.Hide();
    }

    public void Cancel() {
        this.Hide();
    }
}
