/*
 * Builds the game's scene by hand and drives it frame by frame. Load registers Build as scene 0
 * and loads it. Build creates one object per game component and fills their public fields, so the
 * arrays and names here must match what the components and Program look up, such as PauseButton,
 * TrailP and buttonText[3]. Wait and Swipe advance time through Frame, which steps the host and
 * then sends the animation events that the animator never fires on its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the scene that Unity would load (one object of each of the game's
/// components, wired through their public fields; art is blank placeholders), runs its frames and
/// plays the animation clips' events.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Thirty frames a second; every timed wait is counted in steps of this size.
    /// </summary>
    public const float FrameSeconds = 1f / 30f;
    /// <summary>
    /// This index order ties together attack values, enemy types and arrow sprites: IsAttacking 1
    /// is Right, 2 is Up and 3 is Down. There is no Left entry.
    /// </summary>
    public static readonly string[] Directions = { "Right", "Up", "Down" };

    /// <summary>Registers the scene as build index 0 (so that ResetScene loads it again), loads it and
    /// runs its first half second.</summary>
    public static void Load()
    {
        Host.RegisterScene(0, Build);
        Host.LoadScene(0);
        Wait(0.5f);
    }

    public static void Wait(float seconds)
    {
        // Counts time by adding FrameSeconds. Wait(0.5f) gives about 15 frames, or one more if
        // rounding leaves the sum just under 0.5; zero or negative seconds run no frame.
        for (float t = 0f; t < seconds; t += FrameSeconds) Frame();
    }

    /// <summary>One frame, then the events that the playing clips call: the player's attack clip
    /// (SendAttack_* and RestoreSprite) and the enemy's death clip (SelfDestroy).</summary>
    public static void Frame()
    {
        Host.Step(FrameSeconds);
        PlayerController player = UnityEngine.Object.FindObjectOfType<PlayerController>();
        // With no player, the attack value counts as zero.
        int attack = player ? player.GetComponent<Animator>().GetInteger("IsAttacking") : 0;
        // An IsAttacking value from 1 to 3 picks Directions[attack - 1], so 2 sends SendAttack_Up.
        // Both events are sent on every frame the parameter stays set, the attack first and then
        // RestoreSprite.
        if (attack > 0)
        {
            player.SendMessage("SendAttack_" + Directions[attack - 1]);
            player.SendMessage("RestoreSprite");
        }
        foreach (Enemy enemy in UnityEngine.Object.FindObjectsOfType<Enemy>())
            if (enemy.GetComponent<Animator>().GetBool("Death")) enemy.SendMessage("SelfDestroy");
    }

    /// <summary>The touch's delta of each swipe, by direction in any case.</summary>
    public static readonly Dictionary<string, Vector2> Swipes = new Dictionary<string, Vector2>(StringComparer.OrdinalIgnoreCase)
    {
        { "Right", new Vector2(200f, 0f) }, { "Left", new Vector2(-200f, 0f) },
        { "Up", new Vector2(0f, 200f) }, { "Down", new Vector2(0f, -200f) }
    };

    /// <summary>A finger that touches down (no delta yet, as on a device), moves in the direction the
    /// next frame, then lifts.</summary>
    public static void Swipe(string direction)
    {
        // The first frame sees a touch with zero delta, as a real touch-down has. The second sees
        // the 200-unit move, for example (0, 200) for Up.
        Host.SetTouches(new Touch { phase = TouchPhase.Began });
        Frame();
        Host.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = Swipes[direction] });
        Frame();
        // No Ended phase is sent: the next frame simply finds no touches.
        Host.SetTouches();
    }

    /// <summary>
    /// Every scene object is made here. The parent is set before SetActive, and passing active as
    /// false leaves the object hidden from the start.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        => Make(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Blank assets that carry only a name, which is what the game and Program read back, such as
    /// the player's controller name.
    /// </summary>
    static T Art<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    static Text Label(string name, Transform parent = null, bool active = true) => Add<Text>(name, parent, active);

    /// <summary>
    /// slow, normal and fast are the item's chances for those SwypeSpeed values. A positive
    /// emergency value turns the emergency chance on with that value, so Stamina has 60 and Coins
    /// and KeyPart have it off.
    /// </summary>
    static Item ItemPrefab(string name, string message, int value, float slow, float normal, float fast, float emergency)
    {
        Item item = Host.Prefab(name).AddComponent<Item>();
        item.name = name;
        item.message = message;
        item.value = value;
        item.chances = new[] { new ItemChance(SwypeSpeed.Slow, slow), new ItemChance(SwypeSpeed.Normal, normal), new ItemChance(SwypeSpeed.Fast, fast) };
        item.useEmergencyChance = emergency > 0f;
        item.emergencyChance = emergency;
        return item;
    }

    static void Build()
    {
        // At z = -10, the camera's rays, which run along +z from its position, reach the plane z =
        // 0.
        GameObject cameraObject = Make("Main Camera");
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraShake>();

        // Start screen, game-over and skins panels.
        GameObject startPanel = Make("StartPanel");
        Animator startEnemy = Add<Animator>("StartScreenEnemy", startPanel.transform);
        EnemyAnimChanger animChanger = startEnemy.gameObject.AddComponent<EnemyAnimChanger>();
        animChanger.AnimNumber = 2;
        animChanger.isAttack = true;
        GameObject gameOverPanel = Make("GameOverPanel", null, false);
        GameObject skinsPanel = Make("SkinsPanel", null, false);

        // The enemies: three kinds, each weak to one direction, and the enemy prefab.
        GameObject enemyPrefab = Host.Prefab("Enemy");
        Enemy baseEnemy = enemyPrefab.AddComponent<Enemy>();
        enemyPrefab.AddComponent<SpriteRenderer>();
        enemyPrefab.AddComponent<Animator>();
        baseEnemy.EnemyAudioSource = enemyPrefab.AddComponent<AudioSource>();
        baseEnemy.EnemyHit = Art<AudioClip>("EnemyHit");
        GameObject mark = Make("Mark", enemyPrefab.transform, false);
        mark.AddComponent<MeshRenderer>().sharedMaterial = Art<Material>("EnemyFx");
        GameObject deathPrefab = Host.Prefab("EnemyDeath");
        deathPrefab.AddComponent<ParticleSystem>();
        var enemyTypes = new EnemyType[3];
        for (int i = 0; i < 3; i++)
        {
            // Colours run by index: type 0 is (0, 1, 0.5), type 1 is (0.5, 0.5, 0.5) and type 2 is
            // (1, 0, 0.5). debilidad is the direction name, for example "Up" for type 1, and
            // AnimID runs from 1 to 3.
            enemyTypes[i] = new EnemyType(new Color(i / 2f, 1f - i / 2f, 0.5f), 1f)
            {
                sprite = Art<Sprite>("Enemy" + Directions[i]),
                score = 1,
                AnimID = i + 1,
                debilidad = Directions[i],
                DeathPrefab = deathPrefab
            };
        }

        EnemyManager enemyManager = Add<EnemyManager>("EnemyManager");
        enemyManager.baseEnemy = baseEnemy;
        enemyManager.enemyTypes = enemyTypes;
        GameObject tutorial = Make("TutorialUI", null, false);
        enemyManager.TutorialUI = tutorial.transform;
        // The three hints are hidden children of TutorialUI, in the Directions order.
        foreach (string hint in new[] { "SwipeRightHint", "SwipeUpHint", "SwipeDownHint" }) Make(hint, tutorial.transform, false);
        GameObject finish = Make("FinishTutorial", tutorial.transform, false);
        enemyManager.FInishTUtorialBT = Add<Button>("FinishButton", finish.transform);
        // The finish button starts disabled; Program's finish command checks interactable and
        // otherwise prints FinishCounter's text.
        enemyManager.FInishTUtorialBT.interactable = false;
        enemyManager.FinishTutorialCounter = Label("FinishCounter", finish.transform);
        SwypeTagManager tags = enemyManager.gameObject.AddComponent<SwypeTagManager>();
        tags.Tags = new[] { Make("FastTag", null, false), Make("NormalTag", null, false), Make("SlowTag", null, false) };

        // The game controller, with the level theme and its sound on its object.
        GameController game = Add<GameController>("GameController");
        LevelThemeManager themes = game.gameObject.AddComponent<LevelThemeManager>();
        game.gameObject.AddComponent<AudioSource>();
        game.life = 1;
        game.SwypeTime = 3f;
        game.higthlightColor = Color.red;
        game.explosion = Art<AudioClip>("Explosion");
        game.StaminaBar = Add<Image>("StaminaBar");
        game.flashColor = Add<Image>("Flash");
        game.OutofStaminaGO = Make("OutOfStaminaLabel", null, false);
        game.NewScoreLabel = Make("NewRecordLabel", gameOverPanel.transform, false);
        game.SwypeUIIndicator = Add<Animator>("SwypeIndicator");
        game.SwypeUIIndicator.gameObject.AddComponent<Image>();
        // Two score labels: index 0 is the in-game one, and index 1 sits on the game-over panel.
        game.ScoreText = new[] { Label("ScoreText"), Label("GameOverScore", gameOverPanel.transform) };
        game.ScoreText[0].fontSize = 130;
        game.SwypeTextures = new[] { Art<Sprite>("ArrowRight"), Art<Sprite>("ArrowUp"), Art<Sprite>("ArrowDown") };
        game.PlaySprite = Art<Sprite>("Play");
        game.PauseSprite = Art<Sprite>("Pause");
        // Named PauseButton because Program finds it by that name and hands its Image to
        // PauseUnpause.
        Add<Image>("PauseButton").sprite = game.PauseSprite;
        game.ShowScoresButton = Add<Button>("ScoresButton", gameOverPanel.transform);
        game.GPGManager = Add<GPGDemo>("PlayGames");
        // Two themes, each with four background layers. The loops write into BackgroundImages and
        // BackgroundObjects by index, so both arrays must already hold at least four entries.
        themes.LevelThemesX = new LevelThemeManager.LevelThemes[2];
        for (int t = 0; t < 2; t++)
        {
            themes.LevelThemesX[t] = new LevelThemeManager.LevelThemes { Name = "Theme" + t };
            for (int i = 0; i < 4; i++) themes.LevelThemesX[t].BackgroundImages[i] = Art<Texture>("Theme" + t + "Layer" + i);
        }
        for (int i = 0; i < 4; i++) themes.BackgroundObjects[i] = Add<MeshRenderer>("Background" + i);

        // The player: four animator controllers, one a skin each.
        PlayerController player = Add<PlayerController>("Player");
        player.gameObject.AddComponent<Animator>();
        player.gameObject.AddComponent<AudioSource>();
        player.gameObject.AddComponent<SpriteRenderer>();
        player.stamina = 100f;
        player.maxStamina = 100f;
        player.staminaDecreaseRate = 10f;
        player.EnManager = enemyManager;
        player.SwordSound = Art<AudioClip>("Sword");
        player.DeathSound = Art<AudioClip>("Death");
        // Controller i is named Skin i, the name Program prints after a skin change.
        player.Controllers = new RuntimeAnimatorController[4];
        for (int i = 0; i < 4; i++) player.Controllers[i] = Art<RuntimeAnimatorController>("Skin" + i);

        Add<ScoreManager>("ScoreManager");
        Add<Bank>("Bank");
        Add<ItemJob>("ItemJob");
        LootManager loot = Add<LootManager>("LootManager");
        // The key part is made once and serves as both Keypart and the third entry of itemList, so
        // both refer to one prefab. Its chances are 2, 3 and 5 for slow, normal and fast, against
        // 10, 20 and 30 for coins.
        loot.Keypart = ItemPrefab("KeyPart", "AddKeyPart", 1, 2f, 3f, 5f, 0f);
        loot.itemList = new[]
        {
            ItemPrefab("Coins", "AddCoins", 5, 10f, 20f, 30f, 0f),
            ItemPrefab("Stamina", "AddStamina", 20, 5f, 10f, 15f, 60f),
            loot.Keypart
        };

        UIManager ui = Add<UIManager>("UIManager");
        ui.StartPanel = startPanel;
        ui.GameOverPanel = gameOverPanel;
        ui.SkinsPanel = skinsPanel;
        ui.SlotMachineCoins = Label("SlotMachineCoins");
        ui.PrizeMark = Make("PrizeMark", gameOverPanel.transform, false);

        SkinManager skins = Add<SkinManager>("SkinManager");
        for (int i = 0; i < 4; i++)
        {
            // SkinButtons, SkinPieces and NewPieceMarks are filled at indices 0 to 3, so each must
            // hold four entries; Program's skin command indexes SkinButtons.
            skins.SkinButtons[i] = Add<Button>("Skin" + i + "Button", skinsPanel.transform);
            skins.SkinPieces[i] = Label("Skin" + i + "Pieces", skinsPanel.transform);
            skins.NewPieceMarks[i] = Make("Skin" + i + "NewPiece", skinsPanel.transform, false);
        }
        skins.CoinsText = Label("SkinsCoins", skinsPanel.transform);

        SpinMachine machine = Add<SpinMachine>("SpinMachine");
        machine.SkinParent = Make("SkinParent").transform;
        // Five empty slots under SkinParent, as many as the Rewards entries set below.
        for (int i = 0; i < 5; i++) Make("SkinSlot" + i, machine.SkinParent);
        machine.SpinButton = Add<Button>("SpinButton");
        machine.BackButton = Add<Button>("MachineBack");
        machine.MachineAnim = machine.gameObject.AddComponent<Animator>();
        machine.CoinRewardOBJ = Add<Image>("RewardIcon");
        machine._partielces = Add<ParticleSystem>("MachineParticles");
        machine.CoinSound = Add<AudioSource>("CoinSound");
        machine.SpinSound = Add<AudioSource>("SpinSound");
        machine.MachineWin = Add<AudioSource>("MachineWin");
        // Label order matters: index 3, SpinningLabel, starts hidden and is the one Program.Spin
        // tests. Each label gets a Text component.
        machine.buttonText = new[] { Make("SpinLabel"), Make("CollectLabel", null, false), Make("NoCoinsLabel"), Make("SpinningLabel", null, false) };
        foreach (GameObject label in machine.buttonText) label.AddComponent<Text>();
        machine.CurrentPrice = 100f;
        // Reward 0 gives 50 coins and reward 1 gives 100, both with characterIndex -1. Rewards 2,
        // 3 and 4 give no coins and have characterIndex i - 1, that is 1, 2 and 3.
        string[] rewards = { "50 coins", "100 coins", "Kunoichi piece", "Fighter piece", "Priest piece" };
        for (int i = 0; i < 5; i++)
        {
            machine.Rewards[i] = new SpinMachine.RewardItem
            {
                name = rewards[i],
                rewardIcon = Art<Sprite>(rewards[i]),
                GivenCoins = i == 0 ? 50 : i == 1 ? 100 : 0,
                characterIndex = i < 2 ? -1 : i - 1
            };
        }

        AdsManager ads = Add<AdsManager>("AdsManager");
        ads.basedTimeInterstitialAtGameOver = true;
        // The watch-ad button starts hidden on the game-over panel; Program's reward command shows
        // the ad only while the button is active.
        ads.WatchADButton = Make("WatchAdButton", gameOverPanel.transform, false);
        ads.MultiplierText = Label("Multiplier", ads.WatchADButton.transform);
        ads.UIAds = Label("AdsDebug");

        // The chest: its coin particles play their sound when they start.
        OpenChest chest = Add<OpenChest>("Chest");
        chest._Animator = chest.gameObject.AddComponent<Animator>();
        chest._KeyAnim = Add<Animator>("KeyAnim");
        chest.ShineWinChest = Make("ChestShine", null, false);
        chest.Color_black = Color.black;
        chest._partielces = Add<ParticleSystem>("CoinParticles");
        // The sound component points at the same particle system and at its own AudioSource, which
        // holds the coins clip.
        PlayParticleSound particleSound = chest._partielces.gameObject.AddComponent<PlayParticleSound>();
        particleSound.particleSystem = chest._partielces;
        particleSound.Audio = chest._partielces.gameObject.AddComponent<AudioSource>();
        particleSound.Audio.clip = Art<AudioClip>("Coins");
        chest._partielces_BGCoins = Add<ParticleSystem>("BackgroundCoins");
        chest.CoinTextUI = Label("ChestCoins");
        chest._backBT = Add<Button>("ChestBack");
        // keyImages and keyImages_start are filled for indices 0 to 2, the second set under the
        // start panel.
        for (int i = 0; i < 3; i++)
        {
            chest.keyImages[i] = Add<Image>("ChestKey" + i);
            chest.keyImages_start[i] = Add<Image>("StartKey" + i, startPanel.transform);
        }

        RewardManager reward = Add<RewardManager>("RewardManager");
        reward._Text = Label("RewardTime");
        reward._keyparts = Make("RewardKeyParts", null, false);
        reward.rewardButton = Add<Button>("RewardButton");
        reward.LogText = Label("RewardLog");
        reward.NoInternetLabel = Make("NoInternetLabel", null, false);

        SoundManager sound = Add<SoundManager>("SoundManager");
        sound.Mixer = Art<AudioMixer>("Mixer");
        sound.muted = new AudioMixerSnapshot(sound.Mixer) { name = "Muted" };
        sound.unmuted = new AudioMixerSnapshot(sound.Mixer) { name = "Unmuted" };
        sound.BGMusic = Art<AudioMixerGroup>("Music");
        sound.FXSound = Art<AudioMixerGroup>("FX");

        // Every fifth kill drops a key part while a reward is pending.
        EventScheduler scheduler = Add<EventScheduler>("EventScheduler");
        // callbacks must be a new UnityEvent before AddListener is called; type Score with score 5
        // sets the period.
        var keyEvent = new EventScheduler.ScheduledEvent { name = "Key part", type = EventScheduler.EventType.Score, score = 5, callbacks = new UnityEvent() };
        keyEvent.callbacks.AddListener(loot.GetKeypart);
        scheduler.periodicEvents = new[] { keyEvent };

        Purchaser purchaser = Add<Purchaser>("Purchaser");
        for (int i = 0; i < 3; i++) purchaser.BuyButtons[i] = Make("Buy" + (i + 1), skinsPanel.transform);

        trailManager trail = Add<trailManager>("TrailManager");
        trail.sparks = Add<ParticleSystem>("Sparks");
        // TrailP is made only here, and Program's drag command finds it by name.
        Make("TrailP");
    }
}
