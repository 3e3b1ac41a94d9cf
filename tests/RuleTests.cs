/*
 * Checks the game's rules by driving scenes through the Play, Scene and Host helpers and asserting
 * on PlayerPrefs, scene objects and recorded Analytics events. Most tests begin with Play.Fresh,
 * some passing PlayerPrefs key/value pairs to it. Tests that rely on chance seed Unity's Random
 * first and assert counts inside ranges, so they check proportions rather than exact sequences.
 * The PlayerPrefs keys and event names are matched as exact strings, so they must stay in step
 * with what the game writes.
 */
using System.Collections.Generic;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Analytics = UnityEngine.Analytics.Analytics;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void LootRollsRaiseTheTotalTo100AndGiveEmergencyHelp()
    {
        Play.Fresh();
        // The fixed seed makes the ranges below hold on every run, and each range is set around
        // the expected count: 67 % of 2000 is 1340 empty rolls, checked as 1240 to 1440.
        Random.InitState(7);
        LootManager loot = Play.Find<LootManager>();
        // Count rolls GetItem 2000 times and counts the names that match, and the null-conditional
        // makes a null name count the rolls that return no item.
        int Count(SwypeSpeed speed, string name) => Enumerable.Range(0, 2000).Count(_ => loot.GetItem(speed)?.name == name);
        // At normal speed coins 20, stamina 10 and a key part 3 make 33, raised to 100: two rolls in three give nothing.
        Assert.InRange(Count(SwypeSpeed.Normal, null), 1240, 1440);
        // Coins at 20 of 100 expect 400 of 2000.
        Assert.InRange(Count(SwypeSpeed.Normal, "Coins"), 320, 480);
        // Fast, stamina has 15 of 100; below 35 % stamina half the rolls first try emergency help (stamina 60 of 100).
        Assert.InRange(Count(SwypeSpeed.Fast, "Stamina"), 230, 370);
        // Stamina 20 is below the 35 % line, so emergency help starts. About 1000 rolls try it at
        // 60 %, giving some 600 stamina, and the normal 15 % chance adds the rest of the 700 to
        // 880.
        Play.Player.stamina = 20f;
        Assert.InRange(Count(SwypeSpeed.Fast, "Stamina"), 700, 880);
        // Slow speed with the same low stamina expects far fewer stamina drops, 60 to 150 of 2000.
        Assert.InRange(Count(SwypeSpeed.Slow, "Stamina"), 60, 150);
        // When emergency help gives nothing, the normal roll is not widened by its chances.
        Play.OnlyLoot("Coins");
        // With coins as the only loot, every fast roll must return coins, whether emergency help
        // ran or not.
        Assert.Equal(2000, Count(SwypeSpeed.Fast, "Coins"));
    }

    [Fact]
    public void EnemyTypesArePickedByTheirChances()
    {
        Random.InitState(3);
        // The weights 1, 3 and 6 add up to 10, so 3000 picks expect about 300, 900 and 1800.
        var types = new[] { new EnemyType(Color.white, 1f), new EnemyType(Color.white, 3f), new EnemyType(Color.white, 6f) };
        List<EnemyType> picks = Enumerable.Range(0, 3000).Select(_ => EnemyType.getRandomType(types)).ToList();
        Assert.InRange(picks.Count(t => t == types[0]), 230, 370);
        Assert.InRange(picks.Count(t => t == types[1]), 800, 1000);
        Assert.InRange(picks.Count(t => t == types[2]), 1700, 1900);
    }

    [Fact]
    public void OnlyAStrictlyBetterScoreIsARecord()
    {
        Play.Fresh();
        ScoreManager scores = Play.Find<ScoreManager>();
        // The first score beats an empty best, but an equal 5 and a lower 3 are no records. The
        // lower score still becomes LastScore while BestScore stays 5.
        Assert.True(scores.SetScore(5));
        Assert.False(scores.SetScore(5));
        Assert.False(scores.SetScore(3));
        Assert.Equal(5, PlayerPrefs.GetInt("BestScore"));
        Assert.Equal(3, PlayerPrefs.GetInt("LastScore"));
    }

    [Fact]
    public void TheTutorialLocksTheOtherDirectionsByScore()
    {
        Play.Fresh();
        Play.Start();
        // Each row holds the two directions locked in that stage. Swiping them must neither score
        // nor end the game, and three kills move play to the next stage, so the score stays at
        // stage × 3.
        string[][] locked = { new[] { "Up", "Down" }, new[] { "Right", "Down" }, new[] { "Right", "Up" } };
        for (int stage = 0; stage < 3; stage++)
        {
            foreach (string direction in locked[stage])
            {
                Play.Swipe(direction);
                Assert.Equal(stage * 3, GameController.TotalScore);
                Assert.True(Play.Game.playing);
            }
            for (int kill = 0; kill < 3; kill++) Play.Kill();
        }
    }

    [Fact]
    public void TheSpinPriceGrowsWithThePiecesOwned()
    {
        Play.Fresh();
        SpinMachine machine = Play.Find<SpinMachine>();
        // With no pieces owned the price is 100. One skin with 3 pieces raises it to 200, and
        // three such skins raise it to 1000.
        Assert.Equal(100f, machine.CurrentPrice);
        PlayerPrefs.SetInt("Skin_coins_1", 3);
        machine.RecalculatePrices();
        Assert.Equal(200f, machine.CurrentPrice);
        PlayerPrefs.SetInt("Skin_coins_2", 3);
        PlayerPrefs.SetInt("Skin_coins_3", 3);
        machine.RecalculatePrices();
        Assert.Equal(1000f, machine.CurrentPrice);
    }

    [Fact]
    public void KeyPartsStopAtThree()
    {
        Play.Fresh();
        // Starting from 2 keys, one part reaches the cap of 3.
        PlayerPrefs.SetInt("Keys", 2);
        Play.Find<LootManager>().GetKeypart();
        Scene.Frame();
        Assert.Equal(3, PlayerPrefs.GetInt("Keys"));
        Play.Find<LootManager>().GetKeypart();
        // Neither a further GetKeypart nor an AddKeyPart message may push the count past 3, and
        // only a single Item is left in the scene.
        ItemJob.job.SendMessage("AddKeyPart");
        Scene.Frame();
        Assert.Equal(3, PlayerPrefs.GetInt("Keys"));
        Assert.Single(Object.FindObjectsOfType<Item>());
    }

    /// <summary>
    /// Sets both time and score to value so one helper serves either event type. The listener logs
    /// name@rounded when(), and tests compare these strings to see when each event fired.
    /// </summary>
    static EventScheduler.ScheduledEvent Event(string name, EventScheduler.EventType type, int value, List<string> log, System.Func<float> when)
    {
        var scheduled = new EventScheduler.ScheduledEvent { name = name, type = type, time = value, score = value, callbacks = new UnityEvent() };
        scheduled.callbacks.AddListener(() => log.Add(name + "@" + Mathf.RoundToInt(when())));
        return scheduled;
    }

    [Fact]
    public void ScheduledEventsByKills()
    {
        Play.Fresh(("tuto", 0));
        Play.OnlyLoot(null);
        var log = new List<string>();
        EventScheduler scheduler = Play.Find<EventScheduler>();
        scheduler.uniqueEvents = new[] { Event("once", EventScheduler.EventType.Score, 2, log, () => Play.Game.hitCount) };
        scheduler.periodicEvents = new[] { Event("every3", EventScheduler.EventType.Score, 3, log, () => Play.Game.hitCount) };
        scheduler.SetupEvents();
        Play.Start();
        for (int i = 0; i < 7; i++) Play.Kill();
        // "once" fires at kill 2 and "every3" at kills 3 and 6. The seventh kill falls short of 9.
        Assert.Equal(new[] { "once@2", "every3@3", "every3@6" }, log);

        // Unique events alone, two of them on one score: each fires.
        log.Clear();
        System.Func<float> hits = () => Play.Game.hitCount;
        scheduler.uniqueEvents = new[] { Event("a", EventScheduler.EventType.Score, 1, log, hits), Event("b", EventScheduler.EventType.Score, 3, log, hits), Event("c", EventScheduler.EventType.Score, 3, log, hits) };
        scheduler.periodicEvents = new EventScheduler.ScheduledEvent[0];
        scheduler.SetupEvents();
        // A miss and a new start reset hitCount, which is why "a" logs at 1.
        Play.Miss();
        Play.Start();
        for (int i = 0; i < 3; i++) Play.Kill();
        Assert.Equal(new[] { "a@1", "b@3", "c@3" }, log);

        // One periodic event a kill, however many games have started.
        log.Clear();
        scheduler.uniqueEvents = new EventScheduler.ScheduledEvent[0];
        scheduler.periodicEvents = new[] { Event("p", EventScheduler.EventType.Score, 2, log, hits), Event("q", EventScheduler.EventType.Score, 2, log, hits) };
        scheduler.SetupEvents();
        for (int game = 0; game < 2; game++)
        {
            Play.Miss();
            Play.Start();
        }
        for (int i = 0; i < 4; i++) Play.Kill();
        // p and q both have period 2, yet q logs at 3. Only one periodic event fires per kill, so
        // q waits one kill, and two restarts do not double the firings.
        Assert.Equal(new[] { "p@2", "q@3", "p@4" }, log);
    }

    [Fact]
    public void ScheduledEventsBySeconds()
    {
        Play.Fresh();
        var log = new List<string>();
        float start = 0f;
        EventScheduler scheduler = Play.Find<EventScheduler>();
        scheduler.uniqueEvents = new[] { Event("once", EventScheduler.EventType.Time, 2, log, () => Time.time - start) };
        scheduler.periodicEvents = new[]
        {
            Event("a", EventScheduler.EventType.Time, 3, log, () => Time.time - start),
            Event("b", EventScheduler.EventType.Time, 5, log, () => Time.time - start)
        };
        scheduler.SetupEvents();
        // Start is taken just before the game-start trigger, so logged seconds count from there.
        start = Time.time;
        EventManager.TriggerGameStart();
        Scene.Wait(12.5f);
        // Periodic events run one after another, each timer counting from the previous firing: a
        // at 3, b at 3 + 5 = 8, a at 8 + 3 = 11. The next b would come at 16, after the 12.5 s
        // wait.
        Assert.Equal(new[] { "once@2", "a@3", "b@8", "a@11" }, log);
    }

    [Fact]
    public void TheDailyRewardCountsDownFromTheDateHeader()
    {
        // The countdown is worked out from the served Date header against the cached date. Moving
        // CacheDate earlier and calling UpdateStatus makes a new reward due.
        WebServer.Date = "Mon, 14 Dec 2026 10:00:00 GMT";
        Play.Fresh(("FirstFree", 0), ("FirstDate", 1), ("CacheDate", "Mon, 14 Dec 2026 05:00:00 GMT"));
        RewardManager reward = Play.Find<RewardManager>();
        Play.RunUntil(() => reward.LogText.text.Contains("Today"));
        Assert.Equal("18:59", reward._Text.text);
        Assert.False(reward.CanOpenChest);
        PlayerPrefs.SetString("CacheDate", "Sun, 13 Dec 2026 09:00:00 GMT");
        reward.UpdateStatus();
        Assert.Equal("New Reward!", reward._Text.text);
        Assert.True(reward.CanOpenChest);
    }

    [Fact]
    public void AFailedDateRequestShowsNoInternetAndLeavesTheRewardShut()
    {
        // Drop makes the date request fail, so the label shows, the timer shows "--:--" and the
        // button stays off. ManageStatus retries once the request works again.
        WebServer.Drop = true;
        Play.Fresh(("FirstFree", 0));
        RewardManager reward = Play.Find<RewardManager>();
        Play.RunUntil(() => reward.NoInternetLabel.activeSelf);
        Assert.Equal("--:--", reward._Text.text);
        Assert.False(reward.rewardButton.interactable);
        WebServer.Drop = false;
        reward.ManageStatus();
        Play.RunUntil(() => !reward.NoInternetLabel.activeSelf);
    }

    [Fact]
    public void AnInterstitialEveryFifthGameOrAfterTwoMinutes()
    {
        Play.Fresh();
        // The play counter is 1 after a fresh start and drops to 0 within two seconds.
        Assert.Equal(1, PlayerPrefs.GetInt("numberOfPlayToShowInterstitial"));
        Scene.Wait(2f);
        Assert.Equal(0, PlayerPrefs.GetInt("numberOfPlayToShowInterstitial"));
        AdsManager ads = AdsManager.instance;
        for (int played = 1; played <= 4; played++)
        {
            ads.ShowAdsGameOver();
            Assert.Equal(played, PlayerPrefs.GetInt("numberOfPlayToShowInterstitial"));
        }
        // The fifth game over tries an interstitial with none loaded and logs exactly one
        // "Interstial - fail" event. The sixth sets the counter back to 0.
        ads.ShowAdsGameOver();
        Assert.Single(Analytics.Events, e => e.Value != null && Equals(e.Value["View"], "Interstial - fail"));
        ads.ShowAdsGameOver();
        Assert.Equal(0, PlayerPrefs.GetInt("numberOfPlayToShowInterstitial"));
        HZInterstitialAd.Fetch();
        // After a fetch and more than two minutes, one game over presents an ad. The next call
        // adds no presentation and leaves the counter at 1.
        Host.Step(121f);
        ads.ShowAdsGameOver();
        Assert.Equal(4, Play.Count("Ad Presentation - Interestial"));
        ads.ShowAdsGameOver();
        Assert.Equal(4, Play.Count("Ad Presentation - Interestial"));
        Assert.Equal(1, PlayerPrefs.GetInt("numberOfPlayToShowInterstitial"));
    }

    [Fact]
    public void SwipeSpeedClassesAtGameOver()
    {
        Play.Fresh(("tuto", 0));
        Play.Start();
        GameController game = Play.Game;
        object SpeedAtGameOver(int fast, int normal, int slow)
        {
            // The array order is fast, normal, slow. A score of 1 is set before each trigger, and
            // the class is read from the latest gameOver event.
            game.mySwypes = new[] { fast, normal, slow };
            GameController.TotalScore = 1;
            EventManager.TriggerGameOver();
            return Analytics.Events.Last(e => e.Key.StartsWith("gameOver")).Value["Swipe Speed"];
        }
        // Counts of 3/1/1 class as Normal, 5/0/0 as Fast and 0/1/2 as Slow.
        Assert.Equal("Normal", SpeedAtGameOver(3, 1, 1));
        Assert.Equal("Fast", SpeedAtGameOver(5, 0, 0));
        Assert.Equal("Slow", SpeedAtGameOver(0, 1, 2));
    }
}
