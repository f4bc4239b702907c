/*
 * Checks the daily bonus panel. ClaimableAfter saves a last-play time daysAgo days back and a
 * streak day, restarts on the same data folder and returns the names of the claimable items.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DailyBonusTests
{
    static string ClaimableAfter(int daysAgo, int dayValue)
    {
        PlayerPrefs.SetString("LastPlayedTime", Convert.ToString(DateTime.Now.AddDays(-daysAgo)));
        PlayerPrefs.SetInt("CurrentDayValue", dayValue);
        Harness.Start(Application.persistentDataPath);
        Assert.NotNull(Harness.Find("dailyBonusPanel"));
        return string.Join(" ", MenuUIManager.instance.spawnedDailyBonusItems.Where(d => d.claimButton.interactable).Select(d => d.name));
    }

    [Fact]
    public void FirstLaunchShowsDayOneAndClaimingPaysAndClosesForTheDay()
    {
        Harness.Start();
        Assert.Null(Harness.Find("center"));
        // A first launch offers Day 1 worth 50 coins, and only that day can be claimed.
        Assert.Equal("Day 1 +50", Harness.Text("dayText") + " " + Harness.Text("priceText"));
        Assert.Equal("Day1", string.Join(" ", MenuUIManager.instance.spawnedDailyBonusItems.Where(d => d.claimButton.interactable).Select(d => d.name)));
        Harness.Run("click Day1", "wait 1.5");
        Assert.Null(Harness.Find("dailyBonusPanel"));
        Assert.NotNull(Harness.Find("center"));
        Assert.Equal("50", Harness.Text("coinText"));
        // Claiming moves the streak to day 2 and saves the coins where a restart on the same
        // folder finds them.
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentDayValue"));

        Harness.Start(Application.persistentDataPath);
        Assert.Null(Harness.Find("dailyBonusPanel"));
        Assert.NotNull(Harness.Find("center"));
        Assert.Equal(50, ZPlayerPrefs.GetInt("Coin"));
    }

    [Fact]
    public void StreakGoesOnAfterOneDayRestartsAfterTwoAndStaysOnTheLastDay()
    {
        Harness.Start();
        // A one-day gap continues at day 3 and a later day can't be claimed early, while a two-day
        // gap restarts the streak at Day1.
        Assert.Equal("Day3", ClaimableAfter(1, 3));
        Assert.Contains("Day4 is not interactable", Harness.Run("click Day4"));
        Assert.Equal(0, ZPlayerPrefs.GetInt("Coin"));
        Assert.Equal("Day1", ClaimableAfter(2, 3));
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentDayValue"));
        Assert.Equal("Day7", ClaimableAfter(1, 7));
        Harness.Run("click Day7");
        // Day 7 pays 500, and one day later day 7 is still the day offered.
        Assert.Equal(500, ZPlayerPrefs.GetInt("Coin"));
        Assert.Equal("Day7", ClaimableAfter(1, PlayerPrefs.GetInt("CurrentDayValue")));
    }
}
