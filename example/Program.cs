/*
 * Runs the game as a text loop: Main loads the scene through Scene, then takes commands from the
 * arguments or, when there are none, from standard input until input ends or a quit. Do sends each
 * command to the game's own handler or to simulated touch and mouse input, then runs frames so the
 * game can react. State prints one summary line after every command, failed ones included.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the game in a terminal: one command a line, from the arguments or from standard input,
/// each one thing the player does; after each, one line of state.
/// </summary>
public static class Program
{
    const string Help = "commands: play, swipe right|up|down|left, wait N, continue, reward, finish, restart, reset, pause, "
        + "spin, chest, skin N, buy N, music on|off, sounds on|off, mute, unmute, drag X Y, release, quit";

    public static void Main(string[] args)
    {
        Console.WriteLine(Help);
        Scene.Load();
        Console.WriteLine(State());
        // With any argument given, each argument is one whole command and standard input is never
        // read.
        foreach (string line in args.Length > 0 ? args : Lines())
        {
            string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            Console.WriteLine("> " + string.Join(" ", words));
            // A malformed command throws FormatException or IndexOutOfRangeException and prints
            // the help; that covers an unknown word, a missing or unparsable number, or an index
            // past an array. Any other exception is logged, and the loop goes on.
            try
            {
                Do(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(Help);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Console.WriteLine(State());
        }
    }

    /// <summary>
    /// Lines are read lazily, one per iteration, so each command runs before the next line is asked
    /// for.
    /// </summary>
    static IEnumerable<string> Lines()
    {
        for (string line; (line = Console.ReadLine()) != null;) yield return line;
    }

    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any system locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>What the player's touch or the button does, then the frames that follow it.</summary>
    static void Do(string[] words)
    {
        GameController game = Find<GameController>();
        switch (words[0])
        {
            case "play":
                EventManager.TriggerGameStart();
                break;
            case "swipe":
                // Checked first so that an unknown direction prints the help. Swipes also accepts
                // left, which Scene.Directions has no attack entry for.
                if (!Scene.Swipes.ContainsKey(words[1])) throw new FormatException();
                Scene.Swipe(words[1]);
                break;
            case "wait":
                // Returns rather than breaks, so wait adds no extra half second: "wait 2" runs two
                // seconds of frames.
                Scene.Wait(Number(words[1]));
                return;
            case "continue":
                Find<UIManager>().ContinueWithVideo();
                break;
            case "reward":
                if (AdsManager.instance.WatchADButton.activeSelf) AdsManager.instance.ShowReward();
                else Console.WriteLine("the watch-ad button is not shown");
                break;
            case "finish":
                EnemyManager enemies = Find<EnemyManager>();
                if (enemies.FInishTUtorialBT.interactable) enemies.FinishFirstTutorial();
                else Console.WriteLine("the finish button is not ready: " + enemies.FinishTutorialCounter.text);
                break;
            case "restart":
                game.RestartGame();
                break;
            case "reset":
                game.ResetScene();
                break;
            case "pause":
                game.PauseUnpause(GameObject.Find("PauseButton").GetComponent<Image>());
                break;
            case "spin":
                Spin();
                break;
            case "chest":
                OpenChest chest = Find<OpenChest>();
                chest.UpdateChest();
                chest._OpenChest();
                if (chest._Animator.GetBool("CanOpen")) chest.SendMessage("OpenAnim");
                Scene.Wait(2.5f);
                Console.WriteLine("daily reward: " + Find<RewardManager>()._Text.text);
                break;
            case "skin":
                // The cast truncates, so "skin 1.9" picks skin 1. An index past SkinButtons throws
                // IndexOutOfRangeException and prints the help.
                int skin = (int)Number(words[1]);
                if (Find<SkinManager>().SkinButtons[skin].interactable)
                {
                    Find<PlayerController>().SetSkin(skin);
                    Console.WriteLine("the player wears " + Find<PlayerController>()._animator.runtimeAnimatorController.name);
                }
                else Console.WriteLine("skin " + skin + " is locked");
                break;
            case "buy":
                Find<Purchaser>().BuyCharacter((int)Number(words[1]));
                break;
            case "music":
                // Any word but on, such as "music yes", turns it off; a missing word throws and
                // prints the help.
                Find<SoundManager>().ToggleAudio(words[1] == "on");
                break;
            case "sounds":
                Find<SoundManager>().ToggleSounds(words[1] == "on");
                break;
            case "mute":
                Find<SoundManager>().MuteAudio();
                break;
            case "unmute":
                Find<SoundManager>().UnmuteAudio();
                break;
            case "drag":
                // Holds the mouse at screen point X Y. Two frames let the trail follow before
                // TrailP's position is printed, and the return skips the half second.
                Host.SetMouse(true, new Vector3(Number(words[1]), Number(words[2]), 0f));
                Scene.Frame();
                Scene.Frame();
                Console.WriteLine("TrailP at " + GameObject.Find("TrailP").transform.position);
                return;
            case "release":
                Host.SetMouse(false, Input.mousePosition);
                break;
            default:
                throw new FormatException();
        }
        // Every other command gets half a second of frames, about 15 at 30 a second, for its
        // effects to show.
        Scene.Wait(0.5f);
    }

    /// <summary>Presses the machine's button while it is on; a paid spin then plays the machine's
    /// clip, whose event is UnSpin.</summary>
    static void Spin()
    {
        SpinMachine machine = Find<SpinMachine>();
        if (!machine.SpinButton.interactable)
        {
            Console.WriteLine("the spin button is off (price " + machine.CurrentPrice + ")");
            return;
        }
        machine.Spin();
        // Goes on only when Spin has shown buttonText[3], which Scene builds as SpinningLabel.
        if (!machine.buttonText[3].activeSelf) return;
        // A second of frames stands in for the clip; UnSpin is then called by hand, because the
        // Animator runs no clip events.
        Scene.Wait(1f);
        machine.UnSpin();
        Console.WriteLine("the machine gives: " + machine._RewardItems[machine.CurrentReward].name);
    }

    static string State()
    {
        GameController game = Find<GameController>();
        Enemy enemy = Find<EnemyManager>().currentEnemy;
        // Time scale is tested first, so a paused run reads paused even while game.playing is
        // true; anything below 0.1 counts as paused.
        string mode = Time.timeScale < 0.1f ? "paused" : game.playing ? "playing" : game.GameOver ? "game over" : "start screen";
        // A destroyed or missing enemy is false under Unity's object test and shows as a dash.
        return string.Format(CultureInfo.InvariantCulture, "[score {0} | best {1} | stamina {2:F0} | coins {3} | keys {4} | enemy {5} | {6}]",
            GameController.TotalScore, Find<ScoreManager>().BestScore, Find<PlayerController>().stamina, Bank.bank.coins,
            PlayerPrefs.GetInt("Keys", 0), enemy ? enemy.debilidad : "-", mode);
    }
}
