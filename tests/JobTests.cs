/*
 * Drives the game's scene through the Play, Scene and Host helpers, one xUnit fact per
 * player-facing job. Each test starts with Play.Fresh, whose name-value pairs preset saved
 * preferences, then advances frames or game time and checks UI objects, PlayerPrefs keys,
 * analytics counts and service state. Tests that preset tuto to 0 start past the tutorial, which
 * is the value FinishFirstTutorial is shown storing. Stamina assertions use ranges because stamina
 * keeps draining across the frames that a kill or a wait spans. Static flags such as
 * StandInStore.NextPurchasePaid and HZIncentivizedAd.NextSkipped are set just before the call they
 * are meant to steer.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.Native;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Analytics = UnityEngine.Analytics.Analytics;

/// <summary>One test for each job the game does for the player, from the action that starts it to what the player sees.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void ARunScoresKillsAndEndsOnAWrongSwipe()
    {
        Play.Fresh(("tuto", 0));
        Play.Start();
        Enemy first = Play.Enemy;
        Play.Kill();
        // TotalScore is read from the type, so it reflects this run: one kill scores 1, and after
        // the miss that 1 becomes BestScore and LastScore.
        Assert.Equal(1, GameController.TotalScore);
        // The killed enemy must be replaced by a live one (a destroyed object tests false) that is
        // a different object.
        Assert.True(Play.Enemy && Play.Enemy != first);
        Play.Miss();
        Assert.True(Play.Game.GameOver);
        Assert.Equal(1, Play.Find<ScoreManager>().BestScore);
        Assert.Equal(1, PlayerPrefs.GetInt("LastScore"));
        Assert.True(Play.Game.NewScoreLabel.activeSelf);
    }

    [Fact]
    public void TheTutorialTeachesEachDirectionThenCountsDownToItsEnd()
    {
        Play.Fresh();
        Play.Start();
        EnemyManager enemies = Play.Find<EnemyManager>();
        string[] stages = { "Right", "Up", "Down" };
        // Nine kills, three per direction: kill / 3 picks both the expected weakness and the
        // TutorialUI child, so kill 4 gives 4 / 3 = 1, which is Up and child 1.
        for (int kill = 0; kill < 9; kill++)
        {
            Assert.Equal(stages[kill / 3], Play.Enemy.debilidad);
            Assert.True(enemies.TutorialUI.GetChild(kill / 3).gameObject.activeSelf);
            Play.Kill();
        }
        Assert.True(enemies.TutorialUI.GetChild(3).gameObject.activeSelf);
        var counts = new System.Collections.Generic.List<string> { enemies.FinishTutorialCounter.text };
        // Frames run until the finish button turns interactable. The counter text is recorded only
        // when it changes, so the list holds each distinct step once.
        while (!enemies.FInishTUtorialBT.interactable)
        {
            Scene.Frame();
            if (counts.Last() != enemies.FinishTutorialCounter.text) counts.Add(enemies.FinishTutorialCounter.text);
        }
        Assert.Equal(new[] { "2", "1", "0", "Tap to continue." }, counts);
        // Stamina is still full after the tutorial and its countdown.
        Assert.Equal(100f, Play.Player.stamina);
        enemies.FinishFirstTutorial();
        Assert.Equal(0, PlayerPrefs.GetInt("tuto", 1));
        Assert.False(enemies.TutorialUI.gameObject.activeSelf);
    }

    [Fact]
    public void StaminaDrainsIsRefundedByKillsAndEndsTheGameAtZero()
    {
        Play.Fresh(("tuto", 0));
        // With no loot, only draining and kill refunds change stamina.
        Play.OnlyLoot(null);
        Play.Start();
        PlayerController player = Play.Player;
        Scene.Wait(2f);
        // Starting from 100, these bounds accept about 10 points drained per second over two
        // seconds.
        Assert.InRange(player.stamina, 78f, 82f);
        Assert.Equal(player.staminaPercent, Play.Game.StaminaBar.fillAmount, 3);
        float before = player.stamina;
        Play.Kill();
        // The bounds read as a refund of 8, less the 3 to 5 points drained while the kill runs.
        Assert.InRange(player.stamina, before + 8f - 5f, before + 8f - 3f);
        player.stamina = 99f;
        Play.Kill();
        // Even from 99, the refund leaves stamina below 100.
        Assert.True(player.stamina < 100f);
        // Eleven seconds is enough to drain from just under 100 to 0 at the rate above; that shows
        // the out-of-stamina panel and ends the game.
        Scene.Wait(11f);
        Assert.True(Play.Game.OutofStaminaGO.activeSelf);
        Assert.True(Play.Game.GameOver);
    }

    [Fact]
    public void AfterAGameOverContinuePlayAgainRestartAndReload()
    {
        Play.Fresh(("tuto", 0));
        Play.Start();
        Play.Kill();
        Play.Miss();
        GameController game = Play.Game;
        // A continue restores full stamina and resumes the same run, and the next miss ends it
        // again.
        Play.Find<UIManager>().ContinueWithVideo();
        Assert.True(game.playing);
        Assert.Equal(100f, Play.Player.stamina);
        Play.Miss();
        Assert.True(game.GameOver);

        Scene.Wait(2f);
        LevelThemeManager themes = Play.Find<LevelThemeManager>();
        themes.Testing = true;
        // With Testing set, the index written here is the one the next start applies; 1 - index
        // switches between themes 0 and 1.
        themes.LevelThemeIndex = 1 - themes.LevelThemeIndex;
        Play.Start();
        Assert.Equal(1, PlayerPrefs.GetInt("numberOfPlayToShowInterstitial"));
        AssertTheme(themes, themes.LevelThemeIndex);
        // After this start there is exactly one enemy, and the earlier run's score is back to 0.
        Assert.Single(Object.FindObjectsOfType<Enemy>());
        Assert.Equal(0, GameController.TotalScore);
        Assert.True(game.playing);

        // RestartGame returns to the start panel after a frame and clears every enemy.
        game.RestartGame();
        Scene.Frame();
        Assert.False(game.playing);
        Assert.True(Play.Find<UIManager>().StartPanel.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<Enemy>());

        game.ResetScene();
        Scene.Wait(0.5f);
        // ResetScene replaces the scene: the old GameController tests false once destroyed, while
        // Play.Game then yields a new one that is already playing.
        Assert.False(game);
        Assert.True(Play.Game.playing);
    }

    [Fact]
    public void PauseStopsTheGameAndUnpauseResumesIt()
    {
        Play.Fresh(("tuto", 0));
        Play.Start();
        Image button = GameObject.Find("PauseButton").GetComponent<Image>();
        // While paused, the button shows PlaySprite and stamina holds to two decimals over two
        // seconds. After unpausing, it shows PauseSprite and one second drains more than 5 points.
        Play.Game.PauseUnpause(button);
        float stamina = Play.Player.stamina;
        Scene.Wait(2f);
        Assert.Equal(Play.Game.PlaySprite, button.sprite);
        Assert.Equal(stamina, Play.Player.stamina, 2);
        Play.Game.PauseUnpause(button);
        Scene.Wait(1f);
        Assert.Equal(Play.Game.PauseSprite, button.sprite);
        Assert.True(Play.Player.stamina < stamina - 5f);
    }

    [Fact]
    public void KillsDropLootAndShowTheirSwipeSpeed()
    {
        Play.Fresh(("tuto", 0));
        Play.OnlyLoot("Coins");
        Play.Start();
        int coins = Bank.bank.coins;
        Play.Kill();
        // Each Coins drop adds 5 both to the bank and to the run's CurrentCoins.
        Assert.Equal(coins + 5, Bank.bank.coins);
        Assert.Equal(5, Play.Game.CurrentCoins);
        Assert.Equal(SwypeSpeed.Fast, SwypeTagManager.lastSwypeSpeed);
        // A fast swipe shows an object named FastTag. The kill after the two-second wait is
        // recorded as slow.
        Assert.NotNull(GameObject.Find("FastTag"));
        Scene.Wait(2f);
        Play.OnlyLoot("KeyPart");
        Play.Kill();
        Assert.Equal(SwypeSpeed.Slow, SwypeTagManager.lastSwypeSpeed);
        Assert.Equal(new[] { 1, 0, 1 }, Play.Game.mySwypes);
        // One KeyPart drop leaves Keys at 1.
        Assert.Equal(1, PlayerPrefs.GetInt("Keys"));
        Play.OnlyLoot("Stamina");
        Play.Player.stamina = 50f;
        Play.Kill();
        // From 50, a kill with Stamina loot must land between 73 and 78.
        Assert.InRange(Play.Player.stamina, 73f, 78f);
    }

    [Fact]
    public void TheDailyChestOpensWithThreeKeys()
    {
        Play.Fresh();
        // A fresh first launch starts the bank at 50 coins.
        Assert.Equal(50, Bank.bank.coins);
        RewardManager reward = Play.Find<RewardManager>();
        // Frames run until the daily chest is available, which also stores a non-empty CacheDate.
        Play.RunUntil(() => reward.CanOpenChest);
        Assert.Equal("New Reward!", reward._Text.text);
        Assert.NotEqual("", PlayerPrefs.GetString("CacheDate"));
        OpenChest chest = Play.Find<OpenChest>();
        PlayerPrefs.SetInt("Keys", 2);
        // With 2 keys the open request leaves CanOpen false; with 3 it sets CanOpen, and the
        // OpenAnim message then pays out.
        chest.UpdateChest();
        chest._OpenChest();
        Assert.False(chest._Animator.GetBool("CanOpen"));
        PlayerPrefs.SetInt("Keys", 3);
        chest.UpdateChest();
        chest._OpenChest();
        Assert.True(chest._Animator.GetBool("CanOpen"));
        chest.SendMessage("OpenAnim");
        Scene.Wait(1f);
        // From 50 coins, the payout adds 25 to 74 coins, spends all keys and clears the pending
        // reward.
        Assert.InRange(Bank.bank.coins, 75, 124);
        Assert.Equal(0, PlayerPrefs.GetInt("Keys"));
        Assert.False(Play.Game.hasReward);
        Assert.Equal(1, Play.Count("Chest taken"));
    }

    /// <summary>
    /// Presses spin, lets a second of game time pass, calls UnSpin, then calls Spin once more.
    /// </summary>
    static void Spin(SpinMachine machine)
    {
        machine.Spin();
        Scene.Wait(1f);
        machine.UnSpin();
        machine.Spin();
    }

    [Fact]
    public void TheSlotMachinePaysCoinsOrSkinPiecesForItsPrice()
    {
        Play.Fresh(("Coins", 600));  // and the first launch's 50
        SpinMachine machine = Play.Find<SpinMachine>();
        var rewards = machine._RewardItems.ToList();
        // Only the 100-coin rewards are kept, so any payout is 100. From 650 coins, the range 660
        // to 679 then means 71 to 90 coins were charged in all.
        machine._RewardItems.RemoveAll(r => r.GivenCoins != 100);
        Spin(machine);
        Assert.InRange(Bank.bank.coins, 660, 679);
        Assert.Equal(1, Play.Count("Machine Spin"));

        machine._RewardItems.Clear();
        // Only the character-1 reward is left: three spins give 3 pieces, unlock skin 1 and drop
        // that reward from the pool.
        machine._RewardItems.Add(rewards.Single(r => r.characterIndex == 1));
        for (int i = 0; i < 3; i++) Spin(machine);
        Assert.Equal(3, PlayerPrefs.GetInt("Skin_coins_1"));
        Assert.Empty(machine._RewardItems);
        Assert.True(Play.Find<SkinManager>().SkinButtons[1].interactable);
        Assert.Equal(1, Play.Count("Skin - 1 Unlocked"));

        machine._RewardItems.Add(rewards.Single(r => r.GivenCoins == 50));
        // The bank holds exactly the price, so paying it disables the button. A 100-coin credit
        // re-enables it on the next frame.
        Bank.bank.coins = (int)machine.CurrentPrice;
        Spin(machine);
        Assert.False(machine.SpinButton.interactable);
        Bank.bank.CreditCoin(100);
        Scene.Frame();
        Assert.True(machine.SpinButton.interactable);
    }

    [Fact]
    public void ASkinChangesThePlayerAndIsKeptForTheNextStart()
    {
        // Three pieces of skin 2 unlock button 2 while button 1 stays locked, so a SkinButtons
        // index equals the skin number.
        Play.Fresh(("Skin_coins_2", 3));
        SkinManager skins = Play.Find<SkinManager>();
        Assert.True(skins.SkinButtons[2].interactable);
        Assert.False(skins.SkinButtons[1].interactable);
        UIManager ui = Play.Find<UIManager>();
        ui.OpenSkins();
        // Choosing a skin swaps the animator controller, closes the panel and survives ResetScene.
        Play.Player.SetSkin(2);
        Assert.Equal("Skin2", Play.Player._animator.runtimeAnimatorController.name);
        Assert.False(ui.SkinsPanel.activeSelf);
        Play.Game.ResetScene();
        Scene.Wait(0.2f);
        Assert.Equal("Skin2", Play.Player._animator.runtimeAnimatorController.name);
    }

    [Fact]
    public void APlainPurchaseUnlocksNothing()
    {
        Play.Fresh();
        Purchaser purchaser = Play.Find<Purchaser>();
        // Without a paid store result, BuyCharacter(0) writes no pieces to Skin_coins_1 and keeps
        // its buy button.
        purchaser.BuyCharacter(0);
        Assert.Equal(0, PlayerPrefs.GetInt("Skin_coins_1"));
        Assert.True(purchaser.BuyButtons[0].activeSelf);
        Assert.False(Play.Find<SkinManager>().SkinButtons[1].interactable);
    }

    [Fact]
    public void APaidPurchaseUnlocksItsCharacter()
    {
        Play.Fresh();
        Purchaser purchaser = Play.Find<Purchaser>();
        StandInStore.NextPurchasePaid = true;
        // BuyCharacter(1) maps to skin 2: it writes 3 pieces to Skin_coins_2, hides BuyButtons[1]
        // and removes character 2 from the slot-machine pool without leaving duplicates.
        purchaser.BuyCharacter(1);
        Assert.Equal(3, PlayerPrefs.GetInt("Skin_coins_2"));
        Assert.False(purchaser.BuyButtons[1].activeSelf);
        Assert.True(Play.Find<SkinManager>().SkinButtons[2].interactable);
        List<SpinMachine.RewardItem> pool = Play.Find<SpinMachine>()._RewardItems;
        Assert.DoesNotContain(pool, r => r.characterIndex == 2);
        Assert.Equal(pool.Count, pool.Distinct().Count());
    }

    [Fact]
    public void AdsShowAtStartAndTheRewardedVideoDoublesTheRunsCoins()
    {
        Play.Fresh(("tuto", 0));
        // Within two seconds of launch the bottom banner shows and one interstitial presentation
        // is counted.
        Scene.Wait(2f);
        Assert.Equal(HZBannerShowOptions.POSITION_BOTTOM, HZBannerAd.ShownAt);
        Assert.Equal(1, Play.Count("Ad Presentation - Interestial"));
        Play.OnlyLoot("Coins");
        Play.Start();
        for (int i = 0; i < 3; i++) Play.Kill();
        Play.Miss();
        AdsManager ads = AdsManager.instance;
        Assert.True(ads.WatchADButton.activeSelf);
        // Three 5-coin kills make 15, offered as 15x2. A skipped video pays the plain 15 and keeps
        // the button; a fetched and watched one pays 30 and hides it.
        Assert.Equal("15x2", ads.MultiplierText.text);
        HZIncentivizedAd.NextSkipped = true;
        ads.ShowReward();
        Assert.Equal(50 + 15, Bank.bank.coins);
        Assert.True(ads.WatchADButton.activeSelf);
        HZIncentivizedAd.Fetch();
        ads.ShowReward();
        Assert.Equal(50 + 15 + 30, Bank.bank.coins);
        Assert.False(ads.WatchADButton.activeSelf);
    }

    [Fact]
    public void TheMuteChoiceAndTheMixerVolumes()
    {
        Play.Fresh(("mute", 1));
        SoundManager sound = Play.Find<SoundManager>();
        // A saved mute of 1 starts on the muted snapshot; unmuting switches the snapshot and saves
        // 0.
        Assert.Same(sound.muted, sound.Mixer.currentSnapshot);
        sound.UnmuteAudio();
        Assert.Same(sound.unmuted, sound.Mixer.currentSnapshot);
        Assert.Equal(0, PlayerPrefs.GetInt("mute", 1));
        sound.ToggleAudio(false);
        sound.ToggleSounds(true);
        // Music off with sounds on gives these mixer values: -80 for MusicVol and 4 for FXVol.
        sound.Mixer.GetFloat("MusicVol", out float music);
        sound.Mixer.GetFloat("FXVol", out float fx);
        Assert.Equal(-80f, music);
        Assert.Equal(4f, fx);
    }

    [Fact]
    public void EveryFifthKillDropsAKeyPartWhileARewardIsPending()
    {
        Play.Fresh(("tuto", 0));
        // The chest is made available first, so a reward is pending during the run. The fifth kill
        // gives a key, and once hasReward is cleared five more kills give none.
        Play.RunUntil(() => Play.Find<RewardManager>().CanOpenChest);
        Play.OnlyLoot(null);
        Play.Start();
        for (int i = 0; i < 4; i++) Play.Kill();
        Assert.Equal(0, PlayerPrefs.GetInt("Keys"));
        Play.Kill();
        Assert.Equal(1, PlayerPrefs.GetInt("Keys"));
        Play.Game.hasReward = false;
        for (int i = 0; i < 5; i++) Play.Kill();
        Assert.Equal(1, PlayerPrefs.GetInt("Keys"));
    }

    static void AssertTheme(LevelThemeManager themes, int index)
    {
        // Each of the four background objects must show the texture at the same position in the
        // theme's BackgroundImages.
        for (int i = 0; i < 4; i++)
            Assert.Same(themes.LevelThemesX[index].BackgroundImages[i], themes.BackgroundObjects[i].material.GetTexture("_MainTex"));
    }

    [Fact]
    public void TheBackgroundTakesAThemeAtStartAndOnRestart()
    {
        Play.Fresh();
        LevelThemeManager themes = Play.Find<LevelThemeManager>();
        AssertTheme(themes, themes.LevelThemeIndex);
        themes.Testing = true;
        themes.LevelThemeIndex = 1 - themes.LevelThemeIndex;
        // With Testing set, a restart applies the switched index.
        Play.Game.RestartGame();
        AssertTheme(themes, themes.LevelThemeIndex);
    }

    [Fact]
    public void TheTrailFollowsThePointerWhileTheButtonIsHeld()
    {
        Play.Fresh();
        trailManager trail = Play.Find<trailManager>();
        // Pressing at screen point 800, 1200 takes two frames to place TrailP 10 units along the
        // camera ray through that point and to show the sparks.
        Host.SetMouse(true, new Vector3(800f, 1200f, 0f));
        Scene.Frame();
        Scene.Frame();
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Assert.Equal(0f, Vector3.Distance(GameObject.Find("TrailP").transform.position, ray.origin + ray.direction * 10f), 3);
        Assert.True(trail.sparks.gameObject.activeSelf);
        // Releasing the button hides the sparks and drops any grabbed object.
        Host.SetMouse(false, Input.mousePosition);
        Scene.Frame();
        Assert.False(trail.sparks.gameObject.activeSelf);
        Assert.Null(trail.grabbed);
        // Faking a recent milk touch raises maxtouches to 5; 3.1 seconds later it is back to 1
        // with the flag cleared.
        trail.milktouch = true;
        trail.lasttime = Time.time;
        Scene.Frame();
        Assert.Equal(5, trail.maxtouches);
        Scene.Wait(3.1f);
        Assert.False(trail.milktouch);
        Assert.Equal(1, trail.maxtouches);
    }

    [Fact]
    public void ASignedInPlayersScoreReachesTheLeaderboard()
    {
        Play.Fresh(("tuto", 0));
        Play.Start();
        Play.Kill();
        Play.Kill();
        Play.Miss();
        // A signed-in player's two-point score is posted under the GPGDemo leaderboard ID, and the
        // scores button is enabled.
        Assert.True(Social.localUser.authenticated);
        Assert.True(Play.Game.ShowScoresButton.interactable);
        Assert.Equal(2, NativeClient.Leaderboards[Play.Find<GPGDemo>().LeaderboardID]);
    }

    [Fact]
    public void InTheEditorTheDummyClientRefusesSignInAndScores()
    {
        // The leading true is the only change from the test above; with it the client stays signed
        // out and posts nothing.
        Play.Fresh(true, ("tuto", 0));
        Play.Start();
        Play.Kill();
        Play.Miss();
        Assert.False(Social.localUser.authenticated);
        Assert.False(Play.Game.ShowScoresButton.interactable);
        Assert.Empty(NativeClient.Leaderboards);
    }

    [Fact]
    public void GameOversAreReportedWithCauseSkinAndSwipeSpeed()
    {
        Play.Fresh(("tuto", 0), ("Skin", 1));
        Play.Start();
        Play.Kill();
        Play.Miss();
        // Exactly one gameOver event is sent for the miss, carrying score, skin and swipe speed.
        // The run that drains to zero then adds one gameOver: Stamina event.
        var normal = Analytics.Events.Single(e => e.Key.StartsWith("gameOver"));
        Assert.Equal("gameOver: Normal", normal.Key);
        Assert.Equal(1, normal.Value["score"]);
        Assert.Equal(1, normal.Value["Skin used"]);
        Assert.Equal("Fast", normal.Value["Swipe Speed"]);
        Play.Start();
        Scene.Wait(11f);
        Assert.Equal(1, Play.Count("gameOver: Stamina"));
    }

    [Fact]
    public void TheStartScreenEnemyAnimatesAndCoinParticlesSound()
    {
        Play.Fresh();
        // The start-screen enemy's animator parameters are set at launch. The chest particles'
        // sound starts one frame after PlayParticles.
        Animator enemy = GameObject.Find("StartScreenEnemy").GetComponent<Animator>();
        Assert.True(enemy.GetBool("Attack"));
        Assert.Equal(2, enemy.GetInteger("Color"));
        OpenChest chest = Play.Find<OpenChest>();
        AudioSource sound = chest._partielces.GetComponent<AudioSource>();
        Assert.False(sound.isPlaying);
        chest.PlayParticles();
        Scene.Frame();
        Assert.True(sound.isPlaying);
    }
}
