/*
 * Spawns one enemy at a time at a fixed position and picks its EnemyType, either by stepping
 * through the first three types during the tutorial or, after it, from score rules and a weighted
 * random pick. OnGameStart is hooked to EventManager while enabled; it spawns the first enemy and
 * then resets the tutorial counters. Once the tutorial passes its third type, Update counts Timer
 * down on a label and then enables FInishTUtorialBT, while FinishFirstTutorial stores 0 under
 * "tuto" in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
public class EnemyManager : MonoHelper
{
    public Enemy baseEnemy;
    public EnemyType[] enemyTypes;
    public Enemy currentEnemy;
    public Transform TutorialUI;
    public Button FInishTUtorialBT;
    public Text FinishTutorialCounter;
    private bool StartCounter;
    public bool Tutorial = true;
    public float Timer = 3f;
    public int type;
    public int cont;
    void OnEnable()
    {
        EventManager.OnGameStart += OnGameStart;
    }

    void OnDisable()
    {
        EventManager.OnGameStart -= OnGameStart;
    }
    void Start()
    {

        // A missing "tuto" key reads as 1, so the tutorial runs until FinishFirstTutorial stores
        // 0; any other stored value keeps the serialized Tutorial value.
        if (PlayerPrefs.GetInt("tuto", 1) == 1)
        {
            Tutorial = true;
        }
        else if (PlayerPrefs.GetInt("tuto", 1) == 0)
        {
            Tutorial = false;
        }
    }
    void OnGameStart()
    {
        InstantiateEnemy();
        // The reset runs after the spawn, so the game's first spawn uses the counters left from
        // the previous game.
        type = 0;
        cont = 0;
    }

    public void InstantiateEnemy()
    {
       int LastScore = PlayerPrefs.GetInt("LastScore");
     // This local shadows the field this.type, which holds the tutorial step; enemyTypes[0] stays
     // when the tutorial is past its last step.
     EnemyType type = enemyTypes[0];      
        if (!Tutorial)
        {
            // A score of exactly 3 always takes the random pick, and scores 0 to 2 index
            // enemyTypes directly, so the array needs at least three entries.
            if((GameController.TotalScore == scoreManager.BestScore || GameController.TotalScore == LastScore) && GameController.TotalScore > 3)
            {
                type = enemyTypes[PlayerPrefs.GetInt("LastEnemy", 0)];
            }
            else if (GameController.TotalScore < 3)
            {
                type = enemyTypes[GameController.TotalScore];
            }
            else
            {
                type = EnemyType.getRandomType(enemyTypes);
            }
            
        }
        else
        {
            // From cont 0 and type 0, the next calls give cont 1 and 2 with type 0, then cont
            // wraps to 0 and type becomes 1.
            cont ++;
            if(cont > 2)
            {
                cont = 0;
                this.type ++;
            }
            
            // Child 3 of TutorialUI also starts the Update countdown; the loop below again shows
            // only the child whose index equals this.type.
            if(this.type > 2)
            {
                for (int i = 0; i < TutorialUI.childCount; i++)
                {
                    if(i == 3)
                    {
                        TutorialUI.GetChild(i).gameObject.SetActive(true);
                        StartCounter = true;
                    }
                    else
                    {
                        TutorialUI.GetChild(i).gameObject.SetActive(false);
                    }
                   
                }
                
            }
            else
            type = enemyTypes[this.type];

            if (Tutorial)
            {
                TutorialUI.gameObject.SetActive(true);
                for (int i = 0; i < TutorialUI.childCount; i++)
                {
                    if (i == this.type)
                    {
                        TutorialUI.GetChild(i).gameObject.SetActive(true);
                    }
                    else
                    {
                        TutorialUI.GetChild(i).gameObject.SetActive(false);
                    }

                }

            }
        }
        Vector3 pos = new Vector3(6.28f, -0.98f, 0f);
        currentEnemy = Instantiate(baseEnemy, pos, Quaternion.identity) as Enemy;
        if(GameController.TotalScore > 0)
        {
            // SendMessage with default options logs an error if nothing on this object receives
            // TagAppear.
            gameObject.SendMessage("TagAppear");
        }
        
        currentEnemy.GetComponent<Animator>().SetInteger("Color", type.AnimID);
        currentEnemy.BecomeType(type);
        gameController.SwypeTimer = 0f;

        if (GameController.TotalScore == LastScore && LastScore >2)
        {
            currentEnemy.transform.GetChild(0).gameObject.SetActive(true);
        }

    }

    public void FinishFirstTutorial()
    {
        PlayerPrefs.SetInt("tuto", 0);
        Tutorial = false;
        TutorialUI.gameObject.SetActive(false);
    }

    void Update()
    {

        if (StartCounter)
        {
            // Timer is not reset here, so from 3 the label shows 2, 1, 0 once; a later start ends
            // on the next frame.
            Timer -= 1f * Time.deltaTime;
            if (Timer > 0)
            {
                FinishTutorialCounter.text = Mathf.FloorToInt(Timer).ToString();
            }
            else
            {
                FinishTutorialCounter.text = "Tap to continue.";
                FInishTUtorialBT.interactable = true;
                StartCounter = false;
            }
        }

    }
}

[System.Serializable]
public class EnemyType
{
    public Color fxColor;
    public Sprite sprite;
    public int score = 1;
    public int AnimID;
    public float chance;
    public string debilidad;
    public GameObject DeathPrefab;
    public EnemyType(Color color, float chance)
    {
        fxColor = color;
        this.chance = chance;
    }
    /// <summary>
    /// Weighted pick: with chances 1 and 3 the total is 4, and a point of 2.5 is not below 1, drops
    /// to 1.5 and lands on the second type.
    /// </summary>
    public static EnemyType getRandomType(EnemyType[] enemies)
    {
        float total = 0;
        foreach (EnemyType etype in enemies)
        {
            total += etype.chance;
        }

        float randomPoint = Random.value * total;

        for (int i = 0; i < enemies.Length; i++)
        {
            if (randomPoint < enemies[i].chance)
            {
                return enemies[i];
            }
            else
            {
                randomPoint -= enemies[i].chance;
            }
        }
        // Reached when the point equals the total, as Random.value can return 1.
        return enemies[enemies.Length - 1];
    }
}
