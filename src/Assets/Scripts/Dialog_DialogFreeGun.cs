/*
 * Gives the player starting items, either directly or after a rewarded ad or a 10-gold payment
 * chosen in this dialog. Show does nothing for the zombie team in zombie modes. It gives the items
 * without opening the dialog when the full-version flag is set or a purchase happened less than
 * timeForNextAd seconds ago. Every path delivers the items through GiveItemsWithDelay half a
 * second later.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class Dialog_DialogFreeGun : MonoBehaviour {
	public static Dialog_DialogFreeGun Singleton;

    public void Awake()
    {
        Singleton = this;
    }

    public bool IsVisible()
    {
        return this.gameObject.active;
    }
    /// <summary>
    /// Static and measured in Time.time, so the cooldown spans dialog instances; 0 means no
    /// purchase has happened yet.
    /// </summary>
    static float lastBoughTime = 0;
    float timeForNextAd = 360;

    public void RewardAd_Callback_FreeGun(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                {
                    Invoke("GiveItemsWithDelay", 0.5f);
                    // Only a finished ad starts the cooldown; every outcome closes the dialog
                    // below.
                    lastBoughTime = Time.time;
                }
                break;
            case ShowResult.Skipped:
                {

                }
                break;
            case ShowResult.Failed:
                {
                    System_UINotification.SafeShow("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
                }
                break;
            default:
                break;
        }

        this.gameObject.SetActive(false);
    }

    void GiveItemsWithDelay()
    {
        if (PlayerCharacter.Singleton != null)
            PlayerCharacter.Singleton.giveStartingItems();
    }

	public void Show() {
		Singleton = this;
		
		if (Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.Zombie1vsAll || Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.ZombieTDM)
		{
            if (Scene_Play.prefs_singleplayer_gamemode_team_id == 1) //Zombie
            {
				return;
			}
		}
        if (PlayerPrefs.GetInt("full_ver") == 1)
        {
            Invoke("GiveItemsWithDelay", 0.5f);
			return;
		}
        // Example: bought at 100 s, Show at 400 s gives 300 < 360, so the items come free; at 500
        // s the dialog opens.
        if (Time.time - lastBoughTime < timeForNextAd && lastBoughTime != 0)
        {
            Invoke("GiveItemsWithDelay", 0.5f);
            return;
        }

		this.gameObject.SetActive(true);
	}
	public void Response_Yes() {
        System_Main.ShowAd("rewardedVideo", RewardAd_Callback_FreeGun);
	}
	public void Response_Yes_forRewardAd() {
        System_Main.ShowAd("rewardedVideo", RewardAd_Callback_FreeGun);
    }
	public void Response_Yes_forGold() {
        // If the gold can't be taken, the dialog stays open and nothing is given.
        if (System_Gold.TryTakeGold(10)) {
            this.gameObject.SetActive(false);
            lastBoughTime = Time.time;
            Invoke("GiveItemsWithDelay", 0.5f);
        }
	}
	public void Response_No() {
		this.gameObject.SetActive(false);
	}
}
