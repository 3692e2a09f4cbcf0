/*
 * Plays rounds that end in a miss and checks which ads the game shows and what it stores in the
 * preferences. Printed puts a StringWriter in place of Console.Out for the length of the action,
 * so the test can read what was printed. Miss drives one round to its game-over screens. Each part
 * starts with InPlay, which clears the stored preferences, so the only earlier state is the keys
 * given there.
 */
using System;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class AdsTests
{
    /// <summary>What the ads print while the action runs.</summary>
    static string Printed(Action action)
    {
        // The writer is saved so the finally block can put it back even when the action throws;
        // otherwise the output of every later test would go into this writer.
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    /// <summary>Drops the first container with no ship below and waits for the game over.</summary>
    static void Miss()
    {
        Loaded();
        DropAt(-60);
        // A limit of 1 second means at most 50 steps of 0.02 s; the pause is what marks the miss.
        Until(() => GameController.isGamePaused, 1);
        // The extra 1.5 s lets the game-over screens appear before the caller checks them.
        Engine.Wait(1.5f);
    }

    [Fact]
    public void RewardOfferGivesPointsForTheVideoOnly()
    {
        // First round: declining the offer prints nothing and keeps the 5 points, but a
        // LAST_REWARD_ADD_KEY value is still stored.
        InPlay("POINTS", 5);
        Text earlierScenePoints = GameObject.Find("StoreUI/PointsText").GetComponent<Text>();
        Miss();
        Assert.Empty(Printed(() => Click("RewardAddUI/NoButton")));
        Assert.Equal(5, PlayerPrefs.GetInt("POINTS"));
        Assert.NotEmpty(PlayerPrefs.GetString("LAST_REWARD_ADD_KEY"));
        Assert.True(Shown("MenuUI"));
        Assert.False(Shown("RewardAddUI"));

        // A fresh InPlay clears that value, so the offer is shown again. Accepting prints a
        // rewarded video marked npa=1, which goes with ADD_CONSENT being False in InPlay, and
        // raises the points from 5 to 15.
        InPlay("POINTS", 5);
        Miss();
        Assert.True(Shown("RewardAddUI"));
        string printed = Printed(() => Click("RewardAddUI/YesButton"));
        Assert.Contains("ad: rewarded video", printed);
        Assert.Contains("npa=1", printed);
        Assert.Equal(15, PlayerPrefs.GetInt("POINTS"));
        Assert.NotEmpty(PlayerPrefs.GetString("LAST_REWARD_ADD_KEY"));
        Assert.True(Shown("MenuUI"));
        Assert.False(Shown("RewardAddUI"));
        // The earlier scenes' controllers no longer answer the one video.
        Assert.Equal("Points: 5", earlierScenePoints.text);
    }

    [Fact]
    public void InterstitialShowsAtMostEvery45Seconds()
    {
        // With consent True and an offer recorded just now, the miss brings an interstitial with
        // no extras instead of the offer, and the time of that ad is stored.
        InPlay("ADD_CONSENT", "True", "LAST_REWARD_ADD_KEY", DateTime.Now.ToString());
        string printed = Printed(Miss);
        Assert.Contains("ad: interstitial", printed);
        Assert.Contains("no extras", printed);
        Assert.NotEmpty(PlayerPrefs.GetString("LAST_ADD_TIME"));
        Assert.False(Shown("RewardAddUI"));
        Assert.True(Shown("MenuUI"));

        // Straight after that, the stored LAST_ADD_TIME is still recent, so the second miss prints
        // no ad.
        Click("MenuUI/StartButton");
        Assert.DoesNotContain("ad:", Printed(Miss));
        Assert.False(Shown("RewardAddUI"));
        Assert.True(Shown("MenuUI"));

        // With no ad to load, the game still plays and the game over goes back to the menu.
        MobileAds.Offline = true;
        // The finally block resets the shared static Offline flag, so no other test runs without
        // ads.
        try
        {
            InPlay("LAST_REWARD_ADD_KEY", DateTime.Now.ToString());
            Engine.Step();
            Assert.True(Shown("InGameUI"));
            Assert.DoesNotContain("ad:", Printed(Miss));
            Assert.True(Shown("MenuUI"));
        }
        finally
        {
            MobileAds.Offline = false;
        }
    }

    [Fact]
    public void OfferWaitsForTwoMinutesSinceTheLast()
    {
        // At 125 s since the last offer, two minutes have passed and the offer is shown.
        InPlay("LAST_REWARD_ADD_KEY", DateTime.Now.AddSeconds(-125).ToString());
        Game.GameOver();
        Assert.True(Shown("RewardAddUI"));

        // At 100 s, with an ad also just shown, the offer is not shown.
        InPlay("LAST_REWARD_ADD_KEY", DateTime.Now.AddSeconds(-100).ToString(), "LAST_ADD_TIME", DateTime.Now.ToString());
        Game.GameOver();
        Assert.False(Shown("RewardAddUI"));
    }
}
