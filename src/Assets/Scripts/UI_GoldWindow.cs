/*
 * Gold shop window that stays registered with System_Gold while it exists. It starts gold pack
 * purchases through iaps and rewarded-ad requests through System_Main. Each finished ad grants 10
 * gold, and ads are spaced at least 100 seconds apart.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Store;

public class UI_GoldWindow : MonoBehaviour
{
	public GameObject window;
	public AudioClip receivedGoldSound;

	public GameObject GoldTab;
    /// <summary>
    /// This is static, so the cooldown outlasts the window. A value of 0 means no ad has finished
    /// yet, which skips the cooldown check.
    /// </summary>
    private static float lastRewardedAdTime = 0;
    private float MinSecsToShowNextRewardedAd = 100;
	
   
    private void Awake()
	{
		System_Gold.singleton.ui_goldWindow = this;

		GoldTab.SetActive(false);
    }

	private void OnDestroy()
    {
		System_Gold.singleton.ui_goldWindow = null;    
    }
    
    public void RewardAd_Callback_FreeGold(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                lastRewardedAdTime = Time.realtimeSinceStartup;
                System_Gold.GiveGold(10);
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                System_UINotification.SafeShow("VIDEO NOT AVAILABLE RIGHT NOW, TRY AGAIN LATER!");
                break;
        }
    }

    public void RequestBuyGoldPack(UIItemGold goldItem)
    {
        if (iaps.singleton == null)
            return;
        // The pack's enum name is used as the product id.
        iaps.singleton.BuyProductID(goldItem.goldPack.ToString());
    }

	public void RequestGoldRewardAd()
	{
        var secsLeft = MinSecsToShowNextRewardedAd - (Time.realtimeSinceStartup - lastRewardedAdTime);

        // Example: an ad finished at 250 s and the request comes at 300 s. Only 50 s have passed,
        // which is under 100, so the notice says 50s.
        if (lastRewardedAdTime != 0
			&& (Time.realtimeSinceStartup - lastRewardedAdTime) < MinSecsToShowNextRewardedAd)
		{
            System_UINotification.SafeShow("The next reward video for FREE GOLD can be displayed in " + (int)secsLeft + "s");
		}
        else
        {
            System_Main.ShowAd("rewardedVideo", RewardAd_Callback_FreeGold);
        }
	}

	public bool IsVisibile()
    {
		return window.active;
	}
	
	public void Show()
	{
        if (IsVisibile())
        {
            return;
        }
		window.SetActive(true);
	}
	
	public void Hide()
	{
		window.SetActive(false);
	}
}
