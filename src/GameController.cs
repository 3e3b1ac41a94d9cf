/*
 * Drives one round of play (score, lives, swipe statistics, tutorial flag, game over and restart)
 * by reacting to EventManager events it subscribes to in OnEnable and drops in OnDisable. VS
 * compares the player's swipe direction with the current enemy's weakness: a match raises the
 * enemy-defeated event, which adds score and plays HOTween highlights, while a miss costs a life
 * and at zero raises game over. OnGameOver logs analytics with a swipe-speed class, stores the
 * score through scoreManager and posts it to the leaderboard, and OnGameStart after a game over
 * resets the round and asks AdsManager for ads. player, enemyManager, uiManager, scoreManager and
 * shaker are not declared here and are inherited through MonoHelper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Holoville.HOTween;
using UnityEngine.Analytics;

public class GameController : MonoHelper
{
    public int Score;
    public int life;
    public static GameController _instance = null;
    public Color higthlightColor;
    public Image StaminaBar;
    public Image flashColor;

    List<Animator> animators;
    public bool playing;
    public bool GameOver;
    public GameObject OutofStaminaGO;
    /// <summary>
    /// Static, so it outlives scene reloads; Start, ResetScene and the reset paths zero it
    /// explicitly, and Score mirrors it after each defeat.
    /// </summary>
    public static int TotalScore = 0;
    public GameObject NewScoreLabel;
    public AudioClip explosion;
    public AudioSource source;
    public float EstaminaAfterTwenty = 10;

    /// <summary>
    /// ReStart is set by the post-game-over start and, being static, is read by Start after a scene
    /// reload to begin play without input.
    /// </summary>
    public static bool Scroll = false, ReStart = false;

    public Camera SecondLoadCamera;
    public Animator SwypeUIIndicator;

    public bool ResetPrefs;
    /// <summary>
    /// Checked against 3 by ShowSwypeIndicators and reset to 0 on a restart after game over.
    /// </summary>
    public int number_ = 0;
    public UnityEngine.UI.Text[] ScoreText = new Text[2];
    public Sprite[] SwypeTextures = new Sprite[3];
    public Sprite PlaySprite;
    public Sprite PauseSprite;
    /// <summary>
    /// timer is refilled to SwypeTime on each defeat and then counts down while playing; SwypeTimer
    /// only counts up.
    /// </summary>
    public float SwypeTime;
    public float SwypeTimer = 3f;
    public float timer = 3f;

    private string Dirx;
    /// <summary>
    /// Running maximum and its index for GetSwypeWinner; maxIndex stays -1 until some count exceeds
    /// 0.
    /// </summary>
    private int maxValue = 0;

    public int LifesRecover = 1;

    public bool hasReward = true;

    public int CurrentCoins = 0;

    public bool GooglePlaty = false;
    public GPGDemo GPGManager;
    public UnityEngine.UI.Button ShowScoresButton;

    public int hitCount { get; private set; }

    private int maxIndex = -1;
    public bool FirstTimeTutorial = false;
    bool StaminaDeath = false;

    /// <summary>
    /// Swipe counts indexed by Swypes: 0 fast, 1 normal, 2 slow; ComputeSwypeSpeedWinner reads them
    /// in that order.
    /// </summary>
    public int[] mySwypes = new int[3];
    /// <summary>
    /// Stays "none" until a game over with a positive score classifies the swipes.
    /// </summary>
    string SwypeSpeedWinner = "none";
    // The score text's own color, which each highlight tween returns to.
    Color scoreTextColor;

    public static GameController instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<GameController>(); // Finds the object of type GameController
            }
            return _instance;
        }
    }
    public enum Swypes
    {
        Fast,
        normal,
        slow,
        /// <summary>
        /// numEntries is the count of real entries and serves as the loop bound in GetSwypeWinner.
        /// </summary>
        numEntries
    }

    public void GetSwypeWinner()
    {
        // Strict comparison keeps the earlier index on ties, so counts {2,2,1} give index 0.
        for (int i = 0; i < (int)Swypes.numEntries; i++)
        {
            if (mySwypes[i] > maxValue)
            {
                maxValue = mySwypes[i];
                maxIndex = i;
            }
        }
    }

    private void Awake()
    {
        // The overwrite manager lets a new tween on a property replace one still running, which
        // matters when defeats come faster than the 0.2 s highlight.
        HOTween.Init(false, false, true);
        HOTween.EnableOverwriteManager(true);
        // Read before the tweens below turn the text red, so every highlight returns to the
        // untweened color.
        scoreTextColor = ScoreText[0].color;
        HOTween.To(StaminaBar, .2f, new TweenParms().Prop("color", higthlightColor)
        .Ease(EaseType.EaseInOutElastic).OnComplete(this.gameObject, "barAnimationCompleted"));
        HOTween.To(ScoreText[0], .2f, new TweenParms().Prop("fontSize", 150).Prop("color", Color.red)
        .Ease(EaseType.EaseInOutElastic).OnComplete(this.gameObject, "endScaleAnimation", scoreTextColor));
        HOTween.To(ScoreText[0].gameObject.transform, .2f, new TweenParms().Prop("rotation", new Vector3(0f, 0f, -20f)).Ease(EaseType.EaseInOutBounce));
    }

    // Use this for initialization
    IEnumerator Start()
    {

        // "tuto" defaults to 1, so the tutorial is on until 0 is stored; any other value leaves
        // the field as set in the Inspector.
        if (PlayerPrefs.GetInt("tuto", 1) == 1)
        {
            FirstTimeTutorial = true;
        }
        else if (PlayerPrefs.GetInt("tuto", 1) == 0)
        {
            FirstTimeTutorial = false;
        }

        GPGManager.LogIn();
        // "tuto" has already been read, so this run keeps the tutorial state from before the wipe.
        if (ResetPrefs)
        {
            PlayerPrefs.DeleteAll();
        }

        timer = SwypeTime;
        TotalScore = 0;
        source = gameObject.GetComponent<AudioSource>();
        // After a reload that followed a finished round, play resumes 0.2 s after the scene
        // starts, and clearing the flag makes this happen once.
        if (ReStart == true)
            {
            yield return new WaitForSeconds(0.2f);
            EventManager.TriggerGameStart();
            ReStart = false;
        }
    }

    private void OnEnable()
    {
        EventManager.OnGameStart += OnGameStart;
        EventManager.OnGameOver += OnGameOver;
        EventManager.OnPlayerRecovery += OnPlayerRecovery;
        EventManager.OnEnemyDefeaten += OnEnemyDefeaten;
        EventManager.OnGameRestart += GameRestart;
    }

    private void OnDisable()
    {
        EventManager.OnGameStart -= OnGameStart;
        EventManager.OnGameOver -= OnGameOver;
        EventManager.OnPlayerRecovery -= OnPlayerRecovery;
        EventManager.OnEnemyDefeaten -= OnEnemyDefeaten;
        EventManager.OnGameRestart -= GameRestart;
    }

    private void Update()
    {
        // Timers and the swipe indicator update only while a round is in progress.
        if (playing)
        {
            UpdateTimers();
            if (!FirstTimeTutorial) { ShowSwypeIndicators(); }
            else { SwypeUIIndicator.gameObject.SetActive(false); }
        }
    }

    private void ShowSwypeIndicators()
    {
        // The indicator shows during the first three swipes or once timer drops below 0; with
        // number_ 5 and timer 1.2 it is hidden.
        if (number_ < 3 || timer < 0)
        {
            SwypeUIIndicator.gameObject.SetActive(true);
        }
        else if (number_ > 3 || timer > 0)
        {
            SwypeUIIndicator.gameObject.SetActive(false);
        }

        SetIndicatorDirection();
    }

    private void SetIndicatorDirection()
    {
        // Points the indicator at the enemy's debilidad, the direction VS treats as a winning
        // swipe, only while it is visible and an enemy exists.
        if (enemyManager.currentEnemy && SwypeUIIndicator.gameObject.activeSelf)
            uiManager.SetSwypeIndicatorDirection(enemyManager.currentEnemy.debilidad);
    }

    private void UpdateTimers()
    {
        
        // timer drops below 0 when no enemy is defeated within SwypeTime seconds.
        timer -= 1f * Time.deltaTime;
        SwypeTimer += 1f * Time.deltaTime;
        
    }
    
    public void OutOfStamina()
    {
        // The panel only appears if the round has not already ended; StaminaDeath tags the
        // following OnGameOver as a stamina loss and is cleared there.
        if (!GameOver)
        {
            OutofStaminaGO.SetActive(true);
        }
        StaminaDeath = true;
        EventManager.TriggerGameOver();
    }

    public void ResetScene()
    {
        // TotalScore is static and survives the reload, so it is cleared here.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        TotalScore = 0;
        NewScoreLabel.SetActive(false);
    }

    public void RecoverLife()
    {
        EventManager.TriggerPlayerRecovery();
    }

    public void PauseUnpause(UnityEngine.UI.Image img)
    {
        // A time scale above 0.1 counts as running and below 0.1 as paused; pausing sets a
        // near-zero scale and shows the play sprite.
        if (Time.timeScale > 0.1f)
        {
            Time.timeScale = 0.0000001f;
            img.sprite = PlaySprite;
        }
        else if (Time.timeScale < 0.1f)
        {
            Time.timeScale = 1f;
            img.sprite = PauseSprite;
        }
    }

    void OnGameStart()
    {
        if (PlayerPrefs.GetInt("tuto", 1) == 1)
        {
            FirstTimeTutorial = true;
        }
        else if (PlayerPrefs.GetInt("tuto", 1) == 0)
        {
            FirstTimeTutorial = false;
        }

        // Coins are counted per round, including after a recovery, which reaches the else branch
        // because OnPlayerRecovery clears GameOver first.
        CurrentCoins = 0;

        // Full reset only after a finished round: enemies destroyed, ads shown, swipe stats,
        // stamina and score cleared, a new enemy spawned.
        if (GameOver == true)
        {
            Enemy[] enemies = FindObjectsOfType<Enemy>();
            for (int i = 0; i < enemies.Length; i++)
            {
                Destroy(enemies[i].gameObject);
            }

            //Show Ad
            Debug.Log("Show Ads");
            AdsManager.instance.ShowAdsGameOver();
            Debug.Log("Restart");
            mySwypes[0] = 0;
            mySwypes[1] = 0;
            mySwypes[2] = 0;
            player.stamina = 100;
            TotalScore = 0;
            Score = 0;
            ScoreText[0].text = "0";
            playing = true;
            GameOver = false;
            number_ = 0;
            Scroll = false;
            ReStart = true;
            NewScoreLabel.SetActive(false);
            FindObjectOfType<EnemyManager>().InstantiateEnemy();
            FindObjectOfType<EnemyManager>().cont = 0;
            player.SendMessage("GameRestartfromGO", SendMessageOptions.DontRequireReceiver);
            // RequireReceiver means a component on this GameObject must define UpdateBackground,
            // as LevelThemeManager does, to pick a new theme.
            gameObject.SendMessage("UpdateBackground", SendMessageOptions.RequireReceiver);
        }

        else
        {
            playing = true;
            mySwypes[0] = 0;
            mySwypes[1] = 0;
            mySwypes[2] = 0;
        }
    }

    private void OnPlayerRecovery()
    {
        GameOver = false;
        LifesRecover--;
        player.stamina = 100;

        // GameOver is already false, so OnGameStart keeps score and enemies and only resumes play.
        EventManager.TriggerGameStart();
        NewScoreLabel.SetActive(false);
        

    }

    public void RestartGame()
    {
        // The restart event runs first and returns to the start screen; the game-over ad logic
        // runs after it.
        EventManager.TriggerGameRestart();

        AdsManager.instance.ShowAdsGameOver();
    }

    /// <summary>
    /// Ends the round without starting a new one: score, stamina and enemies are cleared and the
    /// start screen shown, and playing stays false until the next game-start event.
    /// </summary>
    private void GameRestart()
    {
        TotalScore = 0;
        Score = 0;
        ScoreText[0].text = "0";
        playing = false;
        GameOver = false;
        player.stamina = 100;
        LifesRecover--;
        player.stamina = 100;
        NewScoreLabel.SetActive(false);
        Enemy[] enemies = FindObjectsOfType<Enemy>();
        for (int i = 0; i < enemies.Length; i++)
        {
            Destroy(enemies[i].gameObject);
        }
        uiManager.GoToStarscreen();
        gameObject.SendMessage("UpdateBackground", SendMessageOptions.RequireReceiver);
    }

    /// <summary>
    /// Weights fast=2, normal=1, slow=-1, then averages. Example: fast 3, normal 1, slow 1 gives
    /// (6+1-1)/5 = 1.2, so "Normal"; above 1.36 counts as Fast, 0.36 or below as Slow.
    /// </summary>
    public void ComputeSwypeSpeedWinner()
    {
            int fast = mySwypes[0];
            int normal = mySwypes[1];
            int slow = mySwypes[2];

            int totalSwype = fast + normal + slow;
            if (totalSwype < 1)
            {
                // Clamped so an empty round divides by 1, giving 0 and the Slow class, instead of
                // dividing by zero.
                totalSwype = 1;
            }
            int totalSummationResult = 0;
            float swypeResult = 0;

            slow *= -1;
            fast *= 2;

            totalSummationResult = fast + normal + slow;

            swypeResult = (float)totalSummationResult / totalSwype;

            if (swypeResult > 1.36f)
            {
                SwypeSpeedWinner =  "Fast";
            }
            else if (swypeResult < 1.36f && swypeResult > 0.36f)
            {
                SwypeSpeedWinner = "Normal" ;
            }
            else
            {
                SwypeSpeedWinner = "Slow" ;
            }
        
    }

    void OnGameOver()
    {
        // The scores button is usable only while signed in to Social.
        if (Social.localUser.authenticated == true)
        {
            ShowScoresButton.interactable = true;
        }
        else
        {
            ShowScoresButton.interactable = false;
        }
         GetSwypeWinner();
        // Classification runs only for a scored round; otherwise the previous label is sent with
        // the event.
        if (TotalScore>0)
        {
            ComputeSwypeSpeedWinner();
        }
        if (StaminaDeath == true)
        {
            Debug.Log("gameOver: " + "Stamina");
            string kind = "gameOver: " + "Stamina";
            var data = new Dictionary<string, object>();
            data.Add("score", Score);
            data.Add("Skin used", PlayerPrefs.GetInt("Skin", 0));
            data.Add("Swipe Speed", SwypeSpeedWinner);

            Analytics.CustomEvent(kind, data);
        }
        else
        {
            Debug.Log("gameOver: " + "Normal");
            string kind = "gameOver: " + "Normal";
            var data = new Dictionary<string, object>();
            data.Add("score", Score);
            data.Add("Skin used", PlayerPrefs.GetInt("Skin", 0));
            data.Add("Swipe Speed", SwypeSpeedWinner);

            Analytics.CustomEvent(kind, data);
        }
        // Clears the cause flag and stops play before saving state.
        StaminaDeath = false;
        GameOver = true;
        playing = false;
        shaker.shakeit(0.2f, 0.7f);
        hitCount = 0;
        // Stores one less than the current enemy's AnimID, which needs a current enemy to exist.
        PlayerPrefs.SetInt("LastEnemy", enemyManager.currentEnemy.myType.AnimID-1);
        Bank.bank.SaveState();
        // SetScore returns true only for a strictly higher best score.
        bool isNewRecord = scoreManager.SetScore(TotalScore);

        if (isNewRecord)
        {
            NewScoreLabel.SetActive(true);

        }
        GPGManager.OnAddScoreToLeaderBoard(Score);
    }

    private void OnEnemyDefeaten(EnemyType type)
    {
        // Each defeat refills the swipe timer, so the indicator hides again.
        timer = SwypeTime;
        TotalScore += type.score;
        Score = TotalScore;
        ScoreText[0].text = TotalScore.ToString();
        ScoreText[1].text = TotalScore.ToString();
        hitCount++;
        // The completion callbacks barAnimationCompleted and endScaleAnimation bring the bar back
        // to green and the text back to 130 pt in scoreTextColor, unrotated.
        HOTween.To(StaminaBar, .2f, new TweenParms().Prop("color", higthlightColor)
        .Ease(EaseType.EaseInOutElastic).OnComplete(this.gameObject, "barAnimationCompleted"));
        HOTween.To(ScoreText[0], .2f, new TweenParms().Prop("fontSize", 150).Prop("color", Color.red)
        .Ease(EaseType.EaseInOutElastic).OnComplete(this.gameObject, "endScaleAnimation", scoreTextColor));
        HOTween.To(ScoreText[0].gameObject.transform, .2f, new TweenParms().Prop("rotation", new Vector3(0f, 0f, -20f)).Ease(EaseType.EaseInOutBounce));
        if (TotalScore > scoreManager.BestScore)
        {
            Debug.Log("Mataste a tu Nemesis!");
        }
    }

    public void VS(string playerAttackDirection)
    {
        Enemy currentEnemy = enemyManager.currentEnemy;

        // An exact string match with the enemy's weakness decides the exchange.
        bool playerwins = (playerAttackDirection == currentEnemy.debilidad);
        if (playerwins)
        {
            EventManager.TriggerOnEnemyDefeaten(currentEnemy.myType);
        }
        else
        {
            life--;
            player.PlayerDeath();

            // Game over comes only when lives reach 0 or below; otherwise the round continues.
            if (life <= 0)
            {
                EventManager.TriggerGameOver();
            }
        }

        // The enemy is told true when it won the exchange.
        currentEnemy.VsResultCallback(playerwins == false);
    }

    public void flash(bool Sound)
    {
        if (Sound == true) { source.PlayOneShot(explosion); }
        // A white flash over 0.1 s, then clearShine fades it back to transparent white.
        HOTween.To(flashColor, .1f, new TweenParms().Prop("color", Color.white)
            .Ease(EaseType.EaseInOutElastic).OnComplete(this.gameObject, "clearShine"));
    }

    public void clearShine()
    {
        Color c = Color.white;
        c.a = 0;
        HOTween.To(flashColor, .1f, new TweenParms().Prop("color", c).Ease(EaseType.EaseInOutElastic));
    }

    public void barAnimationCompleted()
    {

        HOTween.To(StaminaBar, .1f, new TweenParms().Prop("color", Color.green));
    }

    public void endScaleAnimation(Color originalColor)
    {

        HOTween.To(ScoreText[0], .1f, new TweenParms().Prop("fontSize", 130).Prop("color", originalColor));
        HOTween.To(ScoreText[0].gameObject.transform, .2f, new TweenParms().Prop("rotation", new Vector3(0f, 0f, 0f)).Ease(EaseType.EaseInOutBounce));
    }


    public void RegisterOpenChest()
    {
        Analytics.CustomEvent("Chest taken");
    }

    public void RegisterSkin(int Index)
    {
        Analytics.CustomEvent("Skin - " + Index + " Unlocked");
    }
}
