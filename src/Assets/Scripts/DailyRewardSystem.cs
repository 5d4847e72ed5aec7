/*
 * Shows a five-day rotating daily reward strip and lets the player claim today's gold once per
 * calendar day by watching a rewarded ad. ProcessDailyRewards derives today's slot from the stored
 * reward day count, checks earlier slots, dims the rest and toggles the before/after-claim
 * elements. ClaimReward stores the amount and starts the ad, and only a finished ad grants the
 * gold, advances the stored day and date, and reruns ProcessDailyRewards. Days are compared as
 * whole days counted from DateTime.Today.Ticks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class DailyRewardSystem : MonoBehaviour
{
    public GameObject window;
    public DailyRewardItem[] DailyRewards;
    public Button ClaimRwrd;
    /// <summary>
    /// Set only while today's slot is still claimable; null means there is nothing to claim.
    /// </summary>
    DailyRewardItem TodayDailyRewardItem;

    public GameObject[] ElementsToShowBeforeClaimed;
    public GameObject[] ElementsToShowAfterClaimed;

    void Awake()
    {
        // Fills the strip on creation, so it is correct before Show is first called.
        ProcessDailyRewards();
    }
    public void Show()
    {
        window.SetActive(true);
        // Rerun on every Show because the date may have changed since Awake.
        ProcessDailyRewards();
    }
    public void Hide()
    {
        window.SetActive(false);
    }
    public void ProcessDailyRewards()
    {
        // Yields a slot from 1 to 5: a stored count of 7 gives 7 % 5 + 1 = 3, so days 1 and 2 get
        // checkmarks.
        int currentDay = (System_Main.GetLastRewardDayNum() % 5) + 1;
        TodayDailyRewardItem = null;

        foreach (DailyRewardItem item in DailyRewards)
        {
            if (item.day < currentDay)
            {
                item.Checkmark.SetActive(true);
            }
            else if (item.day == currentDay)
            {
                //same day
                if (System_Main.GetLastRewardMonthDay() == (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay))
                {
                    // Already claimed today, so the slot stays dimmed and TodayDailyRewardItem
                    // stays null.
                    item.Checkmark.SetActive(false);
                    item.GetComponent<CanvasGroup>().alpha = 0.6f;
                }
                else
                {
                    item.Checkmark.SetActive(false);
                    item.GetComponent<CanvasGroup>().alpha = 1f;
                    // This is the only branch that makes ClaimReward do anything.
                    TodayDailyRewardItem = item;
                }
            }
            else
            {
                item.Checkmark.SetActive(false);
                item.GetComponent<CanvasGroup>().alpha = 0.6f;
            }

            item.TxtAmount.text = item.amount.ToString() + " C";
            item.TxtDay.text = "DAY " + item.day.ToString();
        }

        // The same day-number test decides whether the claim button works and which element group
        // is shown.
        if (System_Main.GetLastRewardMonthDay() == (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay))
        {
            ClaimRwrd.interactable = false;

            foreach (GameObject g in ElementsToShowBeforeClaimed)
            {
                g.SetActive(false);
            }
            foreach (GameObject g in ElementsToShowAfterClaimed)
            {
                g.SetActive(true);
            }
        }
        else
        {
            ClaimRwrd.interactable = true;

            foreach (GameObject g in ElementsToShowBeforeClaimed)
            {
                g.SetActive(true);
            }
            foreach (GameObject g in ElementsToShowAfterClaimed)
            {
                g.SetActive(false);
            }
        }

    }
    /// <summary>
    /// Holds the amount between ClaimReward and the ad callback.
    /// </summary>
    private int GoldForDailyReward;
    public void ClaimReward()
    {
        if (TodayDailyRewardItem == null)
            return;

        GoldForDailyReward = TodayDailyRewardItem.amount;
        System_Main.ShowAd("rewardedVideo", Callback_RewardAd_DailyReward);
    }
    public void Callback_RewardAd_DailyReward(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                {

                    // Gold, the stored day count and the stored day number change only for a
                    // finished ad; a skipped ad grants nothing and leaves the reward claimable.
                    System_Gold.GiveGold(GoldForDailyReward);
                    System_UINotification.SafeShow("You have received your DAILY REWARD, come back tomorrow to grab a more valuable one!");

                    System_Main.SetRewardDayNum();
                    System_Main.SetRewardMonthDay((int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay));

                    ProcessDailyRewards();
                }
                break;
            case ShowResult.Skipped:
                {

                }
                break;
            case ShowResult.Failed:
                {
                    System_UINotification.SafeShow("Video not available right now, try again soon!");
                }
                break;
            default:
                break;
        }
    }
}
